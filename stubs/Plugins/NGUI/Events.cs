// Stand-in for NGUI's event delivery: UICamera (the Player or a test clicks, presses and drags objects through
// it, and it sends the OnPress/OnClick/OnDrag... messages as NGUI does), UIEventListener and EventDelegate.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    Callback mCachedCallback;

    public EventDelegate(Callback call)
    {
        mCachedCallback = call;
        // a script's own method survives Instantiate as target + method name, as NGUI serialises it
        if (call != null && call.Target is MonoBehaviour && !call.Method.IsStatic)
        {
            mTarget = (MonoBehaviour)call.Target;
            mMethodName = call.Method.Name;
        }
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    public bool Execute()
    {
        if (mCachedCallback == null || (mTarget != null && !ReferenceEquals(mCachedCallback.Target, mTarget)))
        {
            if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
            MethodInfo m = mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m == null) return false;
            mCachedCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, m);
        }
        mCachedCallback();
        return true;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate d in list.ToArray())
        {
            if (d == null) continue;
            try { d.Execute(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public VoidDelegate onClick;
    public VoidDelegate onDragStart;
    public VoidDelegate onDragEnd;
    public BoolDelegate onPress;
    public BoolDelegate onHover;
    public VectorDelegate onDrag;

    void OnClick() { if (onClick != null) onClick(gameObject); }
    void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
    void OnHover(bool isOver) { if (onHover != null) onHover(gameObject, isOver); }
    void OnDragStart() { if (onDragStart != null) onDragStart(gameObject); }
    void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
    void OnDragEnd() { if (onDragEnd != null) onDragEnd(gameObject); }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}

public class UICamera : MonoBehaviour
{
    /// <summary>The pointer's last drag step, in screen pixels.</summary>
    internal static Vector2 dragDelta;

    /// <summary>The object held pressed (null when none), where the pointer was last seen, and whether it moved since the press.</summary>
    static GameObject mPressed;
    static Vector3 mLastPos;
    static bool mDragged;

    public static Camera mainCamera
    {
        get
        {
            foreach (UICamera c in FindObjectsOfType<UICamera>())
            {
                Camera cam = c.GetComponent<Camera>();
                if (cam != null) return cam;
            }
            return null;
        }
    }

    static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>Whether a clipping panel above the object cuts it out of sight (its centre lies outside the clip area).</summary>
    public static bool IsClipped(GameObject go)
    {
        Vector3 p = go.transform.position;
        UIWidget w = go.GetComponent<UIWidget>();
        if (w != null)
        {
            Vector3[] c = w.worldCorners;
            p = (c[0] + c[2]) * 0.5f;
        }
        for (Transform t = go.transform.parent; t != null; t = t.parent)
        {
            UIPanel panel = t.GetComponent<UIPanel>();
            if (panel == null || panel.clipping == UIDrawCall.Clipping.None) continue;
            Vector4 r = panel.baseClipRegion;
            Vector3 centre = t.TransformPoint(new Vector3(r.x + panel.clipOffset.x, r.y + panel.clipOffset.y, 0f));
            Vector3 scale = t.lossyScale;
            if (Mathf.Abs(p.x - centre.x) > r.z * scale.x * 0.5f || Mathf.Abs(p.y - centre.y) > r.w * scale.y * 0.5f) return true;
        }
        return false;
    }

    /// <summary>Why an object can't take the pointer (null when it can): it must be shown, not clipped out, and
    /// have an enabled collider.</summary>
    public static string CannotTouch(GameObject go)
    {
        if (go == null) return "no such object";
        if (!go.activeInHierarchy) return "not shown";
        if (IsClipped(go)) return "clipped out of sight";
        Collider c = go.GetComponent<Collider>();
        if (c == null || !c.enabled) return "no collider";
        return null;
    }

    /// <summary>Puts the mouse over the object's centre (plus an offset in screen pixels).</summary>
    public static void PointAt(GameObject go, Vector2 offset)
    {
        Camera cam = mainCamera;
        Vector3 p = cam != null ? cam.WorldToScreenPoint(go.transform.position) : go.transform.position;
        Input.mousePosition = new Vector3(p.x + offset.x, p.y + offset.y, 0f);
    }

    /// <summary>A full click as NGUI delivers it: OnPress(true), a frame that sees the button go down, then with the
    /// release OnPress(false), OnClick (the frame after sees no new press).</summary>
    public static void Click(GameObject go)
    {
        mPressed = null;
        Input.SetMouseButton(0, true);
        Notify(go, "OnPress", true);
        Engine.Frame();
        Input.SetMouseButton(0, false);
        Notify(go, "OnPress", false);
        Notify(go, "OnClick", null);
    }

    public static void Press(GameObject go, bool pressed)
    {
        Input.SetMouseButton(0, pressed);
        if (!pressed && mDragged && mPressed == go) Notify(go, "OnDragEnd", null);
        mPressed = pressed ? go : null;
        mDragged = false;
        mLastPos = Input.mousePosition;
        Notify(go, "OnPress", pressed);
    }

    /// <summary>As NGUI does each frame: while an object is held pressed, a move of the pointer drags it
    /// (OnDragStart at the first move, OnDrag each move, OnDragEnd when let go).</summary>
    void Update()
    {
        if (mPressed == null || Input.mousePosition == mLastPos) return;
        if (!mDragged) Notify(mPressed, "OnDragStart", null);
        mDragged = true;
        dragDelta = Input.mousePosition - mLastPos;
        mLastPos = Input.mousePosition;
        Notify(mPressed, "OnDrag", dragDelta);
    }

    /// <summary>A drag in steps: OnPress(true), OnDragStart, OnDrag per step (the mouse moving along), OnDragEnd, OnPress(false).</summary>
    public static void Drag(GameObject go, Vector2 delta, int steps)
    {
        Press(go, true);
        Notify(go, "OnDragStart", null);
        Vector2 step = delta / Mathf.Max(1, steps);
        for (int i = 0; i < steps; i++)
        {
            Input.mousePosition += (Vector3)step;
            dragDelta = step;
            Notify(go, "OnDrag", step);
        }
        Notify(go, "OnDragEnd", null);
        Press(go, false);
    }
}
