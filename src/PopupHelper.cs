using UnityEngine;

/// <summary>
/// Holds the popup prefabs and shows them as children of this object.
/// </summary>
public class PopupHelper : MonoBehaviour {
    public Popup achievementPopup;
    public Popup hereComesGibbs;
    public Popup newTree;
    public Popup hereComesRango;
    public Popup hereComesBoon;
    public Popup speedUpX2;
    public Popup nullPopup;

    public Popup Show(Popup prefab) {
        return Show(prefab, prefab.text);
    }

    /// <summary>
    /// The popup opens itself in its Start and raises OnClose when it has closed.
    /// </summary>
    public Popup Show(Popup prefab, string text) {
        Popup popup = Instantiate(prefab);
        popup.transform.SetParent(transform);
        popup.text = text;
        return popup;
    }
}
