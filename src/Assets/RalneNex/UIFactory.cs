/*
 * Builds NGUI widgets from code in a y-down layout: each positioned builder puts its node at (x,
 * -y) under the parent, so rows laid out with growing y run downward from the parent's origin.
 * Node is the base of every builder, and Widget adds a component, pivot, rounded size and depth on
 * top of it. Img, Text and TextVC build on Widget, and Field, Card, Inp and Btn combine those into
 * compound controls. Compound controls stack their parts at depth, depth+1 and depth+2, so lines
 * and text draw above backgrounds. Scroll alone creates a clipping UIPanel, and its depth is
 * relative to the nearest enclosing panel.
 */
using System;
using UnityEngine;

namespace RalneNex
{
    /// <summary>
    /// 代码搭界面用的控件工厂。坐标以父节点原点为左上角、y 向下：(x, y) 处的控件 localPosition = (x, -y)。
    /// </summary>
    public static class UIFactory
    {
        // NGUI 相机渲染和接收事件的层
        public const int UILayer = 5;

        /// <summary>
        /// Public palette read by callers; TextWhite is also used here for card titles.
        /// </summary>
        public static readonly Color HeaderBg = new Color(0.08f, 0.22f, 0.40f, 1f);
        public static readonly Color MaskBg = new Color(0.04f, 0.07f, 0.12f, 1f);
        public static readonly Color CardLine = new Color(0.20f, 0.55f, 0.90f, 1f);
        public static readonly Color TextWhite = new Color(0.95f, 0.97f, 1f, 1f);
        public static readonly Color TextDim = new Color(0.62f, 0.70f, 0.80f, 1f);
        public static readonly Color BtnBlue = new Color(0.18f, 0.45f, 0.85f, 1f);
        public static readonly Color BtnGray = new Color(0.36f, 0.42f, 0.50f, 1f);
        public static readonly Color BtnGreen = new Color(0.16f, 0.62f, 0.38f, 1f);
        public static readonly Color BtnOrange = new Color(0.93f, 0.56f, 0.18f, 1f);
        public static readonly Color BtnRed = new Color(0.85f, 0.26f, 0.24f, 1f);

        /// <summary>
        /// Private backgrounds: Field and Inp draw InpBg and Card draws CardBg, so input-style
        /// plates and cards share one look.
        /// </summary>
        static readonly Color InpBg = new Color(0.06f, 0.11f, 0.18f, 1f);
        static readonly Color CardBg = new Color(0.07f, 0.12f, 0.20f, 1f);

        /// <summary>
        /// 屏幕左上角在 t 下的本地坐标，以及屏幕在 t 下的宽高
        /// </summary>
        public static void GetScreenRect(Transform t, out Vector2 topLeft, out Vector2 size)
        {
            // Uses NGUI's main UI camera to map screen corners to world space. Unity screen
            // coordinates start at the bottom-left, so (0, Screen.height) is the top-left and
            // (Screen.width, 0) is the bottom-right.
            Camera cam = UICamera.mainCamera;
            Vector3 tl = t.InverseTransformPoint(cam.ScreenToWorldPoint(new Vector3(0f, Screen.height, 0f)));
            Vector3 br = t.InverseTransformPoint(cam.ScreenToWorldPoint(new Vector3(Screen.width, 0f, 0f)));
            topLeft = tl;
            // Local y points up, so height is top minus bottom. If t sits at the screen centre
            // with one local unit per pixel on a 1920x1080 screen, topLeft is (-960, 540) and size
            // is (1920, 1080).
            size = new Vector2(br.x - tl.x, tl.y - br.y);
        }

        /// <summary>
        /// 空节点（UI 层，原点，缩放 1）
        /// </summary>
        public static GameObject Node(Transform parent, string name)
        {
            GameObject go = new GameObject(name);
            go.layer = UILayer;
            // With worldPositionStays false the node keeps its local values rather than its world
            // pose; the next lines then pin it to the parent origin at unit scale.
            go.transform.SetParent(parent, false);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            return go;
        }

        /// <summary>
        /// 子面板（不裁剪），depth 为绝对深度
        /// </summary>
        public static UIPanel Panel(Transform parent, string name, int depth)
        {
            // Unlike Scroll, the depth is written as given and is not added to an enclosing
            // panel's depth.
            UIPanel panel = Node(parent, name).AddComponent<UIPanel>();
            panel.depth = depth;
            return panel;
        }

        /// <summary>
        /// 单行文字的像素高度
        /// </summary>
        public static int LineHeight(int fontSize)
        {
            // Rounded to the nearest pixel: fontSize 24 gives 28.8, so 29.
            return Mathf.RoundToInt(fontSize * 1.2f);
        }

        /// <summary>
        /// Shared core of the widget builders: it flips y so the pivot point lands at (x, -y), then
        /// sizes and layers the widget. The pivot decides which corner or edge lands on that point,
        /// which is why TextVC shifts x and y before calling in.
        /// </summary>
        static T Widget<T>(Transform parent, string name, float x, float y, float w, float h, UIWidget.Pivot pivot, int depth) where T : UIWidget
        {
            GameObject go = Node(parent, name);
            go.transform.localPosition = new Vector3(x, -y, 0f);
            T widget = go.AddComponent<T>();
            widget.pivot = pivot;
            // NGUI widget dimensions are integers, so fractional sizes are rounded here.
            widget.SetDimensions(Mathf.RoundToInt(w), Mathf.RoundToInt(h));
            widget.depth = depth;
            return widget;
        }

        /// <summary>
        /// 纯色块（白图着色），左上角在 (x, y)
        /// </summary>
        public static UITexture Img(Transform parent, string name, float x, float y, float w, float h, Color color, int depth)
        {
            UITexture tex = Widget<UITexture>(parent, name, x, y, w, h, UIWidget.Pivot.TopLeft, depth);
            // A white texture tinted by color gives a solid block of exactly that color.
            tex.mainTexture = Texture2D.whiteTexture;
            tex.color = color;
            return tex;
        }

        /// <summary>
        /// 贴图块（贴图按 color 着色）
        /// </summary>
        public static UITexture Img(Transform parent, string name, float x, float y, float w, float h, Texture2D tex, Color color, int depth)
        {
            UITexture img = Img(parent, name, x, y, w, h, color, depth);
            // Builds the tinted block first, then swaps the white texture for tex, so the same
            // tint multiplies the image.
            img.mainTexture = tex;
            return img;
        }

        /// <summary>
        /// 输入框样式的底板（无输入、无碰撞体，由调用方加点击）
        /// </summary>
        public static UITexture Field(Transform parent, string name, float x, float y, int w, int h, int depth)
        {
            return Img(parent, name, x, y, w, h, InpBg, depth);
        }

        /// <summary>
        /// 卡片：底板 + 顶边线，titleH > 0 时带标题栏（标题文字经 titleLabel 返回）
        /// </summary>
        public static Transform Card(Transform parent, string name, float x, float y, float w, float h, string title, float titleH,
            int depth, out UILabel titleLabel)
        {
            Transform card = Node(parent, name).transform;
            // Only the card root is offset, and its children use card-local coordinates starting
            // at (0, 0).
            card.localPosition = new Vector3(x, -y, 0f);
            Img(card, "bg", 0f, 0f, w, h, CardBg, depth);
            // A 2-pixel accent strip along the top edge, one depth above the background.
            Img(card, "line", 0f, 0f, w, 2f, CardLine, depth + 1);
            titleLabel = null;
            if (titleH > 0f)
            {
                // Separator on the last pixel row of the title bar: titleH 80 puts it at y 79,
                // drawn in 12% white over the card background.
                Img(card, "titleLine", 0f, titleH - 1f, w, 1f, new Color(1f, 1f, 1f, 0.12f), depth + 1);
                // Title text is inset 24 pixels on each side and centred vertically in the bar.
                // For w 600 and titleH 80, the label is 552 wide and is anchored at x 24, y 40, at
                // depth+2 above both lines.
                titleLabel = TextVC(card, "title", 24f, 0f, Mathf.RoundToInt(w - 48f), Mathf.RoundToInt(titleH), title, 28,
                    TextWhite, NGUIText.Alignment.Left, depth + 2);
            }
            return card;
        }

        /// <summary>
        /// 竖向滚动区：parent/name（左上角在 (x, y)）→ 裁剪面板（UIPanel + UIScrollView）→ content。
        /// depth 加在所在面板的深度上；背后有一块拖动区，content 里的行从 (0, 0) 往下排。
        /// </summary>
        public static UIScrollView Scroll(Transform parent, string name, float x, float y, float w, float h, int depth, out Transform content)
        {
            Transform root = Node(parent, name).transform;
            root.localPosition = new Vector3(x, -y, 0f);
            // Finds the nearest UIPanel at or above parent. The clipper's depth is offset from
            // that panel's depth, or from 0 if none is found.
            UIPanel owner = NGUITools.FindInParents<UIPanel>(parent);

            GameObject clipper = Node(root, "Clipper");
            UIPanel panel = clipper.AddComponent<UIPanel>();
            panel.depth = (owner != null ? owner.depth : 0) + depth;
            panel.clipping = UIDrawCall.Clipping.SoftClip;
            // The clip rectangle is centred at (w/2, -h/2) with size w x h, so its top-left corner
            // sits on the root origin and matches the y-down content.
            panel.baseClipRegion = new Vector4(w * 0.5f, -h * 0.5f, w, h);
            UIScrollView sv = clipper.AddComponent<UIScrollView>();
            sv.movement = UIScrollView.Movement.Vertical;

            // The drag surface is a sibling of the clipper and covers the same w x h, so touches
            // on empty space between rows still reach a collider. Its widget depth is 0 within the
            // enclosing panel.
            UIWidget drag = Widget<UIWidget>(root, "Drag", 0f, 0f, w, h, UIWidget.Pivot.TopLeft, 0);
            NGUITools.AddWidgetCollider(drag.gameObject);
            // UIDragScrollView forwards drags on this collider to sv.
            drag.gameObject.AddComponent<UIDragScrollView>().scrollView = sv;

            // Rows go under Content, which sits inside the clipper so the scroll view moves and
            // clips it.
            content = Node(clipper.transform, "Content").transform;
            return sv;
        }

        /// <summary>
        /// Common label setup: ShrinkContent scales text down to fit the widget box instead of
        /// overflowing it, and the text is assigned last, after size, color and alignment.
        /// </summary>
        static UILabel Label(UILabel label, string text, int fontSize, Color color, NGUIText.Alignment align)
        {
            label.overflowMethod = UILabel.Overflow.ShrinkContent;
            label.fontSize = fontSize;
            label.color = color;
            label.alignment = align;
            label.text = text;
            return label;
        }

        /// <summary>
        /// 顶部对齐的文字（可多行）
        /// </summary>
        public static UILabel Text(Transform parent, string name, float x, float y, int w, int h, string text, int fontSize,
            Color color, NGUIText.Alignment align, int depth)
        {
            // The TopLeft pivot anchors the box's top-left corner at (x, y), and multi-line text
            // wraps inside w x h.
            return Label(Widget<UILabel>(parent, name, x, y, w, h, UIWidget.Pivot.TopLeft, depth), text, fontSize, color, align);
        }

        /// <summary>
        /// 在 (x, y, w, h) 框内垂直居中的文字，水平按 align 对齐
        /// </summary>
        public static UILabel TextVC(Transform parent, string name, float x, float y, int w, float h, string text, int fontSize,
            Color color, NGUIText.Alignment align, int depth)
        {
            // The pivot is chosen so the box's left edge stays at x for every alignment: Left
            // anchors at x, Center at x + w/2 and Right at x + w. For example, x 0, w 200 and
            // Center put the anchor at 100. Alignments other than Center and Right keep the Left
            // pivot.
            UIWidget.Pivot pivot = UIWidget.Pivot.Left;
            if (align == NGUIText.Alignment.Center)
            {
                pivot = UIWidget.Pivot.Center;
                x += w * 0.5f;
            }
            else if (align == NGUIText.Alignment.Right)
            {
                pivot = UIWidget.Pivot.Right;
                x += w;
            }
            // Anchoring at the box's vertical middle, y + h/2, with a middle-row pivot centres the
            // line in the box.
            UILabel label = Widget<UILabel>(parent, name, x, y + h * 0.5f, w, h, pivot, depth);
            // Kept to one line so the vertical centring holds; longer text shrinks under
            // ShrinkContent instead.
            label.multiLine = false;
            return Label(label, text, fontSize, color, align);
        }

        /// <summary>
        /// 输入框：底板 + 碰撞体 + 文字，placeholder 为空时的提示
        /// </summary>
        public static UIInput Inp(Transform parent, string name, float x, float y, int w, int h, string placeholder, bool multiLine, int depth)
        {
            UITexture bg = Img(parent, name, x, y, w, h, InpBg, depth);
            // The collider on the background lets the UIInput added below receive taps anywhere on
            // the field.
            NGUITools.AddWidgetCollider(bg.gameObject);
            // Multi-line text is top-anchored with a 14-pixel side inset and a 10-pixel top and
            // bottom inset. Single-line text is centred vertically with only the 14-pixel side
            // inset. Both draw one depth above the plate.
            UILabel label = multiLine
                ? Text(bg.transform, "Label", 14f, 10f, w - 28, h - 20, string.Empty, 24, Color.white, NGUIText.Alignment.Left, depth + 1)
                : TextVC(bg.transform, "Label", 14f, 0f, w - 28, h, string.Empty, 24, Color.white, NGUIText.Alignment.Left, depth + 1);
            // Set here because Text leaves multiLine untouched, while TextVC forces it off.
            label.multiLine = multiLine;
            UIInput input = bg.gameObject.AddComponent<UIInput>();
            input.label = label;
            // UIInput shows defaultText while the value is empty.
            input.defaultText = placeholder;
            return input;
        }

        /// <summary>
        /// 按钮：底色块在根节点上（带碰撞体），文字居中，点击执行 onClick
        /// </summary>
        public static GameObject Btn(Transform parent, string name, float x, float y, float w, float h, string text, Color bgColor,
            Color textColor, int fontSize, Action onClick, int depth)
        {
            UITexture bg = Img(parent, name, x, y, w, h, bgColor, depth);
            // The collider on the colored block makes the whole button area clickable.
            NGUITools.AddWidgetCollider(bg.gameObject);
            // The label fills the whole button and is centred both ways.
            TextVC(bg.transform, "Label", 0f, 0f, Mathf.RoundToInt(w), Mathf.RoundToInt(h), text, fontSize, textColor, NGUIText.Alignment.Center, depth + 1);
            // onClick is checked at click time, so a null action gives a button that does nothing.
            UIEventListener.Get(bg.gameObject).onClick = go => { if (onClick != null) onClick(); };
            return bg.gameObject;
        }
    }
}
