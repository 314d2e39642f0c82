/*
 * Builds and runs a set of visual training boards inside Container, one mode at a time. SetCanvas
 * casts its index to Globe.Weak_Train_Type, hands this class's callbacks to the WeakSettingItem
 * panel and draws the first board. Each board builder calls DestoryItem first, then instantiates
 * prefabs from PoolManager pools under Container and records the root in Graph_list. Most modes
 * keep statistics in one shared session (the _vj fields): a session is opened by VJ_StartSession,
 * counts clicks through VJ_AddClick and is sent once by VJ_Report. The point-line mode reports
 * separately through ReportSpaceFrequency, and OnDestroy settles whatever session is still open.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using PathologicalGames;


public class WeakCanvas : BaseCanvas
{
    /// <summary>
    /// Found in Init; SetCanvas registers the current mode's callbacks on it, and board builders
    /// push targets and legends to it.
    /// </summary>
    private WeakSettingItem weaksettingitem;

    private Globe.Weak_Train_Type traintype;

    /// <summary>
    /// Reached two levels up from this object; the point-line mode puts its mask overlay here and
    /// empties it when training stops.
    /// </summary>
    private Transform _FullScreenCanvas;

    /// <summary>
    /// When set, RestTrain calls this instead of going back through WeakView.
    /// </summary>
    public Action RestCallback;

    /// <summary>
    /// Each config keeps one mode's state across board rebuilds; DestoryItem calls Clear on the
    /// first five of these.
    /// </summary>
    private NumberConfig Number_config = new NumberConfig();
    private FindConfig Find_config = new FindConfig();
    private WeekPathConfig weekpathConfig = new WeekPathConfig();
    private WeakClockConfig weakclockconfig = new WeakClockConfig();
    private JX_Config jxconfig = new JX_Config();
    private WeakFindPictureConfig weakfindpicture = new WeakFindPictureConfig();
    #region 训练数据采集
    // 视觉刺激 / 空间频率刺激 统计
    private const string Collect_Category = "视觉刺激";
    private const string Collect_Sub = "空间频率刺激";
    /// <summary>
    /// Guards the point-line statistics so one started session is reported at most once.
    /// </summary>
    private bool _collect_started = false;
    private float _collect_starttime = 0f;

    // 精细视力统计（精细视力训练1-5）
    private const string VJ_Category = "视觉精细";
    private const string VJ_Sub_Number = "精细视力训练1";
    private const string VJ_Sub_Find = "精细视力训练2";
    private const string VJ_Sub_FindPicture = "精细视力训练3";
    private const string VJ_Sub_Path = "精细视力训练4";
    private const string VJ_Sub_Clock = "精细视力训练5";
    /// <summary>
    /// Also the denominator of find-mode progress, so 4 correct hits give 0.4.
    /// </summary>
    private const int VJ_Find_Target = 10; // 找不同训练需识别个数
    /// <summary>
    /// Shared session state: only one sub-item is measured at a time, and _vj_sub names the one
    /// that VJ_Report sends.
    /// </summary>
    private bool _vj_started = false;
    private float _vj_starttime = 0f;
    private int _vj_clicks = 0;
    private int _vj_correct = 0;
    private string _vj_sub = string.Empty;
    #endregion

    /// <summary>
    /// Must run before SetCanvas, because every builder needs Container and weaksettingitem.
    /// </summary>
    public override void Init()
    {
        this.Container = gameObject.transform.Find("Container");
        _FullScreenCanvas = gameObject.transform.parent.parent.Find("FullScreenCanvas");
        weaksettingitem = gameObject.transform.Find("WeakSettingItem").GetComponent<WeakSettingItem>();
    }
    public override void DestoryItem()
    {
        Number_config.Clear();
        Find_config.Clear();
        weekpathConfig.Clear();
        weakclockconfig.Clear();
        jxconfig.Clear();
        base.DestoryItem();
    }
    /// <summary>
    /// An index matching no enum case leaves the canvas unchanged.
    /// </summary>
    public override void SetCanvas(int index)
    {
        traintype = (Globe.Weak_Train_Type)index;
        switch (traintype)
        {
            case Globe.Weak_Train_Type.NumberChoose:
                weaksettingitem.CreateWeakNumberFind(StartWeakNumber, StopWeakNumber, OnWeakNumberLevelChange);
                Create_Number(Number_config.EdgeNum, false);
                break;
            case Globe.Weak_Train_Type.FindDif:
                weaksettingitem.CreateWeakFind(StartWeakFind, StopWeakFind, OnWeakFindLevelChange);
                CreateFindDif(Find_config.EdgeNum, false);
                break;
            case Globe.Weak_Train_Type.FindPicture:
                weaksettingitem.CreateWeakFindPicture(OnFindPictureNextTrain, OnFindPictureLastTrain, OnFindPictureTip);
                OnFind_Picture_Canvas();
                break;
            case Globe.Weak_Train_Type.Clock:
                weaksettingitem.CreateWeakClock(OnEnusreClock);
                Create_Weak_Clock();
                break;
            case Globe.Weak_Train_Type.Path:
                weaksettingitem.CreateWeakPath(StartWeakPathTrain, StopWeakPathTrain, OnChangeLevelWeakPath);
                CreatWeakPath(weekpathConfig.nowLevel, false);
                break;
            case Globe.Weak_Train_Type.PointLine:
                // Point-line gets a fresh config and a fresh panel info object before its board is
                // built, so earlier settings are discarded.
                weaksettingitem.SetWeakPointLineDelege(JX_ChangeLevel, JX_ChangeType, JX_NextFile, JX_LastFile, JX_OnChangeCjFrequce, JX_ChangeCjJiType, JX_OnChangeCjSpeed, JX_StartTrain, JX_ChangeFgColor, JX_ChangeBgColor, RestTrain);
                jxconfig = new JX_Config();
                weaksettingitem.weaksettinginfo = new WeakSettingInfo();
                weaksettingitem.CreateWeakPointLineFind();
                OnJX_Canvas();
                break;
        }
    }

    #region 数字训练
    /// <summary>
    /// Level index 0 gives an edge of 4 cells, index 1 gives 5, and so on; the board is shown
    /// without numbers.
    /// </summary>
    private void OnWeakNumberLevelChange(int index)
    {
        Create_Number(4 + index, false);
    }
    /// <summary>
    /// Rebuilds the board with numbers visible and attaches the play logic to Graph_list[0],
    /// expected to be the root that Create_Number just added; clicks are counted through
    /// VJ_AddClick.
    /// </summary>
    private void StartWeakNumber()
    {
        Create_Number(Number_config.EdgeNum, true);
        Weak_Number_Logic weak_numberlogic = this.Graph_list[0].AddComponent<Weak_Number_Logic>();
        weak_numberlogic.Init(this.Number_config, OnWeakNumberFinished, VJ_AddClick);
        VJ_StartSession(VJ_Sub_Number);
    }
    private void OnWeakNumberFinished()
    {
        VJ_Report(1f);
        Create_Number(Number_config.EdgeNum, false);
        MessageDlg.ShowMessage("训练完成", null);
    }
    private void StopWeakNumber()
    {
        // The logic component exists only after StartWeakNumber, so a stop before that reports
        // nothing.
        if(Graph_list.Count>0&&Graph_list[0].GetComponent<Weak_Number_Logic>()!=null)
        {
            // Progress counts numbers already passed: with nowValue 6 and AllNum 25 this gives
            // 5/25 = 0.2.
            float progress = Number_config.AllNum > 0 ? (float)(Number_config.nowValue - 1) / Number_config.AllNum : 0f;
            VJ_Report(progress);
            Create_Number(Number_config.EdgeNum, false);
        }
        else
        {
            Debug.Log("还未开始");
        }
    }
    /// <summary>
    /// Lays out a hexagon with an empty centre cell: row j has EdgeNum + j cells and, apart from
    /// the middle row, is mirrored above and below it. For EdgeNum 4 that is 2*(4+5+6) = 30
    /// mirrored cells plus 6 on the middle row, 36 in all, so SetConfig's AllNum must cover the
    /// cell count, since numbers are drawn from the shuffled list in order.
    /// </summary>
    public void Create_Number(int edgenum, bool showText = true)
    {
        this.DestoryItem();
        var a = Number_config;
        a.SetConfig(edgenum);
        Debug.Log(a.AllNum + "ddd");
        int[] numbers = Enumerable.Range(1, a.AllNum).ToArray();
        // Sorting by fresh Guids gives a random permutation of 1..AllNum.
        int[] shuffledNumbers = numbers.OrderBy((int x) => { return Guid.NewGuid(); }).ToArray();
        var gameobject = NGUITools.AddChildNew(this.Container.gameObject, new GameObject());
        TweenShowContainer();
        this.Graph_list.Add(gameobject);
        int k = 0;

        for (int j = 0; j < a.EdgeNum; j++)
        {
            for (int h = 0; h < a.EdgeNum + j; h++)
            {
                // The middle row is the longest, 2*EdgeNum-1 cells, and its centre cell h =
                // EdgeNum-1 is left empty.
                if (j == a.EdgeNum - 1 && h == (a.EdgeNum + j) / 2)
                {
                    continue;
                }
                var itemobj = NGUITools.AddChild(gameobject, PoolManager.Pools["Graph_Group1"].prefabs["weak_number_item"].gameObject);
                // x centres the row around 0: for EdgeNum 4 and j 0, h 0 lands at -1.5 widths and
                // h 3 at +1.5; rows are 0.86 cell widths apart vertically.
                itemobj.transform.localPosition = new Vector3((h - (a.EdgeNum + j) / 2f) * a.EdgeWidth + (a.EdgeWidth / 2), (a.EdgeNum - j - 1) * a.EdgeWidth * 0.86f, 0);
                int index = a.GetColorIndex(j, h);
                itemobj.GetComponent<WeakNumberItem>().SetNumberItem(a.EdgeWidth, a.LabelSize, index, shuffledNumbers[k++], showText);
                // Each row off the middle gets a mirror copy below, using the same colour index
                // and the next shuffled number.
                if (j < a.EdgeNum - 1)
                {
                    itemobj = NGUITools.AddChild(gameobject, PoolManager.Pools["Graph_Group1"].prefabs["weak_number_item"].gameObject);
                    itemobj.transform.localPosition = new Vector3((h - (a.EdgeNum + j) / 2f) * a.EdgeWidth + (a.EdgeWidth / 2), -(a.EdgeNum - j - 1) * a.EdgeWidth * 0.86f, 0);
                    itemobj.GetComponent<WeakNumberItem>().SetNumberItem(a.EdgeWidth, a.LabelSize, index, shuffledNumbers[k++], showText);
                }
            }
        }
    }
    #endregion

    #region 找不同训练
    /// <summary>
    /// Level index 0 gives a 3-by-3 grid.
    /// </summary>
    private void OnWeakFindLevelChange(int index)
    {
        CreateFindDif(3 + index, false);
    }
    private void StartWeakFind()
    {
        VJ_StartSession(VJ_Sub_Find);
        CreateFindDif(Find_config.EdgeNum);
    }
    /// <summary>
    /// Progress is correct hits over the target, and 0 if no session is open.
    /// </summary>
    private void StopWeakFind()
    {
        float progress = _vj_started ? (float)_vj_correct / VJ_Find_Target : 0f;
        VJ_Report(progress);
        CreateFindDif(Find_config.EdgeNum, false);
    }
    /// <summary>
    /// Every click on an item counts toward accuracy; a correct one either ends the run after
    /// VJ_Find_Target hits or deals a fresh board.
    /// </summary>
    private void OnFindClick(GameObject obj)
    {
        WeakFindItem weakitem = obj.GetComponent<WeakFindItem>();
        if(weakitem==null)
        {
            return;
        }
        else
        {
            bool correct = weakitem.GetItemIndex() == Find_config.Corrent_Index;
            VJ_AddClick(correct);
            if(!correct)
            {
                return;
            }
            else
            {
                if(_vj_correct >= VJ_Find_Target)
                {
                    VJ_Report(1f);
                    CreateFindDif(Find_config.EdgeNum, false);
                    MessageDlg.ShowMessage("训练完成", null);
                    return;
                }
                CreateFindDif(Find_config.EdgeNum);
            }
        }
    }

    /// <summary>
    /// Picks one value from proble_Arry for the single odd cell and removes it from temp, so every
    /// other cell draws only from the remaining values. Corrent_Index spans 0..EdgeNum*EdgeNum-1,
    /// matching the item index j*EdgeNum+k given to each cell.
    /// </summary>
    private void CreateFindDif(int edgenum, bool visible = true)
    {
        DestoryItem();
        var a = Find_config;
        a.SetConfig(edgenum);
        List<int> temp = new List<int>(a.proble_Arry);
        int protype = a.proble_Arry[UnityEngine.Random.Range(0,temp.Count)];
        temp.Remove(protype);
        a.Corrent_Index = UnityEngine.Random.Range(0, a.EdgeNum * a.EdgeNum);
        var GameObj= NGUITools.AddChildNew(this.Container.gameObject, new GameObject());
        Graph_list.Add(GameObj);
        TweenShowContainer();
        Debug.Log("corrent:" + a.Corrent_Index);
        // The panel is told which value is the target, and whether to show it.
        weaksettingitem.SetFind("C_Graph", protype, visible);
        for (int j = 0; j < a.EdgeNum; j++)
        {
            for (int k = 0; k < a.EdgeNum; k++)
            {
                var item = NGUITools.AddChild(GameObj.gameObject,PoolManager.Pools["Graph_Group1"].prefabs["Graph_WeakFind"].gameObject);
                // Centres the grid: for EdgeNum 3, k 0 sits one width left and j 0 one width up.
                item.transform.localPosition = new Vector3((k - (a.EdgeNum - 1) / 2f) * a.EdgeWidth, ((a.EdgeNum - 1) / 2f - j) * a.EdgeWidth);
                int itempro=(j * a.EdgeNum + k) == a.Corrent_Index ? protype : temp[UnityEngine.Random.Range(0,temp.Count)];
                // The fourth argument alternates 0 and 1 in a checkerboard, flipping on odd rows.
                item.GetComponent<WeakFindItem>().SetFindItem(a.EdgeWidth,visible, j % 2 == 0 ? k % 2 : (1 - k % 2), j * a.EdgeNum + k, itempro, OnFindClick);
            }
        }
    }
    #endregion

    #region 钟表训练
    /// <summary>
    /// Ignores delta and turns the hand to the pointer: the signed angle from the parent's local +x
    /// axis to the cursor, in -180..180, becomes the hand's world z rotation.
    /// </summary>
    public void DragClockHour(GameObject obj,Vector2 delta)
    {
        
        Vector3 temp = UICamera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
        Vector3 local=obj.transform.parent.InverseTransformPoint(temp);
        float angle = Vector3.SignedAngle(new Vector3(1, 0, 0), local, new Vector3(0, 0, 1));
        obj.transform.eulerAngles = new Vector3(0, 0,  angle);
    }
    public void DragClockMinute(GameObject obj, Vector2 delta)
    {
        Vector3 temp = UICamera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
        Vector3 local = obj.transform.parent.InverseTransformPoint(temp);
        float angle = Vector3.SignedAngle(new Vector3(1, 0, 0), local, new Vector3(0, 0, 1));

        obj.transform.eulerAngles = new Vector3(0, 0, angle);
    }
    /// <summary>
    /// Clears canClickEnusure so each clock is checked once; this method never sets it back.
    /// </summary>
    public void OnEnusreClock()
    {
        if(!this.weakclockconfig.canClickEnusure)
        {
            return;
        }
        else
        {
            this.weakclockconfig.canClickEnusure = false;
        }
        GameObject mainclock= this.Graph_list[0].transform.GetChild(1).gameObject;
        // Angles are read as whole degrees in 0..360.
        var hourangle =(int)mainclock.transform.Find("shizhen").eulerAngles.z;
        var minuteangle =(int)mainclock.transform.Find("fenzhen").eulerAngles.z;
        UISprite res = mainclock.transform.Find("result").GetComponent<UISprite>();
        res.alpha = 1;
        // The result icon blinks by looping its alpha from 1 to 0 over 0.3 seconds.
        TweenAlpha.Begin(res.gameObject, 0.3f, 0, 0f).style = UITweener.Style.Loop;

        // DeltaAngle wraps around the circle, so 359 against 2 counts as 3 degrees apart; both
        // hands must be within 5 degrees.
        bool clockorrect = Mathf.Abs(Mathf.DeltaAngle(hourangle, weakclockconfig.HourAngle)) < 5 && Mathf.Abs(Mathf.DeltaAngle(minuteangle, weakclockconfig.MinuteAngle)) < 5;
        VJ_AddClick(clockorrect);
        // Each clock is a one-click session, reported as 1 or 0 straight away.
        VJ_Report(clockorrect ? 1f : 0f);
        if (clockorrect)
        {
            res.spriteName = "icon_ok";
            // Both outcomes deal a new clock after one second through NextWeak_Clock.
            StartCoroutine(NextWeak_Clock());
            MessageDlg.ShowMessage("训练完成", null);
        }
        else
        {
            res.spriteName = "icon_error";
            StartCoroutine(NextWeak_Clock());
            Debug.Log("HourAngle:" + weakclockconfig.HourAngle + " MinuteAngle: " + weakclockconfig.MinuteAngle);
            Debug.Log("currentHourAngle:" + hourangle + " currentMinuteAngle: " + minuteangle);
        }
    }
    private IEnumerator NextWeak_Clock()
    {
        yield return new WaitForSeconds(1);
        Create_Weak_Clock();
    }
    /// <summary>
    /// Child 0 of the clock prefab is the reference clock, set to the target angles and placed on
    /// the left; child 1 is the draggable clock on the right that OnEnusreClock reads. The gap of
    /// 100 units per 1920 screen pixels is added on each side.
    /// </summary>
    public void Create_Weak_Clock()
    {
        DestoryItem();
        weakclockconfig.SetRandomClock();
        var clocpar = NGUITools.AddChild(this.Container.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["Weak_ClockParent"].gameObject);
        Graph_list.Add(clocpar);
        var subclock = clocpar.transform.GetChild(0);
        subclock.localPosition = new Vector3(-weakclockconfig.Width / 2f - 100*Screen.width/1920f,0,0);
        subclock.GetComponent<UIWidget>().width = weakclockconfig.Width;
        subclock.GetComponent<UIWidget>().height = weakclockconfig.Width;
        subclock.transform.Find("shizhen").localEulerAngles = new Vector3(0, 0,weakclockconfig.HourAngle);
        subclock.transform.Find("fenzhen").localEulerAngles = new Vector3(0, 0,weakclockconfig.MinuteAngle);

        var mainclock = clocpar.transform.GetChild(1);
        mainclock.localPosition = new Vector3(weakclockconfig.Width / 2f + 100*Screen.width/1920f, 0, 0);
        mainclock.GetComponent<UIWidget>().width = weakclockconfig.Width;
        mainclock.GetComponent<UIWidget>().height = weakclockconfig.Width;
        UIEventListener.Get(mainclock.transform.Find("shizhen").gameObject).onDrag = DragClockHour;
        UIEventListener.Get(mainclock.transform.Find("fenzhen").gameObject).onDrag = DragClockMinute;
        // Every new clock opens its own session, including the one built when the mode is first
        // shown.
        VJ_StartSession(VJ_Sub_Clock);
    }
    #endregion

    #region 画彩虹线训练
    private void StartWeakPathTrain()
    {
        VJ_StartSession(VJ_Sub_Path);
        CreatWeakPath(weekpathConfig.nowLevel);
    }
    private void StopWeakPathTrain()
    {
        VJ_Report(weekpathConfig.GetPathProgress());
        CreatWeakPath(weekpathConfig.nowLevel, false);
    }
    private void OnChangeLevelWeakPath(int index)
    {
        CreatWeakPath(index,false);
    }
    /// <summary>
    /// GoStep fills pathlist with the cell indices of the route from cell 0. Every cell gets a
    /// random value, then route cells are overwritten with the shuffled answer sequence repeating:
    /// with LevelNum 3 and answer [2,0,1], route cells read 2,0,1,2,0,... so only the route follows
    /// the legend order. When visible is false, only the background and legend are built.
    /// </summary>
    private void CreatWeakPath(int nowlevel, bool visible=true)
    {

        DestoryItem();
        var a = weekpathConfig;
        a.SetConfig(nowlevel);
        int allnum = a.EdgeNum;
        int[] result = new int[allnum * allnum];
        a.GoStep(0, 0, result);
        Debug.Log("pathlist count "+a.pathlist.Count);
        
        int[] temp = Enumerable.Range(0, a.LevelNum).ToArray();
        int[] answer = temp.OrderBy(x => Guid.NewGuid()).ToArray();
        a.SetAnswer(answer);
        
        for (int j = 0; j < result.Length; j++)
        {
            // Random.Range with ints excludes the upper bound, so values stay in 0..LevelNum-1.
            result[j] = UnityEngine.Random.Range(0, a.LevelNum);
        }
        int temindex = 0;
        for (int i = 0; i < a.pathlist.Count; i++)
        {
            result[a.pathlist[i]] = answer[temindex%a.LevelNum];
            temindex++;
        }

        var item = NGUITools.AddChild(Container.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["BgItem"].gameObject);
        this.Graph_list.Add(item);
        UISprite spr = item.GetComponent<UISprite>();
        UIWidget wiget = this.Container.GetComponent<UIWidget>();
        spr.width = wiget.width-100;
        spr.height = wiget.height - 50;
        spr.color = new Color(255/255f, 248 / 255f, 214 / 255f);
        weaksettingitem.AddLuBiao(new List<int>(answer), a.LevelNum, visible);
        if (visible)
        {
            for (int i = 0; i < result.Length; i++)
            {
                int j = i / a.EdgeNum, k = i % a.EdgeNum;
                var temobj=NGUITools.AddChild(item.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["weakpath_item"].gameObject);
                temobj.transform.localPosition = new Vector3((k - (a.EdgeNum - 1) / 2f) * a.ItemSpace, ((a.EdgeNum - 1) / 2f - j) * a.ItemSpace, 0);
                temobj.GetComponent<WeakPathItem>().SetWeakPathItem(a.ItemWidth, i, result[i], OnWeakPathClick);
            }
        }
        // Start and end markers sit beside the top-left and bottom-right corners, matching the
        // route from cell 0 to the last cell.
        item.transform.Find("startpos").localPosition= new Vector3(-a.ItemWidth * a.EdgeNum-100* Screen.width / 1920f, a.ItemWidth * (a.EdgeNum-1));
        item.transform.Find("endpos").localPosition = new Vector3(a.ItemWidth * a.EdgeNum + 100 * Screen.width / 1920f, -a.ItemWidth * (a.EdgeNum - 1));
    }
    /// <summary>
    /// Clicking the most recently chosen cell undoes it, and undos are not counted as clicks; other
    /// chosen cells ignore clicks. An unchosen cell is accepted only when IsNextIndex allows it for
    /// its index and value, and a wrong one counts as a miss.
    /// </summary>
    private void OnWeakPathClick(GameObject obj)
    {
        WeekPathConfig a = weekpathConfig;
        
        WeakPathItem weakpath = obj.GetComponent<WeakPathItem>();
        if (weakpath!=null)
        {

            if (weakpath.isChoosed==true)
            {
                if (weakpath.GetItemIndex() == a.GetLastRecord().GetItemIndex())
                {
                    
                        weakpath.isChoosed = false;
                        weakpath.ChangeWeakPathColor();
                        a.nowindex= a.RemoveLastRecord();
                        if(a.GetLastRecord() != null)
                        {
                            a.GetLastRecord().ClearLine();
                        }
                        // Steps the expected value back with wraparound, so 0 becomes LevelNum-1.
                        a.nowvalue = a.nowvalue - 1 < 0 ? a.LevelNum - 1 : a.nowvalue - 1;
                }
            }
            else
            {
                if(a.IsNextIndex(weakpath.GetItemIndex(), weakpath.GetItemValue()))
                {
                    VJ_AddClick(true);
                    var temitem = a.GetLastRecord();
                    if(temitem!=null)
                    {
                        temitem.InstanceLine(weakpath, a.EdgeNum);
                    }
                    weakpath.ChangeWeakPathColor();
                    weakpath.isChoosed = true;
                    // Advances the expected value cyclically: with LevelNum 3, a nowvalue of 2
                    // becomes 0.
                    a.nowvalue = (a.nowvalue += 1) % a.LevelNum;
                    a.nowindex = weakpath.GetItemIndex();
                    a.AddRecord(weakpath);
                    // Reaching the last cell, index EdgeNum*EdgeNum-1, finishes the run with full
                    // completion.
                    if(a.nowindex == a.EdgeNum * a.EdgeNum - 1)
                    {
                        VJ_Report(1f);
                        CreatWeakPath(a.nowLevel, false);
                        MessageDlg.ShowMessage("训练完成", null);
                    }
                }
                else
                {
                    VJ_AddClick(false);
                }
            }
        }
    }
    #endregion

    #region 精细训练
    private void JX_ChangeLevel(int index)
    {
        jxconfig.SetLevel(index);
        OnJX_Canvas();
    }
    /// <summary>
    /// A finished file is replaced with the next one before starting. The mask overlay calls
    /// JX_StopTrain when it ends. Repeated starts keep the statistics session already open, and
    /// jxconfig's counters are reset only when a new one begins.
    /// </summary>
    private void JX_StartTrain()
    {
        if(jxconfig.IsCompleted)
        {
            JX_NextFile();
        }
        var MaskTextureEffect = NGUITools.AddChild(_FullScreenCanvas.gameObject, PoolManager.Pools["CanvasPool"].prefabs["CanvasMaskItem"].gameObject).GetComponent<MaskRadioTex>();
        MaskTextureEffect.CreateTex(JX_StopTrain);
        jxconfig.StartTrain();
        if (!_collect_started)
        {
            _collect_started = true;
            _collect_starttime = Time.realtimeSinceStartup;
            jxconfig.ResetCollect();
        }
    }
    /// <summary>
    /// Reports partial completion, removes the overlay and rebuilds the board.
    /// </summary>
    private void JX_StopTrain()
    {
        ReportSpaceFrequency(false);
        jxconfig.StopTrain();
        NGUITools.DestroyChildren(_FullScreenCanvas);
        OnJX_Canvas();
    }
    private void JX_OnSuccess()
    {
        ReportSpaceFrequency(true);
        jxconfig.StopTrain();
        NGUITools.DestroyChildren(_FullScreenCanvas);
        // Closing or confirming the dialog both move on to the next file.
        MessageDlg.OnCloseHandler closeHandler = JX_NextFile;
        MessageDlg.OnEnterHandler enterHandler = JX_NextFile;
        MessageDlg.ShowMessage("训练完成", closeHandler, enterHandler);
    }
    private void JX_NextFile()
    {
        jxconfig.NextIndex();
        OnJX_Canvas();
    }
    private void JX_LastFile()
    {
        jxconfig.LastIndex();
        OnJX_Canvas();
    }
    private void JX_ChangeType(int index)
    {
        jxconfig.SetType(index);
        OnJX_Canvas();
    }
    private void JX_ChangeCjJiType(int index)
    {
        jxconfig.SetCijiType(index);
    }
    private void JX_ChangeBgColor(Color color)
    {
        jxconfig.SetCijiBgColor(color);
    }
    private void JX_ChangeFgColor(Color color)
    {
        jxconfig.SetCijiFgColor(color);
    }
    private void JX_OnChangeCjFrequce(float value)
    {
        // Maps 0..1 to 1..10 stimuli: 0 gives 1, 0.3 gives 1 + round(2.7) = 4, and 1 gives 10.
        int num = 1 + Mathf.RoundToInt(value *9);
        jxconfig.SetCijiNum(num);
    }
    private void JX_OnChangeCjSpeed(int index)
    {
        jxconfig.SetCijiSpeed(index);
    }
    /// <summary>
    /// Without RestCallback, the current mode index goes to WeakView._instance.OnClickMenue.
    /// </summary>
    private void RestTrain()
    {
        if (RestCallback != null)
        {
            RestCallback();
        }
        else
        {
            WeakView._instance.OnClickMenue((int)traintype);
        }
    }
    /// <summary>
    /// DestoryItem clears jxconfig, so Init with the success callback must come after it and before
    /// the textures are loaded into the new item's tex, bg and cj.
    /// </summary>
    private void OnJX_Canvas()
    {
        DestoryItem();
        jxconfig.Init(JX_OnSuccess);
        var obj = NGUITools.AddChild(Container.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["JingXiItem"].gameObject);
        jxconfig.LoadResourceTex(obj.transform.Find("tex").GetComponent<UITexture>(), obj.transform.Find("bg").GetComponent<UITexture>(), obj.transform.Find("cj").GetComponent<UITexture>());
        jxconfig.LoadCijiTex();
        Graph_list.Add(obj);
    }
    private void ReportSpaceFrequency(bool finished)
    {
        // Only the first report after JX_StartTrain goes out; later calls return here until
        // training starts again.
        if (!_collect_started)
        {
            return;
        }
        _collect_started = false;
        // Duration uses real time and is clamped to zero or more.
        float dur = Time.realtimeSinceStartup - _collect_starttime;
        if (dur < 0f) dur = 0f;
        float completion = finished ? 1f : jxconfig.CompletionRate;
        TrainCollect.Report(Collect_Category, Collect_Sub, jxconfig.ClickCount, dur, jxconfig.AccuracyRate, completion);
    }

    // 训练面板被销毁时结算一次本次统计
    private void OnDestroy()
    {
        // Settles an open point-line session, and reports the shared session only if it counted a
        // click; VJ_Report still ignores it if it was already closed.
        ReportSpaceFrequency(false);
        if (_vj_clicks > 0)
        {
            VJ_Report(VJ_ExitCompletion());
        }
    }

    // “视觉精细”采集：指定子项目开始一次会话
    private void VJ_StartSession(string sub)
    {
        // Starting a session replaces any unreported one without sending it, and resets both
        // counters.
        _vj_sub = sub;
        _vj_started = true;
        _vj_starttime = Time.realtimeSinceStartup;
        _vj_clicks = 0;
        _vj_correct = 0;
    }
    // 记一次操作
    private void VJ_AddClick(bool correct)
    {
        // Clicks made outside a session are not counted.
        if (!_vj_started) return;
        _vj_clicks++;
        if (correct) _vj_correct++;
    }
    // 结算本次训练（完成度限制在 0-1；时长 = 单次训练时长）
    private void VJ_Report(float completion)
    {
        // Sends once per session: for example, 8 correct out of 10 clicks gives accuracy 0.8, and
        // completion is clamped to 0..1.
        if (!_vj_started) return;
        _vj_started = false;
        float dur = Time.realtimeSinceStartup - _vj_starttime;
        if (dur < 0f) dur = 0f;
        if (completion < 0f) completion = 0f;
        if (completion > 1f) completion = 1f;
        float acc = _vj_clicks > 0 ? (float)_vj_correct / _vj_clicks : 0f;
        TrainCollect.Report(VJ_Category, _vj_sub, _vj_clicks, dur, acc, completion);
    }
    // 按子项目的进度推断退出时的完成度
    private float VJ_ExitCompletion()
    {
        // Used only on exit: find mode gives correct hits over 10, for example 3 gives 0.3. Path
        // mode asks its config, and modes without an entry here report 0.
        switch (traintype)
        {
            case Globe.Weak_Train_Type.NumberChoose:
                return Number_config.AllNum > 0 ? (float)(Number_config.nowValue - 1) / Number_config.AllNum : 0f;
            case Globe.Weak_Train_Type.FindDif:
                return (float)_vj_correct / VJ_Find_Target;
            case Globe.Weak_Train_Type.Path:
                return weekpathConfig.GetPathProgress();
            default:
                return 0f;
        }
    }
    #endregion
    public void Update()
    {
        // Runs every frame whatever the mode, so jxconfig advances even while another board is
        // shown.
        jxconfig.Update(Time.deltaTime);

    }
    #region 发现训练
    private void OnFindPictureNextTrain()
    {
        // Switching pictures closes the current session with zero completion; the rebuild opens a
        // new one.
        VJ_Report(0f);
        weakfindpicture.NextTrain();
        OnFind_Picture_Canvas();
    }
    private void OnFindPictureLastTrain()
    {
        VJ_Report(0f);
        weakfindpicture.LastTrain();
        OnFind_Picture_Canvas();
    }
    private void OnFindPictureTip()
    {
        weakfindpicture.OnTip();
    }
    private void OnFindPictureClickItem(GameObject obj)
    {
        // A hit is one correct click, completes the session and moves straight to the next
        // picture.
        VJ_AddClick(true);
        VJ_Report(1f);
        weakfindpicture.NextTrain();
        OnFind_Picture_Canvas();
        MessageDlg.ShowMessage("训练完成", null);
    }
    private void OnFindPictureMissClick(GameObject obj)
    {
        VJ_AddClick(false);
    }
    /// <summary>
    /// Each picture opens a new session after the item is loaded with hit and miss callbacks and
    /// the panel is shown the current index.
    /// </summary>
    private void OnFind_Picture_Canvas()
    {
        DestoryItem();
        var obj = NGUITools.AddChild(Container.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["weakFindPictureItem"].gameObject);
            weakfindpicture.LoadPicture(obj,OnFindPictureClickItem,OnFindPictureMissClick);
        weaksettingitem.SetPictureFind(weakfindpicture.currentIndex);
        Graph_list.Add(obj);
        VJ_StartSession(VJ_Sub_FindPicture);
    }
    #endregion
    public void TweenShowContainer()
    {
        // Fades the container in from transparent over 0.2 seconds.
        Container.GetComponent<UIWidget>().alpha = 0;
        TweenAlpha.Begin(Container.gameObject, 0.2f, 1, 0f);
    }
}
