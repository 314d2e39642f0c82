// Stand-in for NGUI's widgets (UIRect, UIWidget, UILabel, UISprite, UITexture), panels and UIRoot: they keep the
// state the scripts set and read (text, colour, alpha, depth, size, pivot). Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }

    /// <summary>The nearest rect above this one.</summary>
    public UIRect parent { get { return transform.parent != null ? NGUITools.FindInParents<UIRect>(transform.parent) : null; } }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mDepth;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    public UIDrawCall.OnRenderCallback mOnRender;

    public Color color { get { return mColor; } set { mColor = value; } }
    public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public virtual int width { get { return mWidth; } set { mWidth = value; } }
    public virtual int height { get { return mHeight; } set { mHeight = value; } }
    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

    public void SetDimensions(int w, int h) { mWidth = w; mHeight = h; }

    public virtual Texture mainTexture
    {
        get { return null; }
        set { throw new System.NotImplementedException(GetType() + " has no mainTexture setter"); }
    }

    /// <summary>Drawn: shown, enabled and not fully transparent.</summary>
    public bool isVisible { get { return enabled && gameObject.activeInHierarchy && mColor.a > 0.001f; } }

    /// <summary>The widget's rectangle in its own space, from the pivot: bottom-left, top-left, top-right, bottom-right.</summary>
    public Vector3[] localCorners
    {
        get
        {
            int col = (int)mPivot % 3, row = (int)mPivot / 3;
            float x0 = -mWidth * col * 0.5f, y1 = mHeight * row * 0.5f;
            float x1 = x0 + mWidth, y0 = y1 - mHeight;
            return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
        }
    }

    public Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            for (int i = 0; i < 4; i++) c[i] = transform.TransformPoint(c[i]);
            return c;
        }
    }
}

public static class NGUIText
{
    public enum Alignment { Automatic, Left, Center, Right, Justified }
}

public class UILabel : UIWidget
{
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    [SerializeField] string mText = string.Empty;
    [SerializeField] int mFontSize = 16;
    public Object ambigiousFont;
    public Overflow overflowMethod = Overflow.ShrinkContent;
    public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
    public bool multiLine = true;
    public int maxLineCount;

    public string text { get { return mText; } set { mText = value ?? string.Empty; if (overflowMethod == Overflow.ResizeFreely) ProcessText(); } }
    public int fontSize { get { return mFontSize; } set { mFontSize = value; } }

    /// <summary>Sizes a freely resizing label to its text: a CJK character is one font size wide, others half.</summary>
    public void ProcessText()
    {
        if (overflowMethod != Overflow.ResizeFreely) return;
        float w = 0f;
        int lines = 1;
        float line = 0f;
        foreach (char ch in mText)
        {
            if (ch == '\n') { lines++; w = Mathf.Max(w, line); line = 0f; continue; }
            line += ch > 0x2E80 ? mFontSize : mFontSize * 0.5f;
        }
        w = Mathf.Max(w, line);
        mWidth = Mathf.Max(2, Mathf.CeilToInt(w));
        mHeight = Mathf.Max(2, lines * mFontSize);
    }
}

/// <summary>A sprite or texture: what the stand-in's Camera.Render paints, a rectangle of its colour (a texture's
/// pixels tinted by it), in the order of its panel's depth, then its own.</summary>
public class UIBasicSprite : UIWidget, IPaint
{
    /// <summary>How much of a filled sprite is shown, 0 to 1.</summary>
    public float fillAmount = 1f;

    public int PaintOrder
    {
        get
        {
            UIPanel p = NGUITools.FindInParents<UIPanel>(gameObject);
            return (p != null ? p.depth : 0) * 10000 + mDepth;
        }
    }

    protected virtual Texture2D PaintTexture { get { return null; } }

    /// <summary>Sizes the widget to its art: a texture's own size (a sprite's art is not here, so it keeps its size).</summary>
    public void MakePixelPerfect()
    {
        Texture2D tex = PaintTexture;
        if (tex != null) SetDimensions(tex.width, tex.height);
    }

    public void Paint(Camera cam, RenderTexture target)
    {
        if (!isVisible) return;
        Vector3[] c = worldCorners;
        Vector3 a = cam.WorldToScreenPoint(c[0]), b = cam.WorldToScreenPoint(c[2]);
        Texture2D tex = PaintTexture;
        Color[] px = tex != null ? tex.GetPixels() : null;
        Color tint = mColor;
        target.FillRect(Mathf.RoundToInt(a.x), Mathf.RoundToInt(a.y), Mathf.RoundToInt(b.x), Mathf.RoundToInt(b.y), (u, v) =>
        {
            if (px == null) return tint;
            Color t = px[Mathf.Min(tex.height - 1, (int)(v * tex.height)) * tex.width + Mathf.Min(tex.width - 1, (int)(u * tex.width))];
            return new Color(t.r * tint.r, t.g * tint.g, t.b * tint.b, t.a * tint.a);
        });
    }
}

public class UISprite : UIBasicSprite
{
    [SerializeField] string mSpriteName = string.Empty;
    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UITexture : UIBasicSprite
{
    [SerializeField] Texture mTexture;
    [SerializeField] Material mMat;
    public override Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
    public Material material { get { return mMat; } set { mMat = value; } }
    protected override Texture2D PaintTexture { get { return mTexture as Texture2D; } }
}

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }
    public delegate void OnRenderCallback(Material mat);
}

public class UIPanel : UIRect
{
    /// <summary>The panels shown now.</summary>
    public static List<UIPanel> list = new List<UIPanel>();

    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth;
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
    public Vector4 baseClipRegion;
    public Vector2 clipOffset;
    public Vector2 clipSoftness;
    public bool showInPanelTool = true;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }

    void OnEnable() { list.Add(this); }
    void OnDisable() { list.Remove(this); }

    /// <summary>The widgets this panel draws: those below it with no nearer panel.</summary>
    public List<UIWidget> widgets
    {
        get
        {
            List<UIWidget> result = new List<UIWidget>();
            foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
                if (NGUITools.FindInParents<UIPanel>(w.gameObject) == this) result.Add(w);
            return result;
        }
    }

    // nothing is drawn: draw calls have nothing to rebuild
    public void Refresh() { }
    public void SetDirty() { }
    public void RebuildAllDrawCalls() { }
}

public class UIRoot : MonoBehaviour
{
    public int activeHeight { get { return Screen.height; } }
}
