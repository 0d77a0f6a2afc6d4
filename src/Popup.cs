/*
 * Abstract base for popups drawn through a UIWidget. Awake finds or adds that widget and records
 * the fade background's starting alpha, and state follows the open and close cycle. Subclasses
 * call OnClosed to raise OnClose with a PopupEvent carrying any value.
 */
using System;
using UnityEngine;

public abstract class Popup : MonoBehaviour
{
    public event EventHandler<PopupEvent> OnClose;

    public enum State
    {
        Closed,
        Opening,
        Opened,
        Closing
    }

    public State state { get; protected set; }

    public UIWidget fadeBackground;
    public UIWidget texture;

    public Vector3 startEndPosition;
    public Vector3 popupToPosition;

    public string text;

    public float DEFAULT_OPEN_DURATION = 0.7f;
    public float DEFAULT_STAY_DURATION = 2.0f;
    public float DEFAULT_CLOSE_DURATION = 0.3f;

    protected UIWidget popupWidget;
    protected float defaultFadeAlpha;

    protected void Awake()
    {
        popupWidget = GetComponent<UIWidget>();

        // After Awake, popupWidget is never null.
        if (popupWidget == null)
            popupWidget = gameObject.AddComponent<UIWidget>();

        // With no fade background assigned, defaultFadeAlpha stays 0.
        if (fadeBackground != null)
            defaultFadeAlpha = fadeBackground.alpha;
    }

    protected void Start()
    {

    }

    protected void Update()
    {

    }

    public virtual void Show()
    {

    }

    protected virtual void OnClosed(PopupEvent e)
    {
        // The event is null while nothing has subscribed, so raising it without this check would
        // throw.
        if (OnClose != null)
            OnClose(this, e);
    }

    public class PopupEvent : EventArgs
    {
        public object value;

        public PopupEvent(object value)
        {
            this.value = value;
        }
    }
}
