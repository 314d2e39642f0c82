// Stand-in for NGUI's tweens: they really interpolate over the simulated frames and, when done, run onFinished
// and the callback that the project's copy of NGUI added (UITweener.SetTweenFinished, UIPlayTween.SetTweenFinished).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each frame after its delay, a tweener moves a factor by deltaTime over its duration. Sample
/// eases the factor and hands it to the subclass's OnUpdate. A Once tween that passes 0 or 1 stops,
/// runs onFinished, and then runs its one-shot SetTweenFinished callback. The Begin methods reuse
/// or add the tweener and apply the end value at once when duration is zero or less.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
    public enum Style { Once, Loop, PingPong }

    /// <summary>Project-added: called once with the tweened object when the tween finishes.</summary>
    public delegate void OnTweenFinished(GameObject go);

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float mFactor;
    float mAmountPerDelta = 1f;
    float mStartTime = -1f;
    OnTweenFinished mTweenFinished;

    public void AddOnFinished(EventDelegate.Callback callback) { onFinished.Add(new EventDelegate(callback)); }

    public UITweener SetTweenFinished(OnTweenFinished callback)
    {
        mTweenFinished = callback;
        return this;
    }

    void Update()
    {
        if (mStartTime < 0f) mStartTime = Time.time + delay;
        if (Time.time < mStartTime) return;
        // Time.deltaTime follows the time scale here, unlike NGUI, whose tweeners ignore the time
        // scale by default.
        mFactor += (duration > 0f ? 1f / duration : 1000f) * mAmountPerDelta * Time.deltaTime;
        if (style == Style.Loop && mFactor > 1f) mFactor -= Mathf.FloorToInt(mFactor);
        else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
        {
            mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
            mAmountPerDelta = -mAmountPerDelta;
        }
        if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
            OnTweenFinished cb = mTweenFinished;
            mTweenFinished = null;
            if (cb != null) cb(gameObject);
        }
        else Sample(mFactor, false);
    }

    public void Sample(float factor, bool isFinished)
    {
        // Only the easing method shapes the value in this stub, unlike NGUI, whose Sample also
        // runs the eased value through the tweener's animation curve.
        float t = Mathf.Clamp01(factor);
        if (method == Method.EaseIn) t = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - t));
        else if (method == Method.EaseOut) t = Mathf.Sin(0.5f * Mathf.PI * t);
        else if (method == Method.EaseInOut)
        {
            const float pi2 = Mathf.PI * 2f;
            t = t - Mathf.Sin(t * pi2) / pi2;
        }
        OnUpdate(t, isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    public void Play() { Play(true); }
    public void PlayReverse() { Play(false); }

    public void Play(bool forward)
    {
        mAmountPerDelta = Mathf.Abs(mAmountPerDelta) * (forward ? 1f : -1f);
        mStartTime = -1f;
        enabled = true;
    }

    /// <summary>Back to the start of the tween (its end when playing backwards), to be played again.</summary>
    public void ResetToBeginning()
    {
        mStartTime = -1f;
        mFactor = mAmountPerDelta < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    /// <summary>Starts a tween of this kind on the object (reusing its tweener), as NGUI's Begin does.</summary>
    public static T Begin<T>(GameObject go, float duration, float delay) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.mStartTime = -1f;
        comp.delay = delay;
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mAmountPerDelta = 1f;
        comp.style = Style.Once;
        comp.enabled = true;
        return comp;
    }

    protected static void Finish(UITweener comp, float duration)
    {
        if (duration > 0f) return;
        comp.Sample(1f, true);
        comp.enabled = false;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    UIRect Rect { get { return GetComponent<UIRect>(); } }
    public float value
    {
        get { UIRect r = Rect; return r != null ? r.alpha : 1f; }
        set { UIRect r = Rect; if (r != null) r.alpha = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha) { return Begin(go, duration, alpha, 0f); }
    public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration, delay);
        comp.from = comp.value;
        comp.to = alpha;
        Finish(comp, duration);
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor, bool isFinished) { transform.localPosition = from * (1f - factor) + to * factor; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos) { return Begin(go, duration, pos, false); }

    /// <summary>Project-added: starts after a delay.</summary>
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, float delay)
    {
        TweenPosition comp = Begin(go, duration, pos, false);
        comp.delay = delay;
        return comp;
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration, 0f);
        comp.from = go.transform.localPosition;
        comp.to = worldSpace && go.transform.parent != null ? go.transform.parent.InverseTransformPoint(pos) : pos;
        Finish(comp, duration);
        return comp;
    }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor, bool isFinished) { transform.localRotation = Quaternion.Euler(from * (1f - factor) + to * factor); }

    public static TweenRotation Begin(GameObject go, float duration, Quaternion rot) { return Begin(go, duration, rot, 0f); }

    /// <summary>Project-added: starts after a delay.</summary>
    public static TweenRotation Begin(GameObject go, float duration, Quaternion rot, float delay)
    {
        TweenRotation comp = Begin<TweenRotation>(go, duration, delay);
        comp.from = go.transform.localRotation.eulerAngles;
        comp.to = rot.eulerAngles;
        Finish(comp, duration);
        return comp;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor, bool isFinished) { transform.localScale = from * (1f - factor) + to * factor; }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration, 0f);
        comp.from = go.transform.localScale;
        comp.to = scale;
        Finish(comp, duration);
        return comp;
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        GetComponent<UIWidget>().color = new Color(Mathf.Lerp(from.r, to.r, factor), Mathf.Lerp(from.g, to.g, factor), Mathf.Lerp(from.b, to.b, factor), Mathf.Lerp(from.a, to.a, factor));
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = Begin<TweenColor>(go, duration, 0f);
        comp.from = go.GetComponent<UIWidget>().color;
        comp.to = color;
        Finish(comp, duration);
        return comp;
    }
}

public class TweenFill : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor, bool isFinished) { GetComponent<UIBasicSprite>().fillAmount = Mathf.Lerp(from, to, factor); }

    /// <summary>Project-added form with a delay.</summary>
    public static TweenFill Begin(GameObject go, float duration, float fill, float delay)
    {
        TweenFill comp = Begin<TweenFill>(go, duration, delay);
        comp.from = go.GetComponent<UIBasicSprite>().fillAmount;
        comp.to = fill;
        Finish(comp, duration);
        return comp;
    }
}

public class TweenWidth : UITweener
{
    public int from = 100;
    public int to = 100;

    protected override void OnUpdate(float factor, bool isFinished) { GetComponent<UIWidget>().width = Mathf.RoundToInt(from * (1f - factor) + to * factor); }

    public static TweenWidth Begin(UIWidget widget, float duration, int width)
    {
        TweenWidth comp = Begin<TweenWidth>(widget.gameObject, duration, 0f);
        comp.from = widget.width;
        comp.to = width;
        Finish(comp, duration);
        return comp;
    }
}

/// <summary>Plays the tween of its target when clicked, as a toggle: a hidden target is shown and played forward,
/// a shown one is played back and then hidden. The project added SetTweenFinished to hear when it is done.</summary>
public class UIPlayTween : MonoBehaviour
{
    public delegate void OnPlayFinished(Transform trans, GameObject tweenTarget);

    public GameObject tweenTarget;
    OnPlayFinished mFinished;

    public void SetTweenFinished(OnPlayFinished callback) { mFinished = callback; }

    void OnClick()
    {
        GameObject target = tweenTarget != null ? tweenTarget : gameObject;
        bool show = !target.activeSelf;
        if (show) target.SetActive(true);
        // Only the first tweener on the target is played in this stub, unlike NGUI's UIPlayTween,
        // which plays every tweener on its target.
        UITweener tween = target.GetComponent<UITweener>();
        if (tween == null) { Done(target, show); return; }
        tween.SetTweenFinished(go => Done(target, show));
        tween.Play(show);
    }

    void Done(GameObject target, bool shown)
    {
        if (!shown) target.SetActive(false);
        if (mFinished != null) mFinished(transform, target);
    }
}
