/*
 * Implements full-screen pages built entirely in code on NGUI, stacked on top of the current scene
 * view or on another panel. Open creates the GameObject, attaches the concrete subclass, sets
 * opener and payload, then runs Build. Build lays out a scaled "Screen" node and a click-blocking
 * backdrop, lets the subclass add its controls in OnBuild, then either hides the scene's current
 * view and slides in (top-level) or hides the opener's content. Close undoes this in reverse: the
 * opener is restored when its last child closes, and a top-level panel slides out before
 * re-activating the hidden view. Textures passed to Own are destroyed with the panel.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RalneNex
{
    public abstract class CodePanel : MonoBehaviour
    {
        // 布局
        protected UIPanel _panel;
        protected Transform _screen;        // 左上角在屏幕顶端的子节点
        protected Vector2 _tl;              // 左上角
        protected float _w, _h;             // 页面尺寸

        // 父子 + 自绘返回
        public CodePanel opener;
        private GameObject _hiddenView;     // 隐藏的原 View（仅顶级面板）
        private bool _closing;              // 正在关闭动画中
        private GameObject _backBtn;        // 统一返回按钮（用于诊断坐标）

        /// <summary>铺满全屏的深色总覆盖层，隐藏内容时保留。</summary>
        private UITexture _backdrop;

        /// <summary>子面板引用计数：>0 表示有更高层的面板正在打开。</summary>
        private int _subPageHideCount;

        /// <summary>
        /// Children of Screen turned off by HideContent, kept so ShowContent can turn exactly these
        /// back on and no others.
        /// </summary>
        private readonly List<GameObject> _hiddenContent = new List<GameObject>();

        /// <summary>因子面板打开而被隐藏的 Screen 子节点。</summary>
        private readonly List<GameObject> _subPageHiddenScreens = new List<GameObject>();

        /// <summary>
        /// Textures registered through Own; OnDestroy destroys each one so code-created textures do
        /// not outlive the panel.
        /// </summary>
        private readonly List<Texture2D> _ownedTextures = new List<Texture2D>();

        /// <summary>
        /// 打开面板时传入的附加数据。
        /// </summary>
        public object payload;

        /// <summary>
        /// 页面内容的 UI 缩放。
        /// </summary>
        protected float _uiScale = 1f;

        /// <summary>渲染深度：有 opener 时为 opener.depth + 20，否则为 120。</summary>
        protected int _depth = 300;

        /// <summary>
        /// Called once from Build after Screen, page size, scale and backdrop exist, and before the
        /// scene view is hidden; subclasses place their controls under _screen here, in page units
        /// with y growing downward.
        /// </summary>
        protected abstract void OnBuild();

        public float W { get { return _w; } }
        public float H { get { return _h; } }
        public UIPanel panel { get { return _panel; } }
        public Transform screen { get { return _screen; } }

        /// <summary>本面板的渲染深度。</summary>
        public int depth { get { return _depth; } }

        /// <summary>
        /// Opens a panel with no payload; a null opener makes it a top-level panel.
        /// </summary>
        public static T Open<T>(CodePanel opener) where T : CodePanel
        {
            return Open<T>(opener, null);
        }

        /// <summary>
        /// The instance is returned already built, so the caller can use its controls immediately.
        /// </summary>
        public static T Open<T>(CodePanel opener, object payload) where T : CodePanel
        {
            GameObject go = new GameObject(typeof(T).Name);
            go.layer = UIFactory.UILayer;
            Transform parent = null;
            // A child panel is parented under its opener, so destroying the opener also destroys
            // its children; a top-level panel goes under the scene manager, or at the scene root
            // if none exists.
            if (opener != null) parent = opener.transform;
            else if (SceneManage.instance() != null) parent = SceneManage.instance().transform;
            go.transform.parent = parent;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;

            // opener and payload are assigned before Build, so OnBuild and the depth calculation
            // can already read them.
            T panel = go.AddComponent<T>();
            panel.opener = opener;
            panel.payload = payload;
            panel.Build();
            return panel;
        }

        private void Build()
        {
            // Each nesting level adds 20: a top-level panel gets 120, its child 140, a grandchild
            // 160, keeping children drawn above their opener.
            _depth = opener != null ? opener.depth + 20 : 120;
            _panel = gameObject.AddComponent<UIPanel>();
            _panel.depth = _depth;
            _panel.showInPanelTool = false;

            // 屏幕左上角坐标 + 以 1920x1080 为基准等比缩放的页面尺寸。
            Vector2 topLeft, size;
            UIFactory.GetScreenRect(transform, out topLeft, out size);
            // The smaller ratio keeps a 1920x1080 page fully on screen. Example: a 2400x1080
            // screen gives min(1.25, 1.0) = 1.0, so the page is 2400x1080 units; a 2560x1440
            // screen gives 1.333 and a 1920x1080 page.
            float scale = Mathf.Min(size.x / 1920f, size.y / 1080f);
            // Example: a 200x100 rect gives about 0.093, clamped to 0.2, so the page becomes
            // 1000x500 units instead of over 2000 wide.
            if (scale < 0.2f) scale = 0.2f;          // 避免极端缩放
            _w = size.x / scale;
            _h = size.y / scale;
            _tl = topLeft;
            _uiScale = scale;

            // 左上角节点：位于屏幕顶端，等比例缩放；所有控件坐标均相对它展开（x 向右、y 向下）。
            _screen = UIFactory.Node(transform, "Screen").transform;
            _screen.localPosition = new Vector3(topLeft.x, topLeft.y, 0);
            _screen.localScale = new Vector3(scale, scale, 1f);

            // 视口级深色总覆盖层（铺满全屏 + 超大留白，挡住底层 HUD）
            UITexture mask = UIFactory.Img(_screen, "Mask",
                -1200f, -1200f, _w + 2400, _h + 2400, UIFactory.MaskBg, 0);
            // The collider lets the backdrop swallow clicks, so nothing underneath reacts while
            // the panel is open; it extends 1200 units past every edge and sits at widget depth 0,
            // below the panel's own controls.
            NGUITools.AddWidgetCollider(mask.gameObject);
            _backdrop = mask;

            OnBuild();

            if (opener == null)
            {
                // HideCurrentView returns null when there is no scene manager or the view is
                // already inactive; then the panel does not slide in and Close destroys it without
                // an animation.
                _hiddenView = HideCurrentView();
                if (_hiddenView != null) SlideIn();
            }
            else
            {
                // The counter means only the first open child hides the opener's content and only
                // the last one to close restores it, so siblings or stacked children do not show
                // it too early.
                opener._subPageHideCount++;
                if (opener._subPageHideCount == 1)
                    opener.HideForSubPage();
            }

            // Runs after OnBuild so that a back button created by BuildHeader is included in the
            // diagnostics.
            LogLayout();
        }

        /// <summary>
        /// Writes a single diagnostic log line with the screen size, root scaling, page size,
        /// depth, parent and hidden view, plus on-screen positions and overlap checks when a camera
        /// is found.
        /// </summary>
        private void LogLayout()
        {
            UIRoot root = NGUITools.FindInParents<UIRoot>(transform);
            Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);
            if (cam == null) cam = UICamera.mainCamera;

            string msg = "[CodePanel] " + GetType().Name +
                         " Screen=" + Screen.width + "x" + Screen.height +
                         " activeHeight=" + (root != null ? root.activeHeight.ToString() : "?") +
                         " rootScale=" + (root != null ? root.transform.localScale.x.ToString("0.0000000") : "?") +
                         " 页面尺寸=" + _w + "x" + _h +
                         " 左上角=" + _tl +
                         " 深度=" + _depth +
                         " 父节点=" + (transform.parent != null ? transform.parent.name : "null") +
                         " 本地坐标=" + transform.localPosition +
                         " 上层View=" + (_hiddenView != null ? _hiddenView.name : "无");

            if (cam != null)
            {
                msg += "\n    左上角实际屏幕坐标=" + cam.WorldToScreenPoint(_screen.position) +
                       " (期望 x≈0, y≈" + Screen.height + ")";

                if (_backBtn != null)
                {
                    msg += "\n    返回按钮实际屏幕坐标=" + cam.WorldToScreenPoint(_backBtn.transform.position) +
                           " (期望 x≈16, y≈" + (Screen.height - 20) + ")";
                }

                if (_backBtn != null)
                {
                    UIWidget w = _backBtn.GetComponent<UIWidget>();
                    if (w != null && UIPanel.list != null)
                    {
                        Vector3[] corners = w.worldCorners;
                        // Corners 0 and 2 are opposite corners of the widget, so their midpoint is
                        // the back button's centre.
                        Vector3 center = (corners[0] + corners[2]) * 0.5f;
                        for (int k = 0; k < UIPanel.list.Count; k++)
                        {
                            UIPanel p = UIPanel.list[k];
                            // Only panels drawn above this one can cover the button; each visible
                            // widget there whose bounds contain the centre is reported.
                            if (p == null || p == _panel || p.depth <= _depth) continue;
                            for (int i = 0; i < p.widgets.Count; i++)
                            {
                                UIWidget ow = p.widgets[i];
                                if (ow == null || !ow.isVisible) continue;
                                if (InRect(ow.worldCorners, center))
                                {
                                    msg += "\n    被更高层控件盖住：panel=" + p.name +
                                           "(depth=" + p.depth + ") widget=" + ow.name;
                                }
                            }
                        }
                    }
                }
            }

            Debug.Log(msg);
        }

        /// <summary>
        /// Builds the axis-aligned bounds of the corners and tests the point on x and y only, with
        /// inclusive edges; z is ignored.
        /// </summary>
        private static bool InRect(Vector3[] corners, Vector3 point)
        {
            float minX = corners[0].x, maxX = corners[0].x;
            float minY = corners[0].y, maxY = corners[0].y;
            for (int i = 1; i < corners.Length; i++)
            {
                if (corners[i].x < minX) minX = corners[i].x;
                if (corners[i].x > maxX) maxX = corners[i].x;
                if (corners[i].y < minY) minY = corners[i].y;
                if (corners[i].y > maxY) maxY = corners[i].y;
            }
            return point.x >= minX && point.x <= maxX && point.y >= minY && point.y <= maxY;
        }

        private static GameObject HideCurrentView()
        {
            SceneManage sm = SceneManage.instance();
            if (sm == null) return null;
            GameObject v = sm.CurrentView;
            // An already inactive view is not taken over, so Close will not re-activate something
            // this panel did not hide.
            if (v == null || !NGUITools.GetActive(v)) return null;
            NGUITools.SetActive(v, false);
            return v;
        }

        /// <summary>按 UI 缩放换算出的屏幕高度。</summary>
        private float ScreenHeightInUnits
        {
            // Because _h is size.y divided by the scale, this product equals the screen height
            // reported by GetScreenRect, in the same units as the panel's localPosition.
            get { return _h * _uiScale; }
        }

        /// <summary>
        /// 从屏幕下方滑入（负 Y），动画结束时把位移精确归零。
        /// </summary>
        private void SlideIn()
        {
            // Starts exactly one screen height below the final position, so the page enters from
            // off screen.
            transform.localPosition = new Vector3(0f, -ScreenHeightInUnits, 0f);
            TweenPosition tw = TweenPosition.Begin(gameObject, 0.35f, Vector3.zero);
            tw.method = UITweener.Method.EaseInOut;
            // The finish callback pins the position to exactly zero after the 0.35 s EaseInOut
            // tween.
            tw.AddOnFinished(SnapToScreen);
        }

        private void SnapToScreen()
        {
            transform.localPosition = Vector3.zero;
        }

        public virtual void Close()
        {
            // Makes a second Close, such as a repeated click on the back button during the
            // slide-out, do nothing, so the opener's counter is decremented only once.
            if (_closing) return;
            _closing = true;

            if (opener != null)
            {
                // The opener's content is restored right away, before this panel's slide-out
                // animation has finished.
                opener._subPageHideCount--;
                if (opener._subPageHideCount == 0)
                    opener.ShowForSubPage();
            }

            // Only a panel that hid a scene view slides out; it re-activates that view after the
            // 0.25 s tween.
            if (_hiddenView != null)
            {
                TweenPosition tw = TweenPosition.Begin(gameObject, 0.25f, new Vector3(0f, -ScreenHeightInUnits, 0f));
                tw.method = UITweener.Method.EaseInOut;
                tw.AddOnFinished(OnCloseTweenFinished);
            }
            else
            {
                // Child panels, and top-level panels that hid nothing, are removed immediately
                // without animation.
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Re-activates the view only after the page has slid off screen, then destroys the panel.
        /// </summary>
        private void OnCloseTweenFinished()
        {
            if (_hiddenView != null)
            {
                NGUITools.SetActive(_hiddenView, true);
                _hiddenView = null;
            }
            Destroy(gameObject);
        }

        /// <summary>
        /// Runs however the panel goes away, including when it is destroyed along with its opener.
        /// </summary>
        private void OnDestroy()
        {
            for (int i = 0; i < _ownedTextures.Count; i++)
            {
                if (_ownedTextures[i] != null) Destroy(_ownedTextures[i]);
            }
            _ownedTextures.Clear();
        }

        /// <summary>
        /// 子面板打开时：隐藏本面板 Screen 下所有显示中的子节点（Screen 本身不隐藏），
        /// 子面板全部关闭后由 ShowForSubPage 恢复。
        /// </summary>
        private void HideForSubPage()
        {
            // Unlike HideContent, this also hides the backdrop, so only the child panel's own
            // backdrop is visible.
            if (_screen == null) return;
            for (int i = 0; i < _screen.childCount; i++)
            {
                GameObject child = _screen.GetChild(i).gameObject;
                if (child == null) continue;
                // Children that were already off are not recorded, so ShowForSubPage will not turn
                // on anything the subclass had hidden itself.
                if (!child.activeSelf) continue;
                _subPageHiddenScreens.Add(child);
                NGUITools.SetActive(child, false);
            }
        }

        private void ShowForSubPage()
        {
            // Entries destroyed while hidden are skipped; the list is cleared so the next hide
            // starts from an empty record.
            for (int i = 0; i < _subPageHiddenScreens.Count; i++)
            {
                GameObject go = _subPageHiddenScreens[i];
                if (go == null) continue;
                try { NGUITools.SetActive(go, true); }
                catch { }
            }
            _subPageHiddenScreens.Clear();
        }

        /// <summary>
        /// 记录纯代码创建的纹理，面板销毁（返回）时随面板一起释放。
        /// </summary>
        protected Texture2D Own(Texture2D tex)
        {
            // Null is accepted and not recorded; the same texture is returned so the call can wrap
            // a creation expression.
            if (tex != null) _ownedTextures.Add(tex);
            return tex;
        }

        protected float CX(float contentWidth)
        {
            // Centres content horizontally with a 20-unit minimum margin. Example: page 1920,
            // content 1000 gives 460; content 1900 gives 10, raised to 20.
            return Mathf.Max(20f, (_w - contentWidth) * 0.5f);
        }

        /// <summary>
        /// 统一的页面标题栏：全宽深色条 + 左侧返回按钮 + 标题 + 可选副标题。
        /// </summary>
        protected void BuildHeader(string title, string subTitle)
        {
            // The bar is the full page width and 88 units high; title and subtitle are vertically
            // centred in those 88 units.
            UIFactory.Img(_screen, "HeaderBg", 0, 0, _w, 88f, UIFactory.HeaderBg, 1);
            // The button is kept in _backBtn for the position and overlap checks in LogLayout, and
            // clicking it calls Close.
            _backBtn = UIFactory.Btn(_screen, "BackBtn", 16f, 20f, 120, 48, "返回",
                new Color(0.93f, 0.97f, 1f), UIFactory.HeaderBg, 28, Close, 3);

            UIFactory.TextVC(_screen, "HeaderTitle", 152f, 0, 420, 88, title,
                34, Color.white, NGUIText.Alignment.Left, 2);

            if (!string.IsNullOrEmpty(subTitle))
            {
                // Subtitle width is clamped to 200–900. Example: page width 1920 gives min(1320,
                // 900) = 900; page width 700 gives 100, raised to 200.
                UIFactory.TextVC(_screen, "HeaderSub", 580f, 0,
                    (int)Mathf.Max(200f, Mathf.Min(_w - 600f, 900f)),
                    88, subTitle,
                    26, new Color(0.82f, 0.92f, 1f), NGUIText.Alignment.Left, 2);
            }
        }

        /// <summary>
        /// 在本面板节点下创建一个子面板（用于滚动区/输入框），深度递增，保证不被底层遮挡。
        /// </summary>
        public UIPanel SubPanel(string name, int depthOffset)
        {
            // Child panels get this panel's depth + 20, so an offset of 20 or more would tie with
            // or go above a panel opened from this one.
            return UIFactory.Panel(_screen, name, _depth + depthOffset);
        }

        /// <summary>
        /// 子面板用的铺满遮罩（带碰撞体，挡住下层点击）。
        /// </summary>
        public UITexture SubMask(Transform parent, Color color, int depth)
        {
            // Extends 400 units past each page edge; the collider blocks clicks on whatever is
            // below.
            UITexture t = UIFactory.Img(parent, "Mask", -400f, -400f, _w + 800f, _h + 800f, color, depth);
            NGUITools.AddWidgetCollider(t.gameObject);
            return t;
        }

        /// <summary>
        /// Hides every active Screen child except keep and the backdrop, recording them for
        /// ShowContent; children that are already inactive are not recorded, so calling it twice
        /// does not list any child twice.
        /// </summary>
        public void HideContent(GameObject keep)
        {
            if (_screen == null) return;

            for (int i = 0; i < _screen.childCount; i++)
            {
                GameObject child = _screen.GetChild(i).gameObject;
                if (child == null || child == keep) continue;
                // The backdrop stays visible so the area behind the panel remains covered and
                // non-clickable while content is hidden.
                if (_backdrop != null && child == _backdrop.gameObject) continue;
                if (NGUITools.GetActive(child))
                {
                    _hiddenContent.Add(child);
                    NGUITools.SetActive(child, false);
                }
            }
        }

        /// <summary>
        /// Restores only what HideContent recorded, skips destroyed entries, then clears the
        /// record.
        /// </summary>
        public void ShowContent()
        {
            for (int i = 0; i < _hiddenContent.Count; i++)
            {
                if (_hiddenContent[i] != null)
                    NGUITools.SetActive(_hiddenContent[i], true);
            }
            _hiddenContent.Clear();
        }

        /// <summary>
        /// Shows the message in the app's shared message dialog.
        /// </summary>
        protected void Toast(string msg)
        {
            MessageDlg.ShowMessage(msg);
        }
    }
}
