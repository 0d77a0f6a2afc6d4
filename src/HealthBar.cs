using UnityEngine;

/// <summary>
/// Shows the tree's health fraction as the fill of a sprite; the sprite clamps it to 0..1.
/// </summary>
public class HealthBar : MonoBehaviour {
    public UISprite bar;

    public void SetHealth(float health) {
        bar.fillAmount = health;
    }
}
