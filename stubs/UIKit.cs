// Stand-in for the outside UI kit's widgets (UIWidget, UISprite, UILabel, UIRoot). Nothing is
// drawn: the widgets only hold what they would show, and the start prints it.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public int width = 100;
    public int height = 100;
    public float alpha = 1;
}

public class UISprite : UIWidget
{
    public string spriteName;
    private float fill = 1;

    public float fillAmount
    {
        get => fill;
        set => fill = Mathf.Clamp01(value);
    }
}

public class UILabel : UIWidget
{
    public string text;
}

public class UIRoot : MonoBehaviour
{
    public int activeHeight = 1080;
}
