using UnityEngine;

/// <summary>
/// The debug menu; its buttons call GameController.SkipWave and ShowTestAchievementPopup.
/// </summary>
public class DEBUGMENU : MonoBehaviour {
    public GameObject menu;

    public void Open() {
        menu.SetActive(true);
    }
}
