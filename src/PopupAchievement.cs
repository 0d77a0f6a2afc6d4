/*
 * Runs an achievement banner through a chain of iTween ValueTo tweens from 0 to 1, where each
 * tween's oncomplete starts the next. The banner scales up over the open duration and waits 0.25
 * s. Its background then widens from 200 to 1024 over 0.5 s, stays, narrows back over 0.5 s and
 * scales down over 0.25 s. Last, it raises OnClose and destroys itself. state moves through
 * Opening, Opened, Closing and Closed along this chain, and Start calls Show to begin it.
 */
using UnityEngine;

public class PopupAchievement : Popup
{
    public UIWidget backgroundWidget;
    public UILabel label;

    public iTween.EaseType easeType;

    void Awake()
    {
        base.Awake();

        // Zero scale keeps the banner invisible until the opening tween grows it.
        transform.localScale = Vector3.zero;
        backgroundWidget.width = 200;
    }

	// Use this for initialization
	void Start()
    {
        base.Start();

        Show();
	}
	
	// Update is called once per frame
	void Update()
    {
        base.Update();
	}

    protected void Show()
    {
        Show(DEFAULT_OPEN_DURATION);
    }

    private float GetHeight()
    {
        return FindObjectOfType<UIRoot>().activeHeight;
    }

    protected void Show(float duration)
    {
        label.text = text;

        state = State.Opening;

        transform.localScale = Vector3.zero;

        // With an activeHeight of 720 and a background height of 100, y = 360 - 50 = 310.
        float screenHeight = GetHeight() / 2;
        float selfHeight = backgroundWidget.height / 2f;
        transform.localPosition = new Vector3(0, screenHeight - selfHeight);

        backgroundWidget.width = 200;

        // iTween calls the onupdate and oncomplete handlers by name on this gameObject, so
        // renaming a handler silently breaks the chain.
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 0.0f,
            "to", 1.0f,
            "time", duration,
            "EaseType", this.easeType,
            "onupdate", "onOpeningUpdate",
            "onupdatetarget", gameObject,
            "oncomplete", "onOpeningCompleted",
            "oncompletetarget", gameObject));
    }

    void onOpeningUpdate(float t)
    {
        transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t);
    }

    void onOpeningCompleted()
    {
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 0.0f,
            "to", 1.0f,
            "time", .25f,
            "EaseType", this.easeType,
            "onupdate", "onSpecialOpeningWait",
            "onupdatetarget", gameObject,
            "oncomplete", "onSpecialOpeningWaitCompleted",
            "oncompletetarget", gameObject));
    }

    /// <summary>
    /// This update handler is empty because the tween only serves as a timer for the pause.
    /// </summary>
    void onSpecialOpeningWait(float t) { }


    void onSpecialOpeningWaitCompleted()
    {
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 0.0f,
            "to", 1.0f,
            "time", .5f,
            "EaseType", iTween.EaseType.linear,
            "onupdate", "onSpecialOpening",
            "onupdatetarget", gameObject,
            "oncomplete", "onSpecialOpeningCompleted",
            "oncompletetarget", gameObject));
    }

    void onSpecialOpening(float t)
    {
        // The cast truncates, so t = 0.5 gives a width of 612.
        backgroundWidget.width = (int)Mathf.Lerp(200, 1024, t);
    }

    void onSpecialOpeningCompleted()
    {
        state = State.Opened;

        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 0.0f,
            "to", 1.0f,
            "time", DEFAULT_STAY_DURATION,
            "EaseType", iTween.EaseType.linear,
            "onupdate", "onStayingUpdate",
            "onupdatetarget", gameObject,
            "oncomplete", "onStayingComplete",
            "oncompletetarget", gameObject));
    }

    /// <summary>
    /// Here the tween only times how long the banner stays open.
    /// </summary>
    void onStayingUpdate(float t) { }

    void onStayingComplete()
    {
        state = State.Closing;

        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 0.0f,
            "to", 1.0f,
            "time", .5f,
            "EaseType", iTween.EaseType.linear,
            "onupdate", "onClosing1Update",
            "onupdatetarget", gameObject,
            "oncomplete", "onClosing1Completed",
            "oncompletetarget", gameObject));
    }

    void onClosing1Update(float t)
    {
        backgroundWidget.width = (int)Mathf.Lerp(1024, 200, t);
    }

    void onClosing1Completed()
    {
        iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0.0f,
                "to", 1.0f,
                "time", .25f,
                "EaseType", iTween.EaseType.linear,
                "onupdate", "onClosing2Update",
                "onupdatetarget", gameObject,
                "oncomplete", "onClosing2Completed",
                "oncompletetarget", gameObject));
    }

    void onClosing2Update(float t)
    {
        transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, t);
    }

    void onClosing2Completed()
    {
        state = State.Closed;
        // Listeners get a null event argument, and they run before Destroy is requested.
        OnClosed(null);
        Destroy(gameObject);
    }
}
