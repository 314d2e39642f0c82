/*
 * Runs a training in full screen by copying a canvas's stimuli onto a fresh background built under
 * this object. Each Start method calls Open, which clears earlier content, builds the background,
 * content copies and close button, and sets the run type. Update then animates according to the
 * run type, while Move leaves motion to the MoveItem added to each copy. _items, _itemX and
 * _itemSide are parallel lists indexed by copy. Closing clears everything and then calls OnClosed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 全屏训练画布（挂在界面的 FullScreenCanvas 子物体上）：把训练画布 Container 里的视标按设置搬到全屏的背景上运行，
/// 点关闭按钮结束训练并调用 OnClosed。
///   StartTrain      调节训练：视标在最小运动与最大运动之间远近缩放，速度决定快慢
///   StartMove       单视标运动：运动视标沿 MoveConfig 的椭圆/倒八字轨迹运动（MoveItem）
///   StartDoubleMove 双视标运动：上下两行视标在最小运动与最大运动之间左右分开、靠拢
/// 界面本身的子物体可能被别的训练清掉，全屏内容每次开始时在代码里建出，关闭时销毁。
/// </summary>
public class FullScreenCanvas : MonoBehaviour
{
    public System.Action OnClosed;

    /// <summary>
    /// At Speed 2, progress changes by 0.1 per second, so one sweep from end to end takes 10
    /// seconds.
    /// </summary>
    private const float ZoomRate = 0.05f;       //速度 1 时每秒缩放进度
    /// <summary>
    /// A spread value of 3 moves each item 60 pixels from its original x.
    /// </summary>
    private const float SpreadUnit = 20f;       //运动值 1 对应的分开距离（像素）

    private enum RunType
    {
        None,
        Zoom,
        Move,
        DoubleMove,
    }

    private RunType _run = RunType.None;
    private SettigInfo _info;
    private Color _bgColor = Color.white;
    private UITexture _bg;
    private Transform _content;
    private GameObject _closeBtn;
    private float _progress;
    /// <summary>
    /// +1 while progress rises toward 1, and -1 while it falls toward 0.
    /// </summary>
    private int _direction = 1;
    private readonly List<Transform> _items = new List<Transform>();
    /// <summary>
    /// Original x of each copy, kept so DoubleMove offsets from a fixed base rather than
    /// accumulating.
    /// </summary>
    private readonly List<float> _itemX = new List<float>();
    /// <summary>
    /// Per copy, -1 moves left and +1 moves right; only StartDoubleMove fills this list.
    /// </summary>
    private readonly List<int> _itemSide = new List<int>();

    public void SetBackGroundColor(Color color)
    {
        _bgColor = color;
        // Also recolors the live background if one exists.
        if (_bg != null)
            _bg.color = color;
    }

    public void StartTrain(Transform container, SettigInfo info)
    {
        Open(container, info, RunType.Zoom);
    }

    public void StartMove(Transform container, SettigInfo info, MoveConfig config)
    {
        Open(container, info, RunType.Move);
        for (int i = 0; i < _items.Count; i++)
        {
            // Motion comes from the MoveItem on each copy; Update does nothing for Move.
            _items[i].gameObject.AddComponent<MoveItem>().StartMove(info, config);
        }
    }

    public void StartDoubleMove(Transform container, SettigInfo info)
    {
        Open(container, info, RunType.DoubleMove);
        //上面一行往左、下面一行往右
        float middle = 0f;
        // The average y of all copies splits them into rows; for example, rows at y 100 and y -100
        // give a middle of 0.
        for (int i = 0; i < _items.Count; i++)
            middle += _items[i].localPosition.y / _items.Count;
        for (int i = 0; i < _items.Count; i++)
            _itemSide.Add(_items[i].localPosition.y > middle ? -1 : 1);
    }

    /// <summary>
    /// 建出全屏背景、视标的拷贝（FullScreenCanvasShow 为 false 的不显示）和关闭按钮
    /// </summary>
    private void Open(Transform container, SettigInfo info, RunType run)
    {
        // Clear runs first, so a new start replaces any previous content and empties the parallel
        // lists.
        Clear();
        _info = info;
        _run = run;
        _progress = 0f;
        _direction = 1;

        // The background is a white texture sized to the screen and centred on this object, then
        // tinted through SetBackGroundColor.
        _bg = Child("bg").AddComponent<UITexture>();
        _bg.mainTexture = Texture2D.whiteTexture;
        _bg.SetDimensions(Screen.width, Screen.height);
        // The collider on the background catches clicks so they do not reach widgets behind the
        // full-screen view.
        NGUITools.AddWidgetCollider(_bg.gameObject);
        SetBackGroundColor(info.BgColor);

        _content = Child("Content").transform;
        // The content keeps the container's scale, so the stimuli appear at the same size.
        _content.localScale = container.localScale;
        foreach (Transform child in container)
        {
            Graph_Train_Item item = child.GetComponent<Graph_Train_Item>();
            // Children without a Graph_Train_Item are always copied; only items flagged off are
            // skipped.
            if (item != null && !item.FullScreenCanvasShow)
                continue;
            // AddChild instantiates a copy of the child under Content, and the copy's local
            // transform is then set to match the source.
            GameObject copy = NGUITools.AddChild(_content.gameObject, child.gameObject);
            copy.transform.localPosition = child.localPosition;
            copy.transform.localRotation = child.localRotation;
            copy.transform.localScale = child.localScale;
            _items.Add(copy.transform);
            // Index-aligned with _items.
            _itemX.Add(child.localPosition.x);
        }

        _closeBtn = Child("CloseBtn");
        UISprite close = _closeBtn.AddComponent<UISprite>();
        close.spriteName = "close";
        close.SetDimensions(80, 80);
        close.depth = 20;
        // Placed 60 pixels in from the top-right corner of the screen-sized background, and drawn
        // above other widgets via depth 20.
        _closeBtn.transform.localPosition = new Vector3(Screen.width * 0.5f - 60f, Screen.height * 0.5f - 60f, 0f);
        NGUITools.AddWidgetCollider(_closeBtn);
        UIEventListener.Get(_closeBtn).onClick = OnClickClose;
    }

    private GameObject Child(string name)
    {
        GameObject go = NGUITools.AddChild(gameObject);
        go.name = name;
        return go;
    }

    private void Clear()
    {
        _run = RunType.None;
        _items.Clear();
        _itemX.Clear();
        _itemSide.Clear();
        // The copies are destroyed together with _content, and the fields are nulled so repeated
        // calls do nothing.
        if (_bg != null)
            NGUITools.Destroy(_bg.gameObject);
        if (_content != null)
            NGUITools.Destroy(_content.gameObject);
        if (_closeBtn != null)
            NGUITools.Destroy(_closeBtn);
        _bg = null;
        _content = null;
        _closeBtn = null;
    }

    private void OnClickClose(GameObject obj)
    {
        // Clears before notifying, so OnClosed runs after the view is emptied and stopped.
        Clear();
        if (OnClosed != null)
            OnClosed();
    }

    /// <summary>
    /// 在 0..1 之间来回的进度，速度越大越快
    /// </summary>
    private void StepProgress()
    {
        // Scaled by frame time so speed does not depend on frame rate; for example, Speed 2 with
        // 0.02-second frames adds 0.002 per frame.
        _progress += Time.deltaTime * _info.Speed * ZoomRate * _direction;
        if (_progress >= 1f || _progress <= 0f)
        {
            // Clamped at the ends with the direction reversed, so progress bounces between 0 and
            // 1.
            _progress = Mathf.Clamp01(_progress);
            _direction = -_direction;
        }
    }

    void Update()
    {
        if (_run == RunType.Zoom)
        {
            StepProgress();
            // Progress 0 gives MaxMoveSize, so the zoom starts at the largest scale and shrinks
            // toward MinMoveSize.
            float scale = Mathf.Lerp(_info.MaxMoveSize, _info.MinMoveSize, _progress);
            _content.localScale = new Vector3(scale, scale, 0f);
        }
        else if (_run == RunType.DoubleMove)
        {
            StepProgress();
            // Spread runs from MinMoveSize to MaxMoveSize times 20 pixels: MinMoveSize 1 and
            // MaxMoveSize 5 give 20 to 100.
            float spread = Mathf.Lerp(_info.MinMoveSize, _info.MaxMoveSize, _progress) * SpreadUnit;
            for (int i = 0; i < _items.Count; i++)
            {
                Vector3 p = _items[i].localPosition;
                // Each item is set from its original x rather than its current x, so offsets do
                // not build up; y and z are left unchanged.
                _items[i].localPosition = new Vector3(_itemX[i] + _itemSide[i] * spread, p.y, p.z);
            }
        }
    }
}
