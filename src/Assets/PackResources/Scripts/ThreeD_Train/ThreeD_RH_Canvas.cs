/*
 * Runs the two fusion-vision (融合视) drills, Point and Graph, each showing a left and right texture
 * pair whose size comes from the settings panel. A session opens when a drill is built or an arrow
 * key is pressed. Every new press of the left or right arrow counts as one correct round, caught
 * both by hooking the keyboard toggle's handlers and by polling in Update, with per-frame
 * de-duplication. The "done" button reports full completion and deals a fresh image after the
 * dialog. Quit or destroy reports an estimate taken from the current offset of the images.
 */
using PathologicalGames;
using System.Linq;
using UnityEngine;
/// <summary>
/// 融合视
/// </summary>
public class ThreeD_RH_Canvas : BaseThreeDCanvas
{
    #region 指标上报相关
    // 融合视：回合制——按一次左/右方向键 = 一回合
    private const string RH_Category = "融合视";
    private const string RH_Sub_Point = "融合视1"; // 大小交叉 — 点
    private const string RH_Sub_Graph = "融合视2"; // 大小交叉 — 图
    #endregion
    RH_Graph_Config rh_graph_config = new RH_Graph_Config();
    RH_Cross_Config rh_cross_config = new RH_Cross_Config();
    threeDsettingInfo settinginfo = new threeDsettingInfo();

    #region 指标上报相关
    private bool   _rh_started;
    private float  _rh_starttime;
    /// <summary>
    /// Every counted press is also counted correct, so reported accuracy is 1 whenever any press
    /// was made.
    /// </summary>
    private int    _rh_clicks;   // = 回合数：双眼看成一个亮球的次数
    private int    _rh_correct;  // 正确次数
    private string _rh_sub = string.Empty;
    // "已经看成一个"按钮
    private GameObject _rh_donebtn;
    // 上一帧左右箭头键是否按下，用于按下边沿计数
    private bool _rh_rightdown;
    private bool _rh_leftdown;
    // 原先的箭头键处理器，调用时一并转发
    private OnKeyBoardToggle.KeyDownDelege _rh_innerright;
    private OnKeyBoardToggle.KeyDownDelege _rh_innerleft;
    #endregion

    public ThreeD_RH_Canvas()
    {
    }
    
    /// <summary>
    /// The done button is made once here, not per drill, and persists across image rebuilds.
    /// </summary>
    public override void Init()
    {
        base.Init();
        CreateRHDoneButton();
    }

    public override void SetCanvas(int index)
    {
        base.SetCanvas(index);
        switch((Globe.Train3D_RH_Type)index)
        {
            case Globe.Train3D_RH_Type.RH_Point:
                Create_RH_Point(rh_cross_config.TempSize);
                break;
            case Globe.Train3D_RH_Type.RH_Graph:
                Create_RH_Graph(rh_graph_config.TempSize);
                break;
        }
    }

    #region Set Interface -- Start
    /// <summary>
    /// Reports only when at least one press was made, and before destruction so OnDestroy finds the
    /// session closed. The settings are zeroed so a later panel opens with defaults.
    /// </summary>
    public override void OnQuit()
    {
        if (_rh_started)
        {
            if (_rh_clicks > 0) RH_Report(RH_ExitCompletion());
        }
        settinginfo.Init();
        DestoryItem();
        OnKeyBoardToggle._instance.ClearDelege();
        NGUITools.Destroy(gameObject);
        Resources.UnloadUnusedAssets();
    }
    #endregion 
    #region 融合视 -- Start -- 每帧统计箭头键的按下边沿（仅使用箭头按键）
    private void Update()
    {
        RH_CountKeyEdge();
    }
    #endregion 
    public override void OnClickSettingButton()
    {
        base.OnClickSettingButton();
        switch ((Globe.Train3D_RH_Type)_trainIndex)
        {
            case Globe.Train3D_RH_Type.RH_Point:
                threedsettingitem.CreateRH_Point(RH_Point_StartTrain, OnQuit, OnRH_PointSizeChange, settinginfo);
                break;
            case Globe.Train3D_RH_Type.RH_Graph:
                threedsettingitem.CreateRH_Graph(OnRH_GraphAutoTrain,
                                                 OnRH_GraphStartTrain,
                                                 OnRH_GraphNextTrain,
                                                 OnQuit,
                                                 OnRH_GraphSizeChange, settinginfo);
                break;
        }
    }

    #region 融合视 -- 大小交叉 -- Point
    /// <summary>
    /// 开始融合视--大小交叉--点 游戏
    /// </summary>
    private void RH_Point_StartTrain()
    {
        Create_RH_Point(rh_cross_config.TempSize);
    }
    /// <summary>
    /// 融合视--点 -- 大小交叉大小设置
    /// </summary>
    /// <param name="index"></param>
    private void OnRH_PointSizeChange(int index)
    {
        // Maps the size index to a pixel size, e.g. 0 gives 300 and 2 gives 500. It is applied on
        // the next Create call, not to the image on screen.
        if (settinginfo.RH_PointIndex != index)
            rh_cross_config.TempSize = (index + 3) * 100;
        settinginfo.RH_PointIndex = index;

    }
    /// <summary>
    /// 创建融合视-大小交叉-点
    /// </summary>
    public void Create_RH_Point(int size)
    {
        DestoryItem();
        RH_EnsureSession(RH_Sub_Point);
        GameObject tempobj = NGUITools.AddChild(Container.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["ThreeD_RH_CrossItem"].gameObject);
        rh_cross_config.SetRandowTexture(size, tempobj.transform.Find("left").GetComponent<UITexture>(), tempobj.transform.Find("right").GetComponent<UITexture>());
        rh_cross_config.DrawTexture();
        Graph_list.Add(tempobj);
        // Re-run on every build; the check inside keeps repeated calls from stacking handlers.
        RH_AttachArrowCounter();
    }
    #endregion
    #region 融合视 -- 大小交叉 -- Graph
    /// <summary>
    /// 启动 自动 交叉
    /// </summary>
    private void OnRH_GraphAutoTrain()
    {
        // Toggles auto mode, keeping isauto in step with whether the config's auto update is
        // running.
        if (settinginfo.isauto)
        {
            rh_graph_config.StopAutoUpdate();
            settinginfo.isauto = false;
        }
        else
        {
            rh_graph_config.StartAutoUpdate();
            settinginfo.isauto = true;
        }
    }
    /// <summary>
    /// 融合视--图--开始
    /// </summary>
    private void OnRH_GraphStartTrain()
    {
        // Manual start and next always stop auto mode first so it does not keep changing the image
        // they build.
        rh_graph_config.StopAutoUpdate();
        settinginfo.isauto = false;
        Create_RH_Graph(rh_graph_config.TempSize);
    }
    /// <summary>
    /// 融合视--图--下一张
    /// </summary>
    private void OnRH_GraphNextTrain()
    {
        rh_graph_config.StopAutoUpdate();
        settinginfo.isauto = false;
        // Cycles through 20 graph images, wrapping from 19 back to 0.
        rh_graph_config.GraphIndex = (rh_graph_config.GraphIndex + 1) % 20;
        Create_RH_Graph(rh_graph_config.TempSize);
    }
    /// <summary>
    /// 融合视--图 --大小交叉大小设置
    /// </summary>
    /// <param name="index"></param>
    private void OnRH_GraphSizeChange(int index)
    {
        if (settinginfo.RH_GraphIndex != index)
            rh_graph_config.TempSize = (index + 3) * 100;
        settinginfo.RH_GraphIndex = index;
    }
    /// <summary>
    /// 创建融合视-大小交叉-图
    /// </summary>
    public void Create_RH_Graph(int size)
    {
        DestoryItem();
        RH_EnsureSession(RH_Sub_Graph);
        GameObject tempobj = NGUITools.AddChild(Container.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["ThreeD_RH_CrossItem"].gameObject);
        rh_graph_config.SetRandowTexture(size, tempobj.transform.Find("left").GetComponent<UITexture>(), tempobj.transform.Find("right").GetComponent<UITexture>());
        rh_graph_config.DrawTexture();
        Graph_list.Add(tempobj);
        RH_AttachArrowCounter();
    }
    #endregion
    #region 融合视 -- 「已经看成一个」按钮与箭头键计数
    // 创建「已经看成一个」按钮；多次调用只创建一次
    private void CreateRHDoneButton()
    {
        // Guard so repeated Init calls do not add a second button.
        if (_rh_donebtn != null) return;
        _rh_donebtn = NGUITools.AddChild(gameObject,
            PoolManager.Pools["MenuePool"].prefabs["3D_Button_Item"].gameObject);
        _rh_donebtn.name = "RHDoneBtn";
        // 放在底部居中
        _rh_donebtn.transform.localPosition = new Vector3(0f, -440f, 0f);
        UILabel lab = _rh_donebtn.transform.Find("Label").GetComponent<UILabel>();
        if (lab != null) { lab.text = "已经看成一个"; lab.alignment = NGUIText.Alignment.Center; }
        UIEventListener.Get(_rh_donebtn).onClick = OnClickRHDone;
    }

    /// <summary>
    /// 按钮被点击：会话已开始则上报，确认后刷新到当前类型的新图
    /// </summary>
    private void OnClickRHDone(GameObject obj)
    {
        // With no open session there is nothing to report, and the dialog and refresh are skipped
        // too.
        if (!_rh_started) return;           // 图还没出现过，按按钮无意义
        RH_Report(1f);
        MessageDlg.ShowMessage("训练完成", OnRHDoneConfirm);
    }

    private void OnRHDoneConfirm()
    {
        // Always starts a new session, even if an arrow press opened one while the dialog was
        // showing, zeroing that press.
        RH_StartSession(RH_CurrentSub());
        RH_CreateCurrent();
    }

    // 根据当前训练类型刷新到该类型的一张新图
    private void RH_CreateCurrent()
    {
        switch ((Globe.Train3D_RH_Type)_trainIndex)
        {
            case Globe.Train3D_RH_Type.RH_Point: Create_RH_Point(rh_cross_config.TempSize); break;
            case Globe.Train3D_RH_Type.RH_Graph: Create_RH_Graph(rh_graph_config.TempSize); break;
        }
    }

    // 挂接左右箭头键处理器并保留原处理器以便转发；OnKeyBoardToggle 不存在时跳过
    private void RH_AttachArrowCounter()
    {
        OnKeyBoardToggle toggle = OnKeyBoardToggle._instance;
        if (toggle == null) return;

        // 已挂接过则不重复挂接，避免把自身当作原处理器保存
        OnKeyBoardToggle.KeyDownDelege oldRight = toggle.rightArrowDown;
        // Skips re-hooking when the toggle already holds our own handler. Saving ourselves as the
        // inner handler would make each call forward to itself without end.
        if (oldRight == null || oldRight.Target != this || oldRight.Method.Name != "RH_OnRightArrowKey")
        {
            _rh_innerright = oldRight;
            toggle.rightArrowDown = RH_OnRightArrowKey;
        }

        OnKeyBoardToggle.KeyDownDelege oldLeft = toggle.leftArrowDown;
        if (oldLeft == null || oldLeft.Target != this || oldLeft.Method.Name != "RH_OnLeftArrowKey")
        {
            _rh_innerleft = oldLeft;
            toggle.leftArrowDown = RH_OnLeftArrowKey;
        }
    }

    private void RH_OnRightArrowKey()
    {
        // Counts only on the frame the key goes down, then always forwards to the earlier handler.
        if (Input.GetKeyDown(KeyCode.RightArrow)) RH_CountPress();
        if (_rh_innerright != null) _rh_innerright();
    }
    private void RH_OnLeftArrowKey()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow)) RH_CountPress();
        if (_rh_innerleft != null) _rh_innerleft();
    }

    // Update 轮询：当左/右箭头按下时计数
    private void RH_CountKeyEdge()
    {
        // Edge detection: a press counts when the key is down now but was up last frame.
        bool r = Input.GetKey(KeyCode.RightArrow);
        if (r && !_rh_rightdown) RH_CountPress();
        _rh_rightdown = r;

        bool l = Input.GetKey(KeyCode.LeftArrow);
        if (l && !_rh_leftdown) RH_CountPress();
        _rh_leftdown = l;
    }

    private int _rh_lastcountframe = -1;

    private void RH_CountPress()
    {
        // 箭头键处理器与 Update 轮询同帧都会走到这里，按帧去重
        if (Time.frameCount == _rh_lastcountframe) return;
        _rh_lastcountframe = Time.frameCount;

        // A press after a report opens a new session, so the first press counts as its first
        // round.
        if (!_rh_started) RH_StartSession(RH_CurrentSub());
        RH_AddClick(true); // 回合制：看成一个一次 = 一回合
        if (_rh_clicks == 1) Debug.Log("[融合视] 收到第一次按键(" + _rh_sub + ")");
    }
    #endregion
    #region 融合视 指标上报
    /// <summary>
    /// Only reports when OnQuit has not already closed the session and at least one press was made.
    /// </summary>
    private void OnDestroy()
    {
        if (_rh_started)
        {
            if (_rh_clicks > 0) RH_Report(RH_ExitCompletion());
        }
    }

    private void RH_StartSession(string sub)
    {
        _rh_sub       = sub;
        _rh_started   = true;
        _rh_starttime = Time.realtimeSinceStartup;
        _rh_clicks    = 0;
        _rh_correct   = 0;
    }

    private void RH_EnsureSession(string sub)
    {
        if (!_rh_started) RH_StartSession(sub);
    }

    private void RH_AddClick(bool correct)
    {
        if (!_rh_started) return;
        _rh_clicks++;
        if (correct) _rh_correct++;
    }

    private void RH_Report(float completion)
    {
        if (!_rh_started) return;
        _rh_started = false;

        float duration = Time.realtimeSinceStartup - _rh_starttime;
        if (duration < 0) duration = 0;
        completion = Mathf.Clamp01(completion);

        float accuracy = _rh_clicks > 0 ? (float)_rh_correct / _rh_clicks : 0f;
        Debug.Log("[融合视] 上报 子类=" + _rh_sub + " 点击次数=" + _rh_clicks + " 时长=" + duration.ToString("0.0") + "s 正确率=" + accuracy.ToString("0.00") + " 完成率=" + completion.ToString("0.00"));
        TrainCollect.Report(RH_Category, _rh_sub, _rh_clicks, duration, accuracy, completion);
    }

    // 当前训练类型决定子类
    private string RH_CurrentSub()
    {
        switch ((Globe.Train3D_RH_Type)_trainIndex)
        {
            case Globe.Train3D_RH_Type.RH_Point: return RH_Sub_Point;
            case Globe.Train3D_RH_Type.RH_Graph: return RH_Sub_Graph;
        }
        // Falls back to the category name for an index outside both drill types.
        return RH_Category;
    }

    // 融合视退出时按子类估算完成率
    private float RH_ExitCompletion()
    {
        return RH_SplitProgress();
    }

    private float RH_SplitProgress()
    {
        int moving;
        int range;
        switch ((Globe.Train3D_RH_Type)_trainIndex)
        {
            case Globe.Train3D_RH_Type.RH_Point:
                moving = Mathf.Abs(rh_cross_config.offect); range = rh_cross_config.CrossSize; break;
            case Globe.Train3D_RH_Type.RH_Graph:
                moving = Mathf.Abs(rh_graph_config.offect); range = rh_graph_config.CrossSize; break;
            default: return 0f;
        }
        // Completion is the offset against half the cross size: offect -30 with CrossSize 200
        // gives 30/100 = 0.3. The floor of 1 avoids dividing by zero when the size is 0 or 1.
        float value = Mathf.Max(1f, range * 0.5f);
        return Mathf.Clamp01(moving / value);
    }
    #endregion
}
