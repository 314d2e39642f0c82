// Stand-in for the iTween plug-in: a tween component on the target object that interpolates over the simulated
// frames and sends its "onupdate" and "oncomplete" messages to that object, as iTween does.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    Hashtable args;
    float elapsed;

    static float Num(Hashtable h, string key, float fallback) { return h.Contains(key) ? System.Convert.ToSingle(h[key]) : fallback; }

    /// <summary>Tweens a float from "from" to "to" in "time" seconds, sending "onupdate" with each value.</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.args = args;
    }

    void Update()
    {
        float time = Num(args, "time", 1f);
        elapsed += Time.deltaTime;
        float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        float value = Mathf.Lerp(Num(args, "from", 0f), Num(args, "to", 1f), t);
        if (args.Contains("onupdate")) gameObject.SendMessage((string)args["onupdate"], value, SendMessageOptions.DontRequireReceiver);
        if (t < 1f) return;
        Destroy(this);
        if (args.Contains("oncomplete")) gameObject.SendMessage((string)args["oncomplete"], args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
    }
}
