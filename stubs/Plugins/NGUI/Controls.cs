// Stand-in for NGUI's controls: UIButton, UIInput, UIToggle, UIAnchor. They keep their values and react to the
// clicks UICamera delivers, as NGUI does.
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour { }

public class UIButtonColor : UIWidgetContainer { }

public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnClick()
    {
        if (enabled) EventDelegate.Execute(onClick);
    }
}

public class UIInput : MonoBehaviour
{
    public enum InputType { Standard, AutoCorrect, Password }
    public enum Validation { None, Integer, Float, Alphanumeric, Username, Name, Filename }

    [SerializeField] string mValue = string.Empty;
    public InputType inputType = InputType.Standard;
    public Validation validation = Validation.None;
    public int characterLimit;
    public UILabel label;
    public string defaultText = string.Empty;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    void Start() { ShowValue(); }

    /// <summary>The label shows the text (as stars for a password), or the hint while it is empty.</summary>
    void ShowValue()
    {
        if (label != null) label.text = mValue.Length == 0 ? defaultText : (inputType == InputType.Password ? new string('*', mValue.Length) : mValue);
    }

    /// <summary>Whether the input has the keyboard focus.</summary>
    public bool isSelected { get; set; }

    /// <summary>Old name of value.</summary>
    public string text { get { return value; } set { this.value = value; } }

    /// <summary>The text typed in; setting it (as typing does) calls onChange.</summary>
    public string value
    {
        get { return mValue; }
        set
        {
            value = value ?? string.Empty;
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            if (mValue == value) return;
            mValue = value;
            ShowValue();
            EventDelegate.Execute(onChange);
        }
    }
}

public class UIToggle : UIWidgetContainer
{
    [SerializeField] bool mIsActive;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    public bool value { get { return mIsActive; } set { Set(value, true); } }

    /// <summary>Sets the state; onChange runs when told to notify.</summary>
    public void Set(bool state, bool notify)
    {
        if (mIsActive == state) return;
        mIsActive = state;
        if (notify) EventDelegate.Execute(onChange);
    }

    void OnClick() { if (enabled) value = !value; }
}

public class UIAnchor : MonoBehaviour
{
    public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

    public Side side = Side.Center;
    public Vector2 relativeOffset = Vector2.zero;
    public GameObject container;

    /// <summary>Places the object at its side of the container (or of the screen), shifted by relativeOffset;
    /// then switches itself off, as NGUI's does by default (run only once).</summary>
    public void Update()
    {
        Vector2 size = new Vector2(Screen.width, Screen.height);
        Vector3 origin = Vector3.zero;
        UIWidget w = container != null ? container.GetComponent<UIWidget>() : null;
        if (w != null)
        {
            size = new Vector2(w.width, w.height);
            origin = transform.parent != null ? transform.parent.InverseTransformPoint(container.transform.position) : container.transform.position;
        }
        float fx = side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft ? -0.5f : (side == Side.TopRight || side == Side.Right || side == Side.BottomRight ? 0.5f : 0f);
        float fy = side == Side.TopLeft || side == Side.Top || side == Side.TopRight ? 0.5f : (side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight ? -0.5f : 0f);
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3(origin.x + size.x * (fx + relativeOffset.x), origin.y + size.y * (fy + relativeOffset.y), p.z);
        enabled = false;
    }
}

/// <summary>A scroll view moves its panel, and the content below it, against the panel's clipping: dragging it
/// moves along its movement; after a drag a UICenterOnChild below it centres the nearest child.</summary>
public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted }

    public Movement movement = Movement.Horizontal;
    bool mPressed, mDragged;
    Vector3 mStart;

    void Awake() { mStart = transform.localPosition; }

    public void Press(bool pressed)
    {
        if (!pressed && mDragged)
        {
            UICenterOnChild center = GetComponentInChildren<UICenterOnChild>();
            if (center != null) center.Recenter();
        }
        mPressed = pressed;
        mDragged = false;
    }

    /// <summary>While pressed, moves the content by the pointer's last drag step along its movement.</summary>
    public void Drag()
    {
        if (!mPressed) return;
        Vector2 d = UICamera.dragDelta;
        if (movement == Movement.Horizontal) d.y = 0f;
        else if (movement == Movement.Vertical) d.x = 0f;
        MoveRelative(d);
        mDragged = true;
    }

    public void MoveRelative(Vector3 d)
    {
        transform.localPosition += d;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null) panel.clipOffset -= (Vector2)d;
    }

    /// <summary>Back to the start: the content's top (or left) edge at the panel's.</summary>
    public void ResetPosition() { MoveRelative(mStart - transform.localPosition); }

    // no bounds are kept: the content is free to move
    public void InvalidateBounds() { }
}

/// <summary>Makes a widget with a collider drag the scroll view it belongs to.</summary>
public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    void Start() { if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject); }
    void OnPress(bool pressed) { if (scrollView != null) scrollView.Press(pressed); }
    void OnDrag(Vector2 delta) { if (scrollView != null) scrollView.Drag(); }
}

/// <summary>Centres one of its children in the scroll view it belongs to. The project's copy of NGUI added
/// SetUpdateDotCallBack to hear which child is centred.</summary>
public class UICenterOnChild : MonoBehaviour
{
    public delegate void UpdateDotCallBack(int index);

    UpdateDotCallBack mDot;

    public void SetUpdateDotCallBack(UpdateDotCallBack callback) { mDot = callback; }

    /// <summary>Centres the child nearest to the middle of the scroll view.</summary>
    public void Recenter()
    {
        Transform best = null;
        float bestDist = float.MaxValue;
        Vector3 middle = Middle();
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeInHierarchy) continue;
            float d = (child.position - middle).magnitude;
            if (d < bestDist) { bestDist = d; best = child; }
        }
        if (best != null) CenterOn(best);
    }

    Vector3 Middle()
    {
        UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
        UIPanel panel = sv != null ? sv.GetComponent<UIPanel>() : null;
        if (panel == null) return Vector3.zero;
        Vector4 r = panel.baseClipRegion;
        return panel.transform.TransformPoint(new Vector3(r.x + panel.clipOffset.x, r.y + panel.clipOffset.y, 0f));
    }

    public void CenterOn(Transform target)
    {
        UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (sv == null) return;
        Vector3 d = Middle() - target.position;
        if (sv.movement == UIScrollView.Movement.Horizontal) d.y = 0f;
        else if (sv.movement == UIScrollView.Movement.Vertical) d.x = 0f;
        d.z = 0f;
        Transform p = sv.transform.parent;
        sv.MoveRelative(p != null ? p.InverseTransformPoint(sv.transform.position + d) - sv.transform.localPosition : d);
        if (mDot != null) mDot(target.GetSiblingIndex());
    }
}

/// <summary>Clicking the object centres it; the project's copy of NGUI made OnClick public.</summary>
public class UICenterOnClick : MonoBehaviour
{
    public void OnClick()
    {
        UICenterOnChild center = NGUITools.FindInParents<UICenterOnChild>(transform.parent != null ? transform.parent.gameObject : gameObject);
        if (center != null) center.CenterOn(transform);
    }
}

/// <summary>A value from 0 to 1. The project's copy of NGUI hands each change to one callback with the bar's
/// transform (OnChangeValue), set through UISlider.SetOnChange; it also fires when code sets the value.</summary>
public class UIProgressBar : UIWidgetContainer
{
    public delegate void OnChangeValue(Transform t, float value);

    [SerializeField] protected float mValue = 1f;
    protected OnChangeValue mOnChange;

    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (Mathf.Abs(mValue - v) < 1e-6f) return;
            mValue = v;
            if (mOnChange != null) mOnChange(transform, v);
        }
    }
}

/// <summary>A slider: pressing it sets the value where the pointer is along its width; dragging moves it.</summary>
public class UISlider : UIProgressBar
{
    public void SetOnChange(OnChangeValue callback) { mOnChange = callback; }

    // nothing is drawn: the thumb has no place to update
    public void ForceUpdate() { }

    float Width
    {
        get
        {
            UIWidget w = GetComponent<UIWidget>();
            return w != null && w.width > 0 ? w.width : 200f;
        }
    }

    void OnPress(bool pressed)
    {
        Camera cam = UICamera.mainCamera;
        if (!pressed || cam == null) return;
        Vector3 p = transform.InverseTransformPoint(cam.ScreenToWorldPoint(Input.mousePosition));
        value = 0.5f + p.x / Width;
    }

    void OnDrag(Vector2 delta) { value = mValue + delta.x / Width; }
}

/// <summary>A drop-down list: a click opens its items (a child "List" of labels), a click on one picks it. The
/// project's copy of NGUI hands the picked index to one callback, set through SetOnChange.</summary>
public class UIPopupList : UIWidgetContainer
{
    public delegate void OnChangeValue(int index);

    public List<string> items = new List<string>();
    [SerializeField] string mSelectedItem;
    OnChangeValue mOnChange;
    GameObject mList;

    public string value
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value) return;
            mSelectedItem = value;
            UILabel label = GetComponentInChildren<UILabel>();
            if (label != null && mList == null) label.text = value;
            if (mOnChange != null) mOnChange(items.IndexOf(value));
        }
    }

    public void SetOnChange(OnChangeValue callback) { mOnChange = callback; }

    void OnClick()
    {
        if (mList != null) { Close(); return; }
        mList = NGUITools.AddChild(gameObject);
        mList.name = "List";
        for (int i = 0; i < items.Count; i++)
        {
            GameObject item = NGUITools.AddChild(mList);
            item.name = "Item" + i;
            item.transform.localPosition = new Vector3(0f, -40f * (i + 1), 0f);
            item.AddComponent<UILabel>().text = items[i];
            NGUITools.AddWidgetCollider(item);
            string picked = items[i];
            UIEventListener.Get(item).onClick = go => { Close(); value = picked; };
        }
    }

    void Close()
    {
        NGUITools.Destroy(mList);
        mList = null;
    }
}

/// <summary>Lays its shown children out in cells, one row (or column) after another.</summary>
public class UIGrid : UIWidgetContainer
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine;
    /// <summary>Leaves inactive children out (true), or keeps their cells (false).</summary>
    public bool hideInactive = true;

    /// <summary>As NGUI's grid does, lays out the children it was given before its first frame.</summary>
    void Start() { Reposition(); }

    /// <summary>The index-th child the grid lays out, in order.</summary>
    public Transform GetChild(int index)
    {
        foreach (Transform child in transform)
            if ((!hideInactive || child.gameObject.activeSelf) && index-- == 0) return child;
        return null;
    }

    public void Reposition()
    {
        int i = 0;
        foreach (Transform child in transform)
        {
            if (hideInactive && !child.gameObject.activeSelf) continue;
            int line = maxPerLine > 0 ? i / maxPerLine : 0, cell = maxPerLine > 0 ? i % maxPerLine : i;
            child.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cell * cellWidth, -line * cellHeight, 0f)
                : new Vector3(line * cellWidth, -cell * cellHeight, 0f);
            i++;
        }
    }
}
