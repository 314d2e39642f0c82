/*
 * Fills a pause-style panel with buttons, sliders and popups for one 3D training mode, using
 * creation helpers this class inherits. Each public builder empties the grid through ClearDelage,
 * stores the caller's callbacks and adds its controls. It then sizes the bg sprite to the grid
 * height plus 50 when a slider or popup is present, or plus 10 for buttons only. Button handlers
 * forward to the stored callback and then destroy the whole panel, except quit, which only
 * forwards, and continue, which only destroys.
 */
using UnityEngine;
using PathologicalGames;
public class threeDSettingItem : BaseSettingItem {
    UISprite bg;
    public TrainControl StartTrain;
    public TrainControl NextTrain;
    public TrainControl QuitTrain;
    public TrainControl AutoTrain;
    public SlideChangeWithTrans levelSliderChange;
    public PopUpChange SizeChange;
    /// <summary>
    /// Every builder reads grid and resizes bg, so both child paths must exist before any builder
    /// runs.
    /// </summary>
    void Awake()
    {
        grid = transform.Find("bg/grid").GetComponent<UIRelativeGrid>();
        bg = transform.Find("bg").GetComponent<UISprite>();
        
    }

    void Start()
    {

    }
    /// <summary>
    /// Destroys the old rows but clears only three callbacks; QuitTrain, AutoTrain and SizeChange
    /// keep earlier values until a builder assigns them, and builders without the matching control
    /// never invoke them.
    /// </summary>
    public void ClearDelage()
    {
        NGUITools.DestroyChildren(grid.transform);
        levelSliderChange = null;
        StartTrain = null;
        NextTrain = null;
    }

    /// <summary>
    /// StartTrain runs before the panel is destroyed.
    /// </summary>
    void OnStartTrain(GameObject obj)
    {
        if (StartTrain != null)
        {
            StartTrain();
        }
        DestroySelf();
    }
    /// <summary>
    /// Quit forwards only; the panel stays alive here.
    /// </summary>
    void OnQuitTrain(GameObject obj)
    {
        if (QuitTrain != null)
        {
            QuitTrain();
        }
    }
    void OnContinueTrain(GameObject obj)
    {
        DestroySelf();
    }
    void DestroySelf()
    {
        NGUITools.Destroy(this.gameObject);
    }
    /// <summary>
    /// Several builders also route their restart-labelled first button here.
    /// </summary>
    void OnNextTrain(GameObject obj)
    {
        if (NextTrain != null)
        {
            NextTrain();
        }
        DestroySelf();
    }
    void OnAutoTrain(GameObject obj)
    {
        if (AutoTrain != null)
        {
            AutoTrain();
        }
        DestroySelf();
    }

    /// <summary>
    /// Relays the slider transform and raw position unchanged; any conversion is left to the
    /// subscriber.
    /// </summary>
    void OnSliderLevelChange(Transform transform, float value)
    {
        if (levelSliderChange != null)
        {
            levelSliderChange(transform, value);
        }
    }
    void OnPopUpSizeChange(int index)
    {
        if (SizeChange != null)
        {
            SizeChange(index);
        }
    }

    /// <summary>
    /// The fourth argument maps the stored level through Mathf.Lerp(3, 9, v), which clamps v to
    /// 0–1; v = 0.5 gives 6, and 1.5 gives 9.
    /// </summary>
    public void CreateTs_Line(TrainControl nexttrain, TrainControl quittrain,SlideChangeWithTrans sliderchange,threeDsettingInfo settinginfo)
    {
        ClearDelage();
        this.NextTrain = nexttrain;
        this.QuitTrain = quittrain;
        this.levelSliderChange = sliderchange;
        Create3DSlide("难度", OnSliderLevelChange, settinginfo.Ts_Linelevelvalue, Mathf.Lerp(3, 9, settinginfo.Ts_Linelevelvalue));
        Create3DButton("下一幅图", OnNextTrain);
        Create3DButton("继续训练", OnContinueTrain);
        Create3DButton("退出训练", OnQuitTrain);
        bg.height = grid.GridHeight+50;
    }

    /// <summary>
    /// Lerp(4, 9, v): v = 0.5 gives 6.5; the row start position is Ts_Numberlevelvalue itself.
    /// </summary>
    public void CreateTs_Num(TrainControl nexttrain, TrainControl quittrain, SlideChangeWithTrans sliderchange, threeDsettingInfo settinginfo)
    {
        ClearDelage();
        this.NextTrain = nexttrain;
        this.QuitTrain = quittrain;
        this.levelSliderChange = sliderchange;
        Create3DSlide("难度", OnSliderLevelChange, settinginfo.Ts_Numberlevelvalue, Mathf.Lerp(4, 9, settinginfo.Ts_Numberlevelvalue));
        Create3DButton("下一幅图", OnNextTrain);
        Create3DButton("继续训练", OnContinueTrain);
        Create3DButton("退出训练", OnQuitTrain);
        bg.height = grid.GridHeight + 50;
    }

    /// <summary>
    /// StartTrain is assigned after ClearDelage nulls it; the popup offers three sizes, starting at
    /// Ts_FrameSizeIndex.
    /// </summary>
    public void CreateTs_Frame(TrainControl starttrain,TrainControl nexttrain, TrainControl quittrain, PopUpChange sizechange, threeDsettingInfo settinginfo)
    {
        ClearDelage();
        this.StartTrain=starttrain;
        this.NextTrain = nexttrain;
        this.QuitTrain = quittrain;
        this.SizeChange = sizechange;
        Create3DPopUp("尺寸", new string[] { "小", "中","大" }, OnPopUpSizeChange, settinginfo.Ts_FrameSizeIndex);
        Create3DButton("重新开始", OnStartTrain);
        Create3DButton("下一幅图", OnNextTrain);
        Create3DButton("继续训练", OnContinueTrain);
        Create3DButton("退出训练", OnQuitTrain);
        bg.height = grid.GridHeight + 50;
    }

    /// <summary>
    /// Lerp(2, 4, v): v = 0.5 gives 3; the first button calls NextTrain.
    /// </summary>
    public void CreateTs_Connect(TrainControl nexttrain, TrainControl quittrain, SlideChangeWithTrans sliderchange, threeDsettingInfo settinginfo)
    {
        ClearDelage();
        this.QuitTrain = quittrain;
        this.NextTrain = nexttrain;
        this.levelSliderChange = sliderchange;
        Create3DSlide("难度", OnSliderLevelChange, settinginfo.Ts_Connectlevelvalue,Mathf.Lerp(2,4,settinginfo.Ts_Connectlevelvalue));
        Create3DButton("重新开始", OnNextTrain);
        Create3DButton("继续训练", OnContinueTrain);
        Create3DButton("退出训练", OnQuitTrain);
        bg.height = grid.GridHeight + 50;
    }

    /// <summary>
    /// Buttons only, so the margin is 10; QuitTrain is the sole callback set.
    /// </summary>
    public void CreateTs_Clock(TrainControl quittrain)
    {
        ClearDelage();
        this.QuitTrain = quittrain;
        Create3DButton("继续训练", OnContinueTrain);
        Create3DButton("退出训练", OnQuitTrain);
        bg.height = grid.GridHeight + 10;
    }

    /// <summary>
    /// Next, continue and quit buttons; no slider or popup, so the margin is 10.
    /// </summary>
    public void CreateLT_Connect(TrainControl nexttrain,TrainControl quittrain)
    {
        ClearDelage();
        this.QuitTrain = quittrain;
        this.NextTrain = nexttrain;
        Create3DButton("下一幅图", OnNextTrain);
        Create3DButton("继续训练", OnContinueTrain);
        Create3DButton("退出训练", OnQuitTrain);
        bg.height = grid.GridHeight + 10;
    }

    /// <summary>
    /// The first button invokes NextTrain, not StartTrain.
    /// </summary>
    public void CreateLT_DDP(TrainControl nexttrain, TrainControl quittrain)
    {
        ClearDelage();
        this.QuitTrain = quittrain;
        this.NextTrain = nexttrain;
        Create3DButton("重新开始", OnNextTrain);
        Create3DButton("继续训练", OnContinueTrain);
        Create3DButton("退出训练", OnQuitTrain);
        bg.height = grid.GridHeight + 10;
    }

    /// <summary>
    /// Same layout and wiring as CreateLT_DDP.
    /// </summary>
    public void CreateLT_PingTu(TrainControl nexttrain, TrainControl quittrain)
    {
        ClearDelage();
        this.QuitTrain = quittrain;
        this.NextTrain = nexttrain;
        Create3DButton("重新开始", OnNextTrain);
        Create3DButton("继续训练", OnContinueTrain);
        Create3DButton("退出训练", OnQuitTrain);
        bg.height = grid.GridHeight + 10;
    }

    /// <summary>
    /// Identical to CreateTs_Clock: continue and quit only.
    /// </summary>
    public void CreateTs_Ball(TrainControl quittrain)
    {  
        ClearDelage();
        this.QuitTrain = quittrain;
        Create3DButton("继续训练", OnContinueTrain);
        Create3DButton("退出训练", OnQuitTrain);
        bg.height = grid.GridHeight + 10;
    }

    /// <summary>
    /// The restart-labelled button calls NextTrain, then closes the panel.
    /// </summary>
    public void CreateTs_Move(TrainControl nexttrain, TrainControl quittrain)
    {
        ClearDelage();
        this.QuitTrain = quittrain;
        this.NextTrain = nexttrain;
        Create3DButton("重新开始训练", OnNextTrain);
        Create3DButton("继续训练", OnContinueTrain);
        Create3DButton("退出训练", OnQuitTrain);
        bg.height = grid.GridHeight + 10;
    }

    /// <summary>
    /// The size popup starts at RH_PointIndex; SizeChange is replaced, since ClearDelage leaves it.
    /// </summary>
    public void CreateRH_Point(TrainControl nexttrain, TrainControl quittrain, PopUpChange sizechange, threeDsettingInfo settinginfo)
    {
        ClearDelage();
        this.QuitTrain = quittrain;
        this.NextTrain = nexttrain;
        this.SizeChange = sizechange;
        Create3DPopUp("尺寸", new string[] { "小", "中","大" }, OnPopUpSizeChange, settinginfo.RH_PointIndex);
        Create3DButton("重新开始", OnNextTrain);
        Create3DButton("继续训练", OnContinueTrain);
        Create3DButton("退出训练", OnQuitTrain);
        bg.height = grid.GridHeight + 50;
    }

    /// <summary>
    /// The auto button's label comes from isauto at build time; pressing it runs AutoTrain and
    /// destroys the panel, so the label changes only on a later rebuild.
    /// </summary>
    public void CreateRH_Graph(TrainControl autotrain, TrainControl starttrain, TrainControl nexttrain, TrainControl quittrain,PopUpChange sizechange,threeDsettingInfo settinginfo)
    {
        ClearDelage();
        this.QuitTrain = quittrain;
        StartTrain = starttrain;
        this.SizeChange = sizechange;
        NextTrain = nexttrain;
        this.AutoTrain = autotrain;
        Create3DPopUp("尺寸", new string[] { "小", "中", "大" }, OnPopUpSizeChange, settinginfo.RH_GraphIndex);
        Create3DButton(settinginfo.isauto ? "手动训练" : "自动训练", OnAutoTrain);
        Create3DButton("开始训练", OnStartTrain);
        Create3DButton("下一幅图", OnNextTrain);
        Create3DButton("继续训练", OnContinueTrain);
        Create3DButton("退出训练", OnQuitTrain);
        bg.height = grid.GridHeight + 50;
    }
}
