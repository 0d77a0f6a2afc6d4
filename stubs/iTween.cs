// Stand-in for the outside tween kit (iTween): ValueTo really tweens a value over time, sending its
// onupdate message each frame and its oncomplete message at the end. Easing is always linear.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear }

    private Hashtable args;
    private float elapsed;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        target.AddComponent<iTween>().args = args;
    }

    private void Update()
    {
        elapsed += Time.deltaTime;
        float time = Convert.ToSingle(args["time"]);
        float t = time > 0 ? Mathf.Clamp01(elapsed / time) : 1;
        float value = Mathf.Lerp(Convert.ToSingle(args["from"]), Convert.ToSingle(args["to"]), t);
        ((GameObject)args["onupdatetarget"]).SendMessage((string)args["onupdate"], value);
        if (t >= 1)
        {
            Destroy(this);
            ((GameObject)args["oncompletetarget"]).SendMessage((string)args["oncomplete"]);
        }
    }
}
