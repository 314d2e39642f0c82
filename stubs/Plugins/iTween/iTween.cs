// Stand-in for the iTween plug-in: a tween component on the target object that interpolates over the simulated
// frames (ValueTo a float, RotateBy turns, ScaleTo a scale), sends its "onupdate" values and, when done, its
// "oncomplete" message to the "oncompletetarget" (the tweened object by default), as iTween does.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeOutBack }

    enum Kind { Value, Rotate, Scale }

    Hashtable args;
    Kind kind;
    Vector3 from, to;
    float elapsed;

    static float Num(Hashtable h, string key, float fallback) { return h.Contains(key) ? Convert.ToSingle(h[key]) : fallback; }

    /// <summary>A Hashtable of the key, value pairs given one after another.</summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    static void Launch(GameObject target, Hashtable args, Kind kind, Vector3 from, Vector3 to)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.args = args;
        tween.kind = kind;
        tween.from = from;
        tween.to = to;
    }

    /// <summary>Tweens a float from "from" to "to" in "time" seconds, sending "onupdate" with each value.</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Value, new Vector3(Num(args, "from", 0f), 0, 0), new Vector3(Num(args, "to", 1f), 0, 0));
    }

    /// <summary>Turns the object by "x", "y", "z" whole turns (1 = 360°) in "time" seconds.</summary>
    public static void RotateBy(GameObject target, Hashtable args)
    {
        Vector3 start = target.transform.localEulerAngles;
        Launch(target, args, Kind.Rotate, start, start + new Vector3(Num(args, "x", 0f), Num(args, "y", 0f), Num(args, "z", 0f)) * 360f);
    }

    /// <summary>Scales the object to "scale" in "time" seconds.</summary>
    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Scale, target.transform.localScale, (Vector3)args["scale"]);
    }

    void Update()
    {
        float time = Num(args, "time", 1f);
        elapsed += Time.deltaTime;
        float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        Vector3 now = from + (to - from) * t;
        if (kind == Kind.Rotate) transform.localEulerAngles = now;
        else if (kind == Kind.Scale) transform.localScale = now;
        else if (args["onupdate"] is Action<object>) ((Action<object>)args["onupdate"])(now.x);
        else if (args.Contains("onupdate")) gameObject.SendMessage((string)args["onupdate"], now.x, SendMessageOptions.DontRequireReceiver);
        if (t < 1f) return;
        Destroy(this);
        GameObject target = args["oncompletetarget"] as GameObject ?? gameObject;
        if (args.Contains("oncomplete")) target.SendMessage((string)args["oncomplete"], args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
    }
}
