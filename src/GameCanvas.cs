/*
 * Hosts one mini-game at a time. StartGame takes a GameType, sets up the shared settings panel or
 * hides it, then builds the game by instantiating a pooled parent prefab under Container. Most
 * games have a config object that fills that parent, and the panel's progress-over callback is
 * routed back to that config, usually to OnPassTime or OnFailed. Each build step calls DestoryItem
 * first and then records the new parent in Graph_list, and the next/retry handlers rebuild the
 * same game the same way. Init must run before StartGame because it resolves Container and the
 * panel; OnQuit clears every config and destroys the canvas.
 */
using UnityEngine;

/// <summary>
/// Container, Graph_list and DestoryItem are not declared in this class, so they come from
/// BaseCanvas.
/// </summary>
public class GameCanvas : BaseCanvas
{
    private GameSettingItem gamesettingitem;
    private Transform _FullScreenCanvas;

    private GameSevenBoardConfig game_sevenboard_config;
    private GameOneLineConfig game_oneline_config;
    private GameSixEdgeConfig game_sixedge_config;
    private GameChJumpChessConfig gamechjumpchessconfig;
    private GameVirusConfig gamevirusconfig;
    private GameClearStarConfig gameclearstarconfig;

    /// <summary>
    /// These configs are built inline, so each one exists before StartGame or OnQuit touches it;
    /// OnQuit calls Clear on every field in this group.
    /// </summary>
    private GamePTConfig game_pt_config = new GamePTConfig();
    private GameXuanZhuanConfig game_xz_config = new GameXuanZhuanConfig();
    /// <summary>
    /// Named for xtds but holds a GameTPDSConfig; the xt flow (CreateGameXunTuDaShi) builds it into
    /// the GameTPDSParent prefab, and game_tpds_config below is the mirror case.
    /// </summary>
    private GameTPDSConfig game_xtds_config = new GameTPDSConfig();
    private GameXTDSConfig game_tpds_config = new GameXTDSConfig();
    private GameHXCPConfig game_hxcp_config = new GameHXCPConfig();
    private GameSCDSConfig game_scds_config = new GameSCDSConfig();
    private GameSZLRConfig game_szlr_config = new GameSZLRConfig();
    private GameJYDSConfig game_jyds_config = new GameJYDSConfig();
    private GameSDConfig game_sd_config = new GameSDConfig();
    private GameLianJieConfig game_lj_config = new GameLianJieConfig();
    private GameZhuaZiMuConfig game_zhuazimu_config = new GameZhuaZiMuConfig();
    private GamePandaNumConfig game_pandanum_config = new GamePandaNumConfig();
    private GameBlackWhiteConfig game_blackwhite_config = new GameBlackWhiteConfig();
    private GamePathConfig game_path_config = new GamePathConfig();
    private GameCatchBrotherConfig game_catchbrother_config = new GameCatchBrotherConfig();
    private GameGuessCupConfig game_guesscup_config = new GameGuessCupConfig();
    private GameFindDiffConfig game_finddiff_config = new GameFindDiffConfig();
    private GameHuaRongDaoConfig game_huarongdao_config = new GameHuaRongDaoConfig();
    private GameCleanNumberConfig game_cleannumber_config = new GameCleanNumberConfig();
    private GameJumpChessConfig game_jumpchess_config = new GameJumpChessConfig();

    /// <summary>
    /// Children are looked up by exact name; if Container, GameSettingItem or CloseBtn is absent,
    /// Find returns null and the chained call throws. UIEventListener's onClick passes the clicked
    /// GameObject, so the close button binds to the OnQuit(GameObject) overload.
    /// </summary>
    public override void Init()
    {
        Container = transform.Find("Container");
        gamesettingitem = transform.Find("GameSettingItem").GetComponent<GameSettingItem>();
        UIEventListener.Get(transform.Find("CloseBtn").gameObject).onClick = OnQuit;
    }

    private void Start()
    {
    }

    /// <summary>
    /// In each case the settings panel is prepared before the game is built, so the config's
    /// CreateTex can receive an already set-up gamesettingitem. The first argument wires the
    /// panel's progress-over callback to this game. A GameType with no case leaves the canvas
    /// unchanged.
    /// </summary>
    public void StartGame(GameType gtype)
    {
        switch (gtype)
        {
            case GameType.pt:
                gamesettingitem.CreatePingTu(OnPTProgressOver);
                CreateGamePt();
                break;
            case GameType.xz:
                gamesettingitem.CreateXuanZhuan(OnXZProgressOver);
                CreateGameXuanZhuan();
                break;
            case GameType.tpds:
                gamesettingitem.CreateTPDS(OnTPDSProgressOver);
                CreateGameTpds();
                break;
            case GameType.xt:
                gamesettingitem.CreateXTDS(OnXTProgressOver);
                CreateGameXunTuDaShi();
                break;
            case GameType.hx:
                gamesettingitem.CreateHXCP(HXProgressOver);
                CreateGameHuoXingChaoPiao();
                break;
            case GameType.sc:
                gamesettingitem.CreateSCDS(OnSCProgressOver);
                CreateGameSeCaiDaShi();
                break;
            case GameType.szlr:
                gamesettingitem.CreateSZLR(OnSZProgressOver);
                CreateGameShuZiLieRen();
                break;
            case GameType.jy:
                gamesettingitem.CreateJYDS(OnJYProgressOver);
                CreateGameJiYiDaShi();
                break;
            case GameType.sd:
                gamesettingitem.CreateShuDu(OnShuduProgressOver);
                CreateGameShudu();
                break;
            case GameType.lj:
                gamesettingitem.Createlianjie(OnLjProgressOver);
                CreateGameLianjie();
                break;
            case GameType.pandanum:
                gamesettingitem.CreatePandaNumer(OnPandaNumProgressOver);
                CreateGamePandaNum();
                break;
            // ballnum, brother, finddiff, numhrd and zm hand the panel both a progress callback
            // and the config's CreateInnerCompont; guesscup and path hand over only
            // CreateInnerCompont, so no progress callback reaches those two configs.
            case GameType.ballnum:
                gamesettingitem.CreateNumberBall(OnCleanNumProgressOver, game_cleannumber_config.CreateInnerCompont);
                CreateCleanNum();
                break;
            // blackwhitechess and jumpchess pass a tip callback instead, which shows a TrainText
            // hint rather than notifying the config.
            case GameType.blackwhitechess:
                gamesettingitem.CreateBlackWhiteChess(OnBlackWhiteChessTrainTip);
                CreateGameBlackWhiteChess();
                break;
            case GameType.brother:
                gamesettingitem.CreateBrother(OnBrotherProgressOver, game_catchbrother_config.CreateInnerCompont);
                CreateBrother();
                break;
            case GameType.finddiff:
                gamesettingitem.CreateFindDif(OnFindDiffProgressOver, game_finddiff_config.CreateInnerCompont);
                CreateFindDiff();
                break;
            case GameType.guesscup:
                gamesettingitem.CreateGuessCup(game_guesscup_config.CreateInnerCompont);
                CreateGuessCup();
                break;
            case GameType.jumpchess:
                gamesettingitem.CreateJumpChess(OnJumpChessTrainTip);
                CreateJumpChess();
                break;
            case GameType.numhrd:
                gamesettingitem.CreateNumberHRD(OnNumberHRDProgressOver, game_huarongdao_config.CreateInnerCompont);
                CreateNumberHRD();
                break;
            case GameType.path:
                gamesettingitem.CreatePath(game_path_config.CreateInnerCompont);
                CreatePath();
                break;
            case GameType.zm:
                gamesettingitem.CreateFindZiMu(OnGetZiMuProgressOver, game_zhuazimu_config.CreateInnerCompont);
                CreateGameGetZiMu();
                break;
            // The six cases from here hide the settings panel and only instantiate a prefab; no
            // config method is called for them.
            case GameType.zgtq:
                gamesettingitem.gameObject.SetActive(false);
                CreateGameZGTQ();
                break;
            case GameType.qqb:
                gamesettingitem.gameObject.SetActive(false);
                CreateGameQQB();
                break;
            case GameType.ljpt:
                gamesettingitem.gameObject.SetActive(false);
                CreateGameSixEdgePingTu();
                break;
            case GameType.xxl:
                gamesettingitem.gameObject.SetActive(false);
                CreateGameClearStar();
                break;
            case GameType.czyx:
                gamesettingitem.gameObject.SetActive(false);
                CreateOneLine();
                break;
            case GameType.bdzz:
                gamesettingitem.gameObject.SetActive(false);
                CreateVirusWar();
                break;
        }
    }

    /// <summary>
    /// Entry point for callers with no clicked object; the GameObject argument is not read by the
    /// overload.
    /// </summary>
    public void OnQuit()
    {
        OnQuit(null);
    }

    /// <summary>
    /// Teardown order: keyboard delegates are cleared, then every config, then DestoryItem runs,
    /// then the canvas object itself is destroyed. UnloadUnusedAssets is called last, after the
    /// references held here have been released.
    /// </summary>
    public void OnQuit(GameObject obj)
    {
        OnKeyBoardToggle._instance.ClearDelege();
        //清除数据
        game_pt_config.Clear();
        game_xz_config.Clear();
        game_xtds_config.Clear();
        game_tpds_config.Clear();
        game_hxcp_config.Clear();
        game_scds_config.Clear();
        game_szlr_config.Clear();
        game_jyds_config.Clear();
        game_sd_config.Clear();
        game_lj_config.Clear();
        game_pandanum_config.Clear();
        game_cleannumber_config.Clear();
        game_path_config.Clear();
        game_finddiff_config.Clear();
        game_guesscup_config.Clear();
        game_huarongdao_config.Clear();
        game_jumpchess_config.Clear();
        game_blackwhite_config.Clear();
        game_catchbrother_config.Clear();
        game_zhuazimu_config.Clear();
        DestoryItem();
        NGUITools.Destroy(gameObject);
        Resources.UnloadUnusedAssets();
    }

    private void OnBlackWhiteChessTrainTip()
    {
        // Wired in StartGame as the black-white chess panel callback; it shows the hbq tip.
        TrainText._instance.ShowText(Globe.TipType.hbq);
    }

    /// <summary>
    /// Same build shape as the other Create methods: DestoryItem runs before the new parent exists,
    /// NGUITools.AddChild instantiates the pooled prefab as a child of Container, the config fills
    /// it, and the parent joins Graph_list. This config is filled through Init rather than
    /// CreateTex.
    /// </summary>
    private void CreateGameBlackWhiteChess()
    {
        DestoryItem();
        GameObject parent = NGUITools.AddChild(Container.gameObject,
            PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["BlackWhiteChessParent"].gameObject);
        game_blackwhite_config.Init(parent.transform);
        Graph_list.Add(parent);
    }

    /// <summary>
    /// The zimu config receives the settings panel but not this canvas, unlike the GamePool-based
    /// games below.
    /// </summary>
    private void CreateGameGetZiMu()
    {
        DestoryItem();
        GameObject parent = NGUITools.AddChild(Container.gameObject,
            PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["GameZiMuParent"].gameObject);
        game_zhuazimu_config.CreateTex(parent.transform, gamesettingitem);
        Graph_list.Add(parent);
    }

    private void OnGetZiMuProgressOver()
    {
        game_zhuazimu_config.OnPassTime();
    }

    private void OnPandaNumProgressOver()
    {
        game_pandanum_config.OnPassTime();
    }

    private void CreateGamePandaNum()
    {
        DestoryItem();
        // Pool and prefab are looked up by string in PoolManager, so a name missing from the
        // GamePool registry fails at this lookup, before anything is added.
        GameObject parent = NGUITools.AddChild(Container.gameObject,
            PathologicalGames.PoolManager.Pools["GamePool"].prefabs["GamePandaNumParent"].gameObject);
        game_pandanum_config.CreateTex(parent.transform, gamesettingitem, this);
        Graph_list.Add(parent);

    }

    private void OnPathProgressOver()
    {
    }

    private void CreatePath()
    {
        DestoryItem();
        GameObject parent = NGUITools.AddChild(Container.gameObject,
            PathologicalGames.PoolManager.Pools["GamePool"].prefabs["GamePathParent"].gameObject);
        // The path config receives this canvas but no settings panel, matching StartGame, where
        // the path case passes no progress callback.
        game_path_config.CreateTex(parent.transform, this);
        Graph_list.Add(parent);
    }

    private void OnFindDiffProgressOver()
    {
        game_finddiff_config.OnPassTime();
    }

    private void CreateFindDiff()
    {
        DestoryItem();
        GameObject parent = NGUITools.AddChild(Container.gameObject,
            PathologicalGames.PoolManager.Pools["GamePool"].prefabs["GameFindDiffParent"].gameObject);
        game_finddiff_config.CreateTex(parent.transform, gamesettingitem, this);
        Graph_list.Add(parent);
    }

    private void OnBrotherProgressOver()
    {
        game_catchbrother_config.OnPassTime();
    }

    private void CreateBrother()
    {
        DestoryItem();
        GameObject parent = NGUITools.AddChild(Container.gameObject,
            PathologicalGames.PoolManager.Pools["GamePool"].prefabs["GameCatchBrotherParent"].gameObject);
        game_catchbrother_config.CreateTex(parent.transform, gamesettingitem, this);
        Graph_list.Add(parent);

    }

    private void OnNumberHRDProgressOver()
    {
        game_huarongdao_config.OnPassTime();
    }

    private void CreateNumberHRD()
    {
        DestoryItem();
        GameObject parent = NGUITools.AddChild(Container.gameObject,
            PathologicalGames.PoolManager.Pools["GamePool"].prefabs["GameHuaRongDaoParent"].gameObject);
        // The parent GameObject itself is passed here, not its transform; CreateCleanNum and
        // CreateGamePt do the same.
        game_huarongdao_config.CreateTex(parent, gamesettingitem);
        Graph_list.Add(parent);
    }

    private void OnCleanNumProgressOver()
    {
        game_cleannumber_config.OnPassTime();
    }

    private void CreateCleanNum()
    {
        DestoryItem();
        GameObject parent = NGUITools.AddChild(Container.gameObject,
            PathologicalGames.PoolManager.Pools["GamePool"].prefabs["GameCleanNumberParent"].gameObject);
        game_cleannumber_config.CreateTex(parent, gamesettingitem, this);
        Graph_list.Add(parent);
    }

    private void CreateJumpChess()
    {
        DestoryItem();
        GameObject parent = NGUITools.AddChild(Container.gameObject,
            PathologicalGames.PoolManager.Pools["GamePool"].prefabs["GameJumpChessParent"].gameObject);
        game_jumpchess_config.CreateTex(parent.transform, this);
        Graph_list.Add(parent);
    }

    private void OnJumpChessTrainTip()
    {
        // Wired in StartGame as the jump chess panel callback; it shows the ttq tip.
        TrainText._instance.ShowText(Globe.TipType.ttq);
    }

    private void CreateGuessCup()
    {
        DestoryItem();
        GameObject parent = NGUITools.AddChild(Container.gameObject,
            PathologicalGames.PoolManager.Pools["GamePool"].prefabs["GameGuessCupParent"].gameObject);
        game_guesscup_config.CreateTex(parent.transform, this);
        Graph_list.Add(parent);
    }

    /// <summary>
    /// For pt, xz and tpds the progress-over callback calls OnFailed; the other timed games call
    /// OnPassTime instead.
    /// </summary>
    private void OnPTProgressOver()
    {
        game_pt_config.OnFailed();
    }

    private void ReStartTrain()
    {
        gamesettingitem.InitProgress();
        game_pt_config.CreateTex(Graph_list[0], gamesettingitem);
    }

    /// <summary>
    /// A new random picture is chosen and Init runs before CreateTex, so the config builds the
    /// jigsaw from the freshly chosen picture.
    /// </summary>
    private void CreateGamePt()
    {
        DestoryItem();
        GameObject parent = NGUITools.AddChild(Container.gameObject, PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["GamePingtuParent"].gameObject);
        game_pt_config.GenRandomPicture();
        game_pt_config.Init();
        game_pt_config.CreateTex(parent, gamesettingitem);
        Graph_list.Add(parent);
    }

    private void OnXZProgressOver()
    {
        game_xz_config.OnFailed();
    }

    private void CreateGameXuanZhuan()
    {
        DestoryItem();
        GameObject parent = NGUITools.AddChild(Container.gameObject, PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["GameXuanZhuanParent"].gameObject);
        game_xz_config.GenRandomPicture();
        game_xz_config.CreateTex(parent, gamesettingitem, this);
        Graph_list.Add(parent);
    }

    /// <summary>
    /// Public so outside code can report that a rotation finished; success is declared only when
    /// isOrganize returns true, otherwise nothing happens and play continues.
    /// </summary>
    public void OverRotation()
    {
        if (game_xz_config.isOrganize())
        {
            game_xz_config.OnSuccess();
        }
    }

    private void CreateGameXunTuDaShi()
    {
        DestoryItem();
        GameObject parent = NGUITools.AddChild(Container.gameObject, PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["GameTPDSParent"].gameObject);
        // OnNextXTDSClick is handed over as the next-round callback; it resets progress and calls
        // back into this method, so each round goes through the same DestoryItem and rebuild path.
        game_xtds_config.CreateTex(parent, gamesettingitem, this, OnNextXTDSClick);
        Graph_list.Add(parent);
    }

    private void OnXTProgressOver()
    {
        game_xtds_config.OnPassTime();
    }


    private void OnNextXTDSClick(GameObject obj)
    {
        gamesettingitem.InitProgress();
        CreateGameXunTuDaShi();
    }

    /// <summary>
    /// Confirm handler passed to CreateTex in CreateGameTpds. Until FlowState reaches flowthree,
    /// each click is forwarded to ClickEnuser; at flowthree the same click resets progress and
    /// rebuilds the game, so one button both confirms and starts the next round.
    /// </summary>
    private void OnClickTPDSEnusre()
    {
        if (game_tpds_config.FlowState != XTFLOW.flowthree)
        {
            game_tpds_config.ClickEnuser();
        }
        else
        {
            gamesettingitem.InitProgress();
            CreateGameTpds();
        }
    }

    /// <summary>
    /// Progress is reset before OnFailed here, unlike the other progress-over handlers, which only
    /// notify their config.
    /// </summary>
    private void OnTPDSProgressOver()
    {
        gamesettingitem.InitProgress();
        game_tpds_config.OnFailed();
    }


    /// <summary>
    /// Init runs on every build, including rebuilds from OnClickTPDSEnusre, and it runs before the
    /// parent is created and before CreateTex receives it.
    /// </summary>
    private void CreateGameTpds()
    {
        DestoryItem();
        game_tpds_config.Init();
        // Uses the GameXTDSParent prefab, matching the GameXTDSConfig type held by
        // game_tpds_config.
        GameObject parent = NGUITools.AddChild(Container.gameObject, PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["GameXTDSParent"].gameObject);
        game_tpds_config.CreateTex(parent.transform, OnClickTPDSEnusre, gamesettingitem);
        Graph_list.Add(parent);
    }


    private void CreateGameHuoXingChaoPiao()
    {
        DestoryItem();
        GameObject parent = NGUITools.AddChild(Container.gameObject, PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["GameHXParent"].gameObject);
        // The parent starts fully transparent and the tween below brings it to alpha 1 over 0.3
        // seconds with no delay, so every round, including those started by OnHXNextClick, fades
        // in.
        parent.GetComponent<UIWidget>().alpha = 0;
        game_hxcp_config.CreateTex(parent.transform, gamesettingitem, OnHXNextClick);
        Graph_list.Add(parent);
        TweenAlpha.Begin(parent, 0.3f, 1, 0);
    }

    private void HXProgressOver()
    {
        game_hxcp_config.OnPassTime();
    }

    /// <summary>
    /// Progress is reset first and the game rebuilt second, the same order as OnNextXTDSClick.
    /// </summary>
    private void OnHXNextClick(GameObject obj)
    {
        gamesettingitem.InitProgress();
        CreateGameHuoXingChaoPiao();
    }

    private void CreateGameSeCaiDaShi()
    {
        DestoryItem();
        GameObject parent = NGUITools.AddChild(Container.gameObject, PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["GameSeCaiParent"].gameObject);
        // The scds config receives both the panel and this canvas.
        game_scds_config.CreateTex(parent.transform, gamesettingitem, this);
        Graph_list.Add(parent);
    }

    private void OnSCProgressOver()
    {
        game_scds_config.OnPassTime();
    }

    private void OnSZProgressOver()
    {
        game_szlr_config.OnPassTime();
    }

    private void CreateGameShuZiLieRen()
    {
        DestoryItem();
        GameObject paren = NGUITools.AddChild(Container.gameObject, PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["GameShuZIParent"].gameObject);
        // Only the transform and the settings panel are passed; this canvas is not.
        game_szlr_config.CreateTex(paren.transform, gamesettingitem);
        Graph_list.Add(paren);
    }

    private void CreateGameJiYiDaShi()
    {
        DestoryItem();
        GameObject paren = NGUITools.AddChild(Container.gameObject, PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["GameJiYiParent"].gameObject);
        game_jyds_config.CreateTex(paren.transform, gamesettingitem);
        Graph_list.Add(paren);
    }

    private void OnJYProgressOver()
    {
        game_jyds_config.OnPassTime();
    }

    /// <summary>
    /// This fade covers the whole Container, not just the new parent: alpha is zeroed before
    /// teardown so nothing under Container is visible during the swap, and it is then tweened back
    /// to 1 over 0.3 seconds.
    /// </summary>
    private void CreateGameShudu()
    {
        Container.GetComponent<UIWidget>().alpha = 0;
        DestoryItem();
        GameObject paren = NGUITools.AddChild(Container.gameObject, PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["GameShuDuParent"].gameObject);
        // OnRetrain is handed over as the retry callback, so a retry rebuilds through this same
        // method, fade included.
        game_sd_config.CreateTex(paren, gamesettingitem, OnRetrain);
        Graph_list.Add(paren);
        TweenAlpha.Begin(Container.gameObject, 0.3f, 1, 0);
    }

    /// <summary>
    /// The game is rebuilt first and progress is reset afterwards, the reverse of the order in the
    /// xt and hx next-round handlers.
    /// </summary>
    private void OnRetrain(GameObject obj)
    {
        CreateGameShudu();
        gamesettingitem.InitProgress();
    }

    private void OnShuduProgressOver()
    {
        game_sd_config.OnPassTime();
    }

    private void CreateGameLianjie()
    {
        DestoryItem();
        GameObject paren = NGUITools.AddChild(Container.gameObject, PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["GameLianJieParent"].gameObject);
        // The lianjie config receives the transform and the panel only; OnLjProgressOver is what
        // StartGame wired to the panel.
        game_lj_config.CreateTex(paren.transform, gamesettingitem);
        Graph_list.Add(paren);
    }

    void OnLjProgressOver()
    {
        game_lj_config.OnPassTime();
    }

    /// <summary>
    /// These builders serve the StartGame cases that hide the panel. Each only instantiates a
    /// prefab from GamePool and records it, with no config or callback, so Graph_list and
    /// DestoryItem are this canvas's only links to it.
    /// </summary>
    private void CreateGameZGTQ()
    {
        DestoryItem();
        GameObject paren = NGUITools.AddChild(Container.gameObject, PathologicalGames.PoolManager.Pools["GamePool"].prefabs["ChJumpChessParent"].gameObject);
        Graph_list.Add(paren);
    }

    /// <summary>
    /// The same bare build as CreateGameZGTQ, using the GameSevenBoardParent prefab.
    /// </summary>
    void CreateGameQQB()
    {
        DestoryItem();
        GameObject paren = NGUITools.AddChild(Container.gameObject, PathologicalGames.PoolManager.Pools["GamePool"].prefabs["GameSevenBoardParent"].gameObject);
        Graph_list.Add(paren);
    }

    /// <summary>
    /// The same bare build, using the GameSixEdgeParent prefab.
    /// </summary>
    void CreateGameSixEdgePingTu()
    {
        DestoryItem();
        GameObject paren = NGUITools.AddChild(Container.gameObject, PathologicalGames.PoolManager.Pools["GamePool"].prefabs["GameSixEdgeParent"].gameObject);
        Graph_list.Add(paren);
    }

    /// <summary>
    /// The same bare build, using the GameClearStarParent prefab.
    /// </summary>
    void CreateGameClearStar()
    {
        DestoryItem();
        GameObject paren = NGUITools.AddChild(Container.gameObject, PathologicalGames.PoolManager.Pools["GamePool"].prefabs["GameClearStarParent"].gameObject);
        Graph_list.Add(paren);
    }

    /// <summary>
    /// The same bare build, using the GameOneLineParent prefab.
    /// </summary>
    void CreateOneLine()
    {
        DestoryItem();
        GameObject paren = NGUITools.AddChild(Container.gameObject, PathologicalGames.PoolManager.Pools["GamePool"].prefabs["GameOneLineParent"].gameObject);
        Graph_list.Add(paren);
    }

    /// <summary>
    /// The same bare build, using the GameVirusParent prefab.
    /// </summary>
    void CreateVirusWar()
    {
        DestoryItem();
        GameObject paren = NGUITools.AddChild(Container.gameObject, PathologicalGames.PoolManager.Pools["GamePool"].prefabs["GameVirusParent"].gameObject);
        Graph_list.Add(paren);
    }
}
