using UnityEngine;

/// <summary>
/// A sprite animation: the sprite names shown in turn at a frame rate, scaled by timeScale. A
/// template is copied onto the object that plays it; UpdateFlipbook advances it and loops.
/// </summary>
public class Flipbook : MonoBehaviour {
    public string[] sprites;
    public float framesPerSecond = 12;
    public float timeScale = 1;

    public int currentIndex { get; private set; }

    private float elapsedTime;

    public static Flipbook Initialise(GameObject owner, Flipbook template) {
        Flipbook flipbook = owner.AddComponent<Flipbook>();
        flipbook.sprites = template.sprites;
        flipbook.framesPerSecond = template.framesPerSecond;
        flipbook.timeScale = template.timeScale;
        return flipbook;
    }

    public static void UpdateFlipbook(ref UISprite sprite, Flipbook flipbook) {
        flipbook.elapsedTime += Time.deltaTime * flipbook.timeScale;
        flipbook.currentIndex = (int) (flipbook.elapsedTime * flipbook.framesPerSecond) % flipbook.sprites.Length;
        sprite.spriteName = flipbook.sprites[flipbook.currentIndex];
    }
}
