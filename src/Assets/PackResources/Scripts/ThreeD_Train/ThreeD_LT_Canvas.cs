/*
 * Runs the three stereo-vision (立体视) mini-games and reports one metrics record per play session.
 * SetCanvas builds the Connect pair-matching grid, the DDP number grid or the PingTu picture page
 * from a type index, and the settings panel gets restart and quit callbacks for the same mode.
 * Every builder opens a session if none is running, and clicks from all three games feed one
 * shared counter. A session reports when a round target is reached, when DDP succeeds, or on quit
 * or destroy with an estimated completion. Reporting clears the started flag, so each session is
 * sent only once.
 */
using PathologicalGames;
using System.Linq;
using UnityEngine;

/// <summary>
/// 立体视
/// </summary>
public class ThreeD_LT_Canvas : BaseThreeDCanvas
{
    #region 指标上报相关
    private const string LT_Category        = "立体视";
    private const string LT_Sub_Connect     = "立体视1";
    private const string LT_Sub_DDP         = "立体视2";
    private const string LT_Sub_PingTu      = "立体视3";
    /// <summary>
    /// Number of cleared Connect boards that make one full session; LT_ExitCompletion also divides
    /// by it.
    /// </summary>
    private const int    LT_Round_Target    = 3;
    #endregion
    LT_ConnectConfig lt_connect_config = new LT_ConnectConfig();
    LT_DDP_Config lt_ddp_config = new LT_DDP_Config();
    LT_PingTuConfig lt_pingtu_config = new LT_PingTuConfig();

    #region 指标上报相关
    /// <summary>
    /// Session state shared by all three games. _lt_started gates every counter and the report, and
    /// _lt_sub keeps the sub-game that opened the session.
    /// </summary>
    private bool  _lt_started;
    private float _lt_starttime;
    private int   _lt_clicks;
    private int   _lt_correct;
    private int   _lt_rounds;
    /// <summary>
    /// Connect board size and cells still on it, used for the partial-board share in
    /// LT_ExitCompletion.
    /// </summary>
    private int   _lt_connect_total;
    private int   _lt_connect_left;
    private string _lt_sub = string.Empty;
    #endregion

    /// <summary>
    /// The index is cast to Globe.Train3D_LT_Type, so it must match that enum's values; any other
    /// value builds nothing.
    /// </summary>
    public override void SetCanvas(int index)
    {
        base.SetCanvas(index);
        switch ((Globe.Train3D_LT_Type)index)
        {
            case Globe.Train3D_LT_Type.LT_Connect:
                OnCreateLTConnect();
                break;
            case Globe.Train3D_LT_Type.LT_DDP:
                CreateLTDDP();
                break;
            case Globe.Train3D_LT_Type.LT_PingTu: 
                Create_LT_PingTu();
                break;
        }
    }

    public override void OnClickSettingButton()
    {
        base.OnClickSettingButton();
        switch ((Globe.Train3D_LT_Type)_trainIndex)
        {
            case Globe.Train3D_LT_Type.LT_Connect:
                threedsettingitem.CreateLT_Connect(OnLTConnectNextTrain,OnQuit);
                break;
            case Globe.Train3D_LT_Type.LT_DDP:
                threedsettingitem.CreateLT_DDP(CreateLTDDP, OnQuit);
                break;
            case Globe.Train3D_LT_Type.LT_PingTu: 
                threedsettingitem.CreateLT_PingTu(OnLT_PingTuReset, OnQuit);
                break;
        }
    }

    #region Set Interface -- Start
    public override void OnQuit()
    {
        // Reports a partial result only if something was played. LT_Report clears _lt_started, so
        // OnDestroy, which runs when the object is destroyed below, does not report the session
        // again.
        if (_lt_started)
        {
            if (_lt_clicks > 0 || _lt_rounds > 0) LT_Report(LT_ExitCompletion());
        }
        DestoryItem();
        OnKeyBoardToggle._instance.ClearDelege();
        NGUITools.Destroy(gameObject);
        Resources.UnloadUnusedAssets();
    }
    #endregion 
    #region LT_Connect -- Start
    public void OnLTConnectNextTrain()
    {
        // Clears any half-made pick so a selection cannot carry over to the new board.
        LastChooseId = -1;
        LastChooseIndex = -1;
        lt_connect_config.NextTrain();
        OnCreateLTConnect();
    }
    /// <summary>
    /// 创建立体视-配对
    /// </summary>
    public void OnCreateLTConnect()
    {
        DestoryItem();
        NGUITools.DestroyChildren(Container);
        LT_EnsureSession(LT_Sub_Connect);

        lt_connect_config.SetSpace(4, Screen.width, Screen.height);
        LT_ConnectConfig config = lt_connect_config;

        GameObject tempchild = null;

        // Fills values i/2+1 so every id appears in exactly two cells. For 6 cells this gives
        // 1,1,2,2,3,3, which is then shuffled by sorting on random GUIDs.
        int[] tempint = new int[config.Vertical_Numbers* config.Horizontal_Numbers];
        // Left count drops by 2 per matched pair; reaching 0 means the board is cleared.
        _lt_connect_total = _lt_connect_left = tempint.Length;
        for (int i = 0; i < tempint.Length; i++) tempint[i] = i / 2 + 1;
        int[] orderArr = tempint.OrderBy(x => System.Guid.NewGuid()).ToArray();

        int[] arrid = new int[orderArr.Length / 2];
        tempchild = NGUITools.AddChild(Container.gameObject,PoolManager.Pools["Graph_Group1"].prefabs["LT_Connect_Parent"].gameObject);
        tempchild.GetComponent<UITexture>().mainTexture = Resources.Load("texture/LT_Connect/bg/"+"6") as Texture;
        for (int i = 0; i < config.Vertical_Numbers; i++)
        {
            for (int j = 0; j < config.Horizontal_Numbers; j++)
            {
                GameObject tobj = NGUITools.AddChild(tempchild.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["ThreeD_LT_Connect_Item"].gameObject);
                ThreeD_LT_Connect_Item item = tobj.GetComponent<ThreeD_LT_Connect_Item>();
                int id = orderArr[i * config.Horizontal_Numbers + j];
                tobj.GetComponent<BoxCollider>().size = new Vector3(config.SpWidth, config.SpWidth, 0);
                UIEventListener.Get(tobj).onClick = ChooseConnect;

                // XOR toggle per id: the first time id 3 is seen arrid[2] becomes 3 (non-zero,
                // texture variant 1); the second time 3^3 gives 0 (variant 0). Each pair therefore
                // gets one cell of each variant.
                arrid[id - 1] ^= id;

                if (arrid[id - 1] == 0)
                {
                    item.SetTex(config.SpWidth, 0, id, i * config.Horizontal_Numbers + j, config.NowPictureIndex);
                    Debug.Log("第二次出现:" + id);
                }
                else
                {
                    item.SetTex(config.SpWidth, 1, id, i * config.Horizontal_Numbers + j, config.NowPictureIndex);
                    Debug.Log("第一次出现:" + id);
                }

                // Centres the grid on the parent. With 4 columns, column 0 sits at -1.5 spaces and
                // column 3 at +1.5; rows count downward from the top.
                tobj.transform.localPosition = new Vector3((j - (config.Horizontal_Numbers - 1) / 2.0f) * config.Horizontal_Space,
                                                           ((config.Vertical_Numbers - 1) / 2.0f - i) * config.Vertical_Space,
                                                           0);
                // The index passed to SetTex is i*H+j, the same position the cell takes here when
                // the list starts empty. ChooseConnect relies on that to find cells by _index.
                Graph_list.Add(tobj);
            }
        }
    }
    /// <summary>
    /// 开始立体视--配对 游戏
    /// </summary>
    public void OnLT_ConnectStartTrain()
    {  
        OnLTConnectNextTrain();
        LastChooseId = -1;
        LastChooseIndex = -1;
    }
    int LastChooseId = -1;
    int LastChooseIndex = -1;
    /// <summary>
    /// 立体视--配对--选择
    /// </summary>
    /// <param name="obj"></param>
    public void ChooseConnect(GameObject obj)
    {
        ThreeD_LT_Connect_Item item = obj.GetComponent<ThreeD_LT_Connect_Item>();
        int thisid = item._id;
        
        // First pick of a pair: it counts as a correct click and the cell blinks with a ping-pong
        // alpha tween until the second pick.
        if (LastChooseIndex == -1)
        {
            LT_AddClick(true);
            TweenAlpha temptween = TweenAlpha.Begin(obj, 0.1f, 0, 0);
            temptween.style = UITweener.Style.PingPong;
        }
        else
        {
            // A match needs a different cell with the same id. Clicking the same cell again falls
            // to the else branch and counts as a wrong click.
            if (LastChooseIndex != item._index && LastChooseId == thisid)//与上次选择的不一样 并且与他的id相同
            {
                LT_AddClick(true);
                NGUITools.Destroy(Graph_list[LastChooseIndex]);
                NGUITools.Destroy(Graph_list[item._index]);
                _lt_connect_left -= 2;
                // Board cleared: a round is counted and a fresh board is built. On the third round
                // LT_RoundDone reports and starts a new session.
                if (_lt_connect_left <= 0)
                {
                    LT_RoundDone(LT_Sub_Connect, LT_Round_Target);
                    OnLT_ConnectStartTrain();
                }
                Debug.Log("LastChooseId: " + LastChooseId + "thisid: " + thisid);
            }
            else
            {
                LT_AddClick(false);
                // Wrong second pick: stops the first cell's blink and restores full alpha so it no
                // longer looks selected.
                TweenAlpha tween = Graph_list[LastChooseIndex].GetComponent<TweenAlpha>();
                if (tween != null)
                {
                    tween.enabled = false;
                    tween.GetComponent<UIWidget>().alpha = 1;
                }
            }
            // After any second pick the selection is cleared, so the next click starts a new pair.
            LastChooseId = -1;
            LastChooseIndex = -1;
            return;
        }
        LastChooseId = thisid;
        LastChooseIndex = item._index;
    }
    #endregion 

    #region 立体视 -- ddp
    /// <summary>
    /// 选择成功针
    /// </summary>
    public void OnSuccess()
    {
        // A DDP success counts one round and reports full completion, which ends the session. The
        // rebuild after the dialog opens a new one through LT_EnsureSession.
        if (_lt_started)
        {
            _lt_rounds++;
            LT_Report(1);
        }
        MessageDlg.ShowMessage("训练完成", OnLT_DDPRestart);
    }

    private void OnLT_DDPRestart()
    {
        CreateLTDDP();
    }

    /// <summary>
    /// 选择失败的回调
    /// </summary>
    public void OnFailed()
    {
        // Offers OnQuit or CreateLTDDP as the two dialog outcomes. No report is made here; a quit
        // reports through OnQuit.
        MessageDlg.ShowMessage("游戏失败是否重新开始?", OnQuit, CreateLTDDP);
    }

    /// <summary>
    /// 创建立体视-- DDP
    /// </summary>
    public void CreateLTDDP()
    {
        DestoryItem();
        LT_EnsureSession(LT_Sub_DDP);
        GameObject tempobj = NGUITools.AddChild(Container.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["LT_DDPCanvas"].gameObject);
        Graph_list.Add(tempobj);
        LT_DDPLogic logic_ddp = tempobj.AddComponent<LT_DDPLogic>();

        GameObject objframe = tempobj.transform.Find("frame").gameObject;
        GameObject objchild = tempobj.transform.Find("child").gameObject;

        // Also re-reads the screen size, so spacing follows the current resolution on every
        // rebuild.
        lt_ddp_config.SetSpace(8, 7, Screen.width, Screen.height);
        LT_DDP_Config config = lt_ddp_config;

        int totalCount = config.Vertical_Numbers * config.Horizontal_Numbers;
        int[] numarr = new int[totalCount];   
        int filledCount = 0;
        // 随机生成 1-3 或 0，保证至少 9 个非 0
        for (int i = 0; i < totalCount; i++)
        {
            int row = i / config.Horizontal_Numbers;
            int col = i % config.Horizontal_Numbers;

            // 随机“是否生成”
            if (Random.Range(0, 100) < 55)
            {
                int n = Random.Range(1, 4);
                if (col >= 2 && numarr[i - 1] == n && numarr[i - 2] == n) n = (n % 3) + 1;
                if (row >= 2 && numarr[i - config.Horizontal_Numbers] == n && numarr[i - 2 * config.Horizontal_Numbers] == n)
                    n = (n % 3) + 1;
                numarr[i] = n;
                filledCount++;
            }
        }
        // If too few cells were filled, the first nine cells are overwritten with
        // 1,2,3,1,2,3,1,2,3. The loop also stops at the grid size for grids smaller than nine
        // cells.
        if (filledCount < 9)
        {
            // 兜底：至少放 9 个 1~3
            for (int i = 0; i < 9 && i < totalCount; i++)
                numarr[i] = (i % 3) + 1;
        }
        for (int i = 0; i < config.Vertical_Numbers; i++)
        {
            for (int j = 0; j < config.Horizontal_Numbers; j++)
            {
                GameObject tobjframe = NGUITools.AddChild(objframe, PoolManager.Pools["Graph_Group1"].prefabs["LT_DDPFrameItem"].gameObject);
                GameObject tobj = NGUITools.AddChild(objchild, PoolManager.Pools["Graph_Group1"].prefabs["LT_DDPItem"].gameObject);
                UISprite tempchild = tobj.GetComponent<UISprite>();
                tobj.GetComponent<LT_DDPItem>().SetSprite(i * config.Horizontal_Numbers + j, numarr[i * config.Horizontal_Numbers + j]);
                tempchild.width = config.SpWidth + 10;
                
                // The frame is sized by the horizontal-to-vertical spacing ratio so frames follow
                // the cell pitch. Items sit at the same position as their frame, in a separate
                // layer.
                tobjframe.GetComponent<UISprite>().width = Mathf.RoundToInt(config.SpWidth * (config.Horizontal_Space / config.Vertical_Space));
                tobjframe.GetComponent<UISprite>().height = config.SpWidth;

                tobjframe.transform.localPosition = new Vector3((j - (config.Horizontal_Numbers - 1) / 2.0f) * config.Horizontal_Space,((config.Vertical_Numbers - 1) / 2.0f - i) * config.Vertical_Space,0);
                tobj.transform.localPosition = new Vector3((j - (config.Horizontal_Numbers - 1) / 2.0f) * config.Horizontal_Space, ((config.Vertical_Numbers - 1) / 2.0f - i) * config.Vertical_Space, 0);
                
                UIEventListener.Get(tobj).onClick = logic_ddp.OnClickItem;
            }
        }
        // Hands the numbers and callbacks to the logic component. LT_DDPClick feeds each click
        // into the shared click and correct counters.
        logic_ddp.Init(config, numarr, OnSuccess, OnFailed, LT_DDPClick);
    }
    #endregion 

    #region 立体视 -- 拼图
    public void Create_LT_PingTu()
    {
        DestoryItem();
        LT_EnsureSession(LT_Sub_PingTu);
        GameObject tempobj = NGUITools.AddChild(Container.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["LT_PingTuItem"].gameObject);

        // Holds at most four textures, taken in child order from TextureGroup, for the PingTu
        // config.
        UITexture[] tarr = new UITexture[4];
        Transform tGroup = tempobj.transform.Find("TextureGroup");
        for (int i = 0; i < tGroup.childCount; i++) tarr[i] = tGroup.GetChild(i).GetComponent<UITexture>();

        Graph_list.Add(tempobj);
        lt_pingtu_config.Init(tarr);
        OnLT_PingTuNextTrain(tempobj);
    }

    private void OnLT_PingTu_Success()
    {
        // The target is 1, so each finished page reports and starts a new session, then a new page
        // is dealt on the same object.
        LT_RoundDone(LT_Sub_PingTu, 1);// 每页算一个完整回合
        OnLT_PingTuNextTrain(Graph_list[0].gameObject);
    }

    private void OnLT_PingTuReset()
    {
        // Nothing is built yet (reset pressed before any page), so there is no object to refresh.
        if (Graph_list.Count <= 0) return;
        OnLT_PingTuNextTrain(Graph_list[0].gameObject);
    }

    private void OnLT_PingTuNextTrain(GameObject item)
    {
        // Shuffles picture numbers 1 to 20 and picks one of the first four slots. That slot's
        // number is shown by the config, and the logic gets the full order plus the slot index.
        int[] temparr = Enumerable.Range(1, 20).ToArray();
        int[] orderArr = temparr.OrderBy(x => System.Guid.NewGuid()).ToArray();

        int index = Random.Range(0, 4);

        // The logic component is reused across pages on the same object, and added only the first
        // time.
        LT_PingTuLogic _logic = item.GetComponent<LT_PingTuLogic>();
        if (_logic == null)
            _logic = item.AddComponent<LT_PingTuLogic>();

        lt_pingtu_config.SetRandowTexture(orderArr[index]);
        _logic.Init(orderArr, index, OnLT_PingTu_Success, LT_PingTuClick);
    }
    #endregion


    #region ==================== 立体视 -- 指标上报 ====================
    // 立体视 DDP 按钮点击（对/错）
    private void LT_DDPClick(bool correct)
    {
        LT_AddClick(correct);
    }

    // 立体视 拼图按钮点击（对/错）
    private void LT_PingTuClick(bool correct)
    {
        LT_AddClick(correct);
    }

    /// <summary>
    /// Covers destruction without OnQuit. After OnQuit has reported, _lt_started is false and this
    /// does nothing.
    /// </summary>
    private void OnDestroy()
    {
        if (_lt_started)
        {
            if (_lt_clicks > 0 || _lt_rounds > 0) LT_Report(LT_ExitCompletion());
        }
    }

    private void LT_StartSession(string sub)
    {
        _lt_sub       = sub;
        _lt_started   = true;
        _lt_starttime = Time.realtimeSinceStartup;
        _lt_clicks    = 0;
        _lt_correct   = 0;
        _lt_rounds    = 0;
    }

    /// <summary>
    /// Only starts a session when none is running, so switching modes mid-session keeps the counts
    /// and _lt_sub of the session already open.
    /// </summary>
    private void LT_EnsureSession(string sub)
    {
        if (!_lt_started) LT_StartSession(sub);
    }

    private void LT_AddClick(bool correct)
    {
        if (!_lt_started) return;
        _lt_clicks++;
        if (correct) _lt_correct++;
    }

    /// <summary>
    /// Counts a round for the running session; on reaching the target it reports 100%, shows the
    /// completion dialog and immediately opens a new session for the same sub-game.
    /// </summary>
    private void LT_RoundDone(string sub, int target)
    {
        if (!_lt_started) return;
        _lt_rounds++;
        if (_lt_rounds >= target)
        {
            LT_Report(1);
            MessageDlg.ShowMessage("训练完成", (MessageDlg.OnEnterHandler)null);
            LT_StartSession(sub);
        }
    }

    private void LT_Report(float completion)
    {
        if (!_lt_started) return;
        // Cleared first, so this session cannot be reported twice.
        _lt_started = false;

        float duration = Time.realtimeSinceStartup - _lt_starttime;
        if (duration < 0) duration = 0;
        if (completion < 0) completion = 0f;
        if (completion > 1) completion = 1f;

        // Accuracy is correct over total clicks, e.g. 8 of 10 gives 0.8; it is 0 with no clicks,
        // avoiding a divide by zero.
        float accuracy = _lt_clicks > 0 ? (float)_lt_correct / _lt_clicks : 0f;
        TrainCollect.Report(LT_Category, _lt_sub, _lt_clicks, duration, accuracy, completion);
    }

    // 立体视退出时按子类估算完成率
    private float LT_ExitCompletion()
    {
        switch ((Globe.Train3D_LT_Type)_trainIndex)
        {
            case Globe.Train3D_LT_Type.LT_Connect:
                // Connect completion adds the cleared share of the current board to finished
                // rounds. With 1 round done and 12 of 16 cells left, part is 0.25 and (1+0.25)/3 ≈
                // 0.42.
                float part = 0f;
                if (_lt_connect_total > 0)
                    part = 1f - (float)_lt_connect_left / _lt_connect_total;
                return Mathf.Clamp01((_lt_rounds + part) / LT_Round_Target);
            case Globe.Train3D_LT_Type.LT_DDP:
                // DDP 无固定目标，用当前完成比例
                if (Graph_list.Count > 0 && Graph_list[0] != null)
                {
                    LT_DDPLogic ddp = Graph_list[0].transform.GetComponent<LT_DDPLogic>();
                    if (ddp != null) return ddp.GetProgress();
                }
                return 0f;
            case Globe.Train3D_LT_Type.LT_PingTu:
                // PingTu uses finished pages clamped to 0..1 against its one-page target.
                return Mathf.Clamp01(_lt_rounds / 1f);
        }
        return 0f;
    }
    #endregion
}
