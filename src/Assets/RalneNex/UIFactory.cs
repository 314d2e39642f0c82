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

        public static readonly Color HeaderBg = new Color(0.08f, 0.22f, 0.40f, 1f);
        public static readonly Color CardLine = new Color(0.20f, 0.55f, 0.90f, 1f);
        public static readonly Color TextDim = new Color(0.62f, 0.70f, 0.80f, 1f);
        public static readonly Color BtnGray = new Color(0.36f, 0.42f, 0.50f, 1f);
        public static readonly Color BtnGreen = new Color(0.16f, 0.62f, 0.38f, 1f);

        static readonly Color InpBg = new Color(0.06f, 0.11f, 0.18f, 1f);

        /// <summary>
        /// 屏幕左上角在 t 下的本地坐标，以及屏幕在 t 下的宽高
        /// </summary>
        public static void GetScreenRect(Transform t, out Vector2 topLeft, out Vector2 size)
        {
            Camera cam = UICamera.mainCamera;
            Vector3 tl = t.InverseTransformPoint(cam.ScreenToWorldPoint(new Vector3(0f, Screen.height, 0f)));
            Vector3 br = t.InverseTransformPoint(cam.ScreenToWorldPoint(new Vector3(Screen.width, 0f, 0f)));
            topLeft = tl;
            size = new Vector2(br.x - tl.x, tl.y - br.y);
        }

        /// <summary>
        /// 空节点（UI 层，原点，缩放 1）
        /// </summary>
        public static GameObject Node(Transform parent, string name)
        {
            GameObject go = new GameObject(name);
            go.layer = UILayer;
            go.transform.SetParent(parent, false);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            return go;
        }

        static T Widget<T>(Transform parent, string name, float x, float y, float w, float h, UIWidget.Pivot pivot, int depth) where T : UIWidget
        {
            GameObject go = Node(parent, name);
            go.transform.localPosition = new Vector3(x, -y, 0f);
            T widget = go.AddComponent<T>();
            widget.pivot = pivot;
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
            tex.mainTexture = Texture2D.whiteTexture;
            tex.color = color;
            return tex;
        }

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
            return Label(Widget<UILabel>(parent, name, x, y, w, h, UIWidget.Pivot.TopLeft, depth), text, fontSize, color, align);
        }

        /// <summary>
        /// 在 (x, y, w, h) 框内垂直居中的文字，水平按 align 对齐
        /// </summary>
        public static UILabel TextVC(Transform parent, string name, float x, float y, int w, int h, string text, int fontSize,
            Color color, NGUIText.Alignment align, int depth)
        {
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
            UILabel label = Widget<UILabel>(parent, name, x, y + h * 0.5f, w, h, pivot, depth);
            label.multiLine = false;
            return Label(label, text, fontSize, color, align);
        }

        /// <summary>
        /// 输入框：底板 + 碰撞体 + 文字，placeholder 为空时的提示
        /// </summary>
        public static UIInput Inp(Transform parent, string name, float x, float y, int w, int h, string placeholder, bool multiLine, int depth)
        {
            UITexture bg = Img(parent, name, x, y, w, h, InpBg, depth);
            NGUITools.AddWidgetCollider(bg.gameObject);
            UILabel label = multiLine
                ? Text(bg.transform, "Label", 14f, 10f, w - 28, h - 20, string.Empty, 24, Color.white, NGUIText.Alignment.Left, depth + 1)
                : TextVC(bg.transform, "Label", 14f, 0f, w - 28, h, string.Empty, 24, Color.white, NGUIText.Alignment.Left, depth + 1);
            label.multiLine = multiLine;
            UIInput input = bg.gameObject.AddComponent<UIInput>();
            input.label = label;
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
            NGUITools.AddWidgetCollider(bg.gameObject);
            TextVC(bg.transform, "Label", 0f, 0f, Mathf.RoundToInt(w), Mathf.RoundToInt(h), text, fontSize, textColor, NGUIText.Alignment.Center, depth + 1);
            UIEventListener.Get(bg.gameObject).onClick = go => { if (onClick != null) onClick(); };
            return bg.gameObject;
        }
    }
}
