/*
 * Builds the settings panels for the fine-vision training screens on top of BaseSettingItem's row
 * builders. Each Create method adds a title and its rows, then Fit resizes the background to the
 * grid. Button rows call TrainControl actions. For the spatial-frequency panel,
 * SetWeakPointLineDelege must supply the callbacks and weaksettinginfo must be set before
 * CreateWeakPointLineFind. That panel seeds its controls from weaksettinginfo and writes changes
 * back before forwarding them.
 */
using UnityEngine;

/// <summary>
/// 精细训练（WeakCanvas）的设置面板：每项训练的标题、难度、开始/结束等按钮，以及空间频率刺激的全部设置
/// </summary>
public class WeakSettingItem : BaseSettingItem
{
    /// <summary>
    /// Difficulty names shared by every panel that has a difficulty popup.
    /// </summary>
    private static readonly string[] LevelNames = new string[] { "初级", "中级", "高级" };

    private UISprite bg;
    public WeakSettingInfo weaksettinginfo;

    //空间频率刺激的回调
    private PopUpChange _level, _brushType, _cijiType, _cijiSpeed;
    private TrainControl _nextFile, _lastFile, _start, _reset;
    private SlideChange _frequency;
    private ColorChange _fgColor, _bgColor;
    /// <summary>
    /// Swatch last clicked for a color pick; both color callbacks recolor whatever this holds when
    /// the pick arrives.
    /// </summary>
    private GameObject chooseobj;

    void Awake()
    {
        // grid is inherited; both lookups depend on the bg/grid child layout.
        grid = transform.Find("bg/grid").GetComponent<UIRelativeGrid>();
        bg = transform.Find("bg").GetComponent<UISprite>();
    }

    private void Button(string title, TrainControl control)
    {
        // The action is checked when clicked, so a null control leaves a button that does nothing.
        CreateButton(title, delegate { if (control != null) control(); });
    }

    private void Fit()
    {
        // Makes the background 50 pixels taller than the laid-out grid, so it is called after all
        // rows are added.
        bg.height = grid.GridHeight + 50;
    }

    public void CreateWeakNumberFind(TrainControl start, TrainControl stop, PopUpChange levelChange)
    {
        CreateTitle("精细视力训练1");
        // Starts at index 0, the first difficulty.
        CreatePopUp("难度", LevelNames, new UIPopupList.OnChangeValue(levelChange), 0);
        Button("开始训练", start);
        Button("结束训练", stop);
        Fit();
    }

    public void CreateWeakFind(TrainControl start, TrainControl stop, PopUpChange levelChange)
    {
        CreateTitle("精细视力训练2");
        CreateFind();
        CreatePopUp("难度", LevelNames, new UIPopupList.OnChangeValue(levelChange), 0);
        Button("开始训练", start);
        Button("结束训练", stop);
        Fit();
    }

    public void CreateWeakFindPicture(TrainControl next, TrainControl last, TrainControl tip)
    {
        CreateTitle("精细视力训练3");
        CreatePictureFind();
        Button("上一张", last);
        Button("下一张", next);
        Button("提示", tip);
        Fit();
    }

    public void CreateWeakPath(TrainControl start, TrainControl stop, PopUpChange levelChange)
    {
        CreateTitle("精细视力训练4");
        CreateLuBiao();
        CreatePopUp("难度", LevelNames, new UIPopupList.OnChangeValue(levelChange), 0);
        Button("开始训练", start);
        Button("结束训练", stop);
        Fit();
    }

    public void CreateWeakClock(TrainControl ensure)
    {
        CreateTitle("精细视力训练5");
        Button("确认", ensure);
        Fit();
    }

    /// <summary>
    /// Must run before CreateWeakPointLineFind, because the popup, slider and color handlers there
    /// call these callbacks directly.
    /// </summary>
    public void SetWeakPointLineDelege(PopUpChange level, PopUpChange brushType, TrainControl nextFile, TrainControl lastFile,
        SlideChange frequency, PopUpChange cijiType, PopUpChange cijiSpeed, TrainControl start, ColorChange fgColor,
        ColorChange bgColor, TrainControl reset)
    {
        _level = level;
        _brushType = brushType;
        _nextFile = nextFile;
        _lastFile = lastFile;
        _frequency = frequency;
        _cijiType = cijiType;
        _cijiSpeed = cijiSpeed;
        _start = start;
        _fgColor = fgColor;
        _bgColor = bgColor;
        _reset = reset;
    }

    /// <summary>
    /// 空间频率刺激的设置面板，初值取自 weaksettinginfo，改动同时记回 weaksettinginfo
    /// </summary>
    public void CreateWeakPointLineFind()
    {
        // Captured in a local, so the row callbacks write into the object present when the panel
        // was built. The color pickers instead write into whatever weaksettinginfo holds when a
        // color arrives.
        WeakSettingInfo info = weaksettinginfo;
        CreateTitle("空间频率刺激");
        // Each handler records the new value in info before forwarding it, so a panel built later
        // from the same info starts from the last choices.
        CreatePopUp("难度", LevelNames, delegate (int i) { info.LevelIndex = i; _level(i); }, info.LevelIndex);
        CreatePopUp("画笔", new string[] { "点", "涂抹", "连线" }, delegate (int i) { info.PaintTypeIndex = i; _brushType(i); }, info.PaintTypeIndex);
        Button("上一张", _lastFile);
        Button("下一张", _nextFile);
        CreatePopUp("刺激类型", new string[] { "条纹", "扩散圆环", "旋转" }, delegate (int i) { info.BgTypeIndex = i; _cijiType(i); }, info.BgTypeIndex);
        // A slider value v is shown as the whole number 1 + round(v * 9): v 0 shows 1, v 0.3 shows
        // 4 and v 1 shows 10. The label is found relative to the slider's parent, and the last
        // argument is the number shown at first.
        CreateSlide("频率", delegate (Transform t, float v) { info.SpeedFraqSpeed = v; t.parent.Find("InputBg/InputLabel").GetComponent<UILabel>().text = (1 + Mathf.RoundToInt(v * 9)).ToString(); _frequency(v); }, info.SpeedFraqSpeed,
            1 + Mathf.RoundToInt(info.SpeedFraqSpeed * 9));
        CreatePopUp("速度", new string[] { "慢", "中", "快" }, delegate (int i) { info.RotationSpeedIndex = i; _cijiSpeed(i); }, info.RotationSpeedIndex);
        // Swatches start at the stored colors, and clicking one opens the shared color picker.
        CreateColorWithHead("前景色", OnClickFgColor, info.FogColor);
        CreateColorWithHead("背景色", OnClickBgColor, info.BgColor);
        Button("开始训练", _start);
        Button("重置", _reset);
        Fit();
    }

    void OnClickFgColor(GameObject obj)
    {
        chooseobj = obj;
        // The picker callback stores the color, tints the clicked swatch and forwards the color.
        ColorManager._instance.Show(delegate (Color c)
        {
            weaksettinginfo.FogColor = c;
            chooseobj.GetComponent<UISprite>().color = c;
            _fgColor(c);
        });
    }

    void OnClickBgColor(GameObject obj)
    {
        chooseobj = obj;
        ColorManager._instance.Show(delegate (Color c)
        {
            weaksettinginfo.BgColor = c;
            chooseobj.GetComponent<UISprite>().color = c;
            _bgColor(c);
        });
    }
}
