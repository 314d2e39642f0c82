/*
 * Builds and runs an NGUI instruction panel for a set of mini-games, including each game's
 * countdown bar. Each per-game setup method clears the previous callbacks and hides the panel. It
 * then adds a title, a label or button, and optionally a pooled progress slider or a custom
 * component to the grid, fades the panel in, and sizes the background to the grid. InitProgress
 * arms the timer from the AllTime that CreateProgress stored, so it must follow CreateProgress.
 * Update then counts CurrentTime down each frame and, at zero, calls _ProgressOver once; CutTime
 * lets game code take seconds off the running timer.
 */
using PathologicalGames;
using UnityEngine;

public class GameSettingItem : BaseSettingItem
{
    /// <summary>
    /// Background sprite whose height each setup method resizes to fit the grid content.
    /// </summary>
    private UISprite bg;
    /// <summary>
    /// Full countdown length in seconds, set by CreateProgress; Update divides by it to get the bar
    /// fraction.
    /// </summary>
    float AllTime = 0;//限定时间05.17
    /// <summary>
    /// Remaining seconds, reset to AllTime by InitProgress and lowered by Update and CutTime.
    /// CutTime clamps it at zero, but Update's last frame can leave it slightly negative.
    /// </summary>
    float CurrentTime = 0;//当前时间05.17
    /// <summary>
    /// While true, Update counts down; it turns false via StopProgress or right after _ProgressOver
    /// fires.
    /// </summary>
    public bool GameStart;//是否开始游戏
    /// <summary>
    /// Slider of the most recently added Progress_Item; Update sets it to CurrentTime / AllTime,
    /// running from 1 down to 0.
    /// </summary>
    UISlider TimeProgress;//时间进度条
    /// <summary>
    /// Optional callback that a setup method invokes with the grid, so a game can add its own
    /// widgets before the background is sized.
    /// </summary>
    public GameInnerCompont _gameinnercompont;//中间自定义组件
    /// <summary>
    /// Called from Update once the countdown reaches zero.
    /// </summary>
    public ProgressOver _ProgressOver;//时间完成
    /// <summary>
    /// Invoked by the rule button handler OnTrainTip.
    /// </summary>
    public TrainControl _TrainTip;//游戏提示
    /// <summary>
    /// Invoked by OnStartTrain and cleared by ClearDelage.
    /// </summary>
    public TrainControl _StartTrain;//游戏训练开始
    public UIPopupList poplist;
    public delegate void GameInnerCompont(UIRelativeGrid root);
    public delegate void ProgressOver();
    /// <summary>
    /// Starts the countdown from full. Call it after CreateProgress, because it copies AllTime and
    /// Update needs the slider to exist while GameStart is true.
    /// </summary>
    public void InitProgress()
    {
        CurrentTime = AllTime;

        GameStart = true;
        if(TimeProgress!=null)
        TimeProgress.value = 1;
    }
    /// <summary>
    /// Deducts penalty seconds from the running timer and clamps at zero. For example, with 5
    /// seconds left, CutTime(8) gives 0, and the next Update with GameStart true reports time over.
    /// </summary>
    public void CutTime(float t)
    {
        CurrentTime -= t;
        if(CurrentTime<0)
        {
            CurrentTime = 0;
        }
        
    }
    /// <summary>
    /// Pauses the countdown while CurrentTime keeps its value; InitProgress restarts it from full.
    /// </summary>
    public void StopProgress()
    {
        GameStart = false;
    }
    /// <summary>
    /// Caches the grid and background from fixed child paths, which every layout method depends on,
    /// so the hierarchy must contain bg/grid.
    /// </summary>
    void Awake()
    {
        grid = transform.Find("bg/grid").GetComponent<UIRelativeGrid>();
        bg = transform.Find("bg").GetComponent<UISprite>();
    }
    void CreateInnerCompont(GameInnerCompont inner)
    {
        _gameinnercompont = inner;
    }
    /// <summary>
    /// Adds a pooled progress bar to the grid and records its length; the bar does not run until
    /// InitProgress is called.
    /// </summary>
    void CreateProgress(float timenumber)
    {
        GameObject go = NGUITools.AddChild(grid.gameObject, PoolManager.Pools["MenuePool"].prefabs["Progress_Item"].gameObject);
        TimeProgress = go.GetComponentInChildren<UISlider>();
        // Repositions immediately so GridHeight already includes the new bar when the caller sizes
        // the background.
        grid.repositionNow = true;
        grid.Reposition();
      
        
        AllTime = timenumber;
    }
    /// <summary>
    /// Drops the tip, start and inner-component callbacks and hides the panel through alpha. It
    /// leaves _ProgressOver, GameStart and existing grid children untouched, so callers assign
    /// _ProgressOver themselves.
    /// </summary>
    public void ClearDelage()
    {
        _StartTrain = null;
        _TrainTip = null;
        _gameinnercompont = null;       
        //清除UI选项
        transform.GetComponent<UIWidget>().alpha = 0;
    }
    void ShowTweenPanel()
    {
        // Fades the panel's alpha to 1 over 0.3 seconds, starting from the 0 that ClearDelage set.
        TweenAlpha.Begin(gameObject, 0.3f, 1, 0);
    }

    /// <summary>
    /// Button handler that ignores the GameObject argument and runs the delegate only if one is
    /// assigned.
    /// </summary>
    void OnStartTrain(GameObject obj)
    {
        if (_StartTrain != null)
        {
            _StartTrain();
        }
    }
    void OnTrainTip(GameObject obj)
    {
        if (_TrainTip != null)
        {
            _TrainTip();
        }
    }
    /// <summary>
    /// Writes the score as decimal text into the inherited ScoreNum label.
    /// </summary>
    public void SetScoreNumber(int num)
    {
        ScoreNum.text = "" + num;
    }
    /// <summary>
    /// Adds a pooled label row with black text to the grid and repositions at once, so GridHeight
    /// counts it.
    /// </summary>
    public override void CreateLabel(string label)
    {
        GameObject instance = NGUITools.AddChild(grid.gameObject, PoolManager.Pools["MenuePool"].prefabs["Label_Item"].gameObject);
        instance.transform.Find("text").GetComponent<UILabel>().text = label;
        instance.transform.Find("text").GetComponent<UILabel>().color = Color.black;
        grid.repositionNow = true;
        grid.Reposition();
    }
    /// <summary>
    /// 显示拼图小游戏
    /// </summary>
    public void CreatePingTu(ProgressOver progressover)
    {
        ClearDelage();
        _ProgressOver = progressover;
        CreateGameTitle("拼图");
        CreateLabel("拖动小图片到正确的位置,使它成为一张完整的大图。");
        CreateProgress(320);
        InitProgress();
        ShowTweenPanel();
        // The background height is the grid height plus a 50 margin, so a grid of 300 gives 350.
        bg.height = grid.GridHeight + 50;
    }
    /// <summary>
    /// 显示旋转小游戏
    /// </summary>
    public void CreateXuanZhuan(ProgressOver progressover)
    {
        // Here _ProgressOver is set before ClearDelage; the order makes no difference because
        // ClearDelage does not reset it.
        _ProgressOver = progressover;
        ClearDelage();
        CreateGameTitle("旋转");
        CreateLabel("点击小图片可以旋转,使它成为一张完整的大图。");
        CreateProgress(400);
        InitProgress();
        ShowTweenPanel();
        bg.height = grid.GridHeight + 50;
    }
    /// <summary>
    /// 显示图片大师小游戏
    /// </summary>
    public void CreateTPDS(ProgressOver progressover)
    {
        ClearDelage();
        _ProgressOver = progressover;
        CreateGameTitle("图片大师");
        CreateLabel("按照图片的顺序记忆图片,自动打乱后按顺序点击。");
        CreateProgress(60);
        InitProgress();
        ShowTweenPanel();
        bg.height = grid.GridHeight + 50;
    }
    /// <summary>
    /// 数字猎人
    /// </summary>
    public void CreateSZLR(ProgressOver progressover)
    {
        ClearDelage();
        _ProgressOver = progressover;
        CreateGameTitle("数字猎人");
        CreateLabel("根据盘面上的数字累加结果然后填入输入框。");
        CreateProgress(90);
        InitProgress();
        ShowTweenPanel();
        bg.height = grid.GridHeight + 50;
    }
    /// <summary>
    /// 火星钞票
    /// </summary>
    public void CreateHXCP(ProgressOver progressover)
    {
        ClearDelage();
        _ProgressOver = progressover;
        CreateGameTitle("火星钞票");
        CreateLabel("先观察下方钞票面值,计算左边和右边钞票数累加,点击数额大那一方的按钮。");
        CreateProgress(60);
        InitProgress();
        ShowTweenPanel();
        bg.height = grid.GridHeight + 50;
    }
    /// <summary>
    /// 寻图大师小游戏
    /// </summary>
    public void CreateXTDS(ProgressOver progressover)
    {
        ClearDelage();
        _ProgressOver = progressover;
        CreateGameTitle("寻图大师");
        CreateLabel("翻开图片记忆,找出两张相同的图片,并点击这两张图片。");
        CreateProgress(180);
        InitProgress();
        ShowTweenPanel();
        bg.height = grid.GridHeight + 50;
    }
    /// <summary>
    /// 色彩大师
    /// </summary>
    public void CreateSCDS(ProgressOver progressover)
    {
        ClearDelage();
        _ProgressOver = progressover;
        CreateGameTitle("色彩大师");
        CreateLabel("按颜色记住亮块的顺序,之后模仿点击。");
        CreateProgress(60);
        // The bar is created but held stopped; the countdown runs only once InitProgress is called
        // later.
        StopProgress();
        ShowTweenPanel();
        bg.height = grid.GridHeight + 50;
    }
    /// <summary>
    /// 记忆大师
    /// </summary>
    public void CreateJYDS(ProgressOver progressover)
    {
        ClearDelage();
        _ProgressOver = progressover;
        CreateGameTitle("记忆大师");
        CreateLabel("请先记住这些图片,点击继续后,其中的一张图片会被替换.请找出这张被替换的图片.然后点击它。");
        CreateProgress(60);
        InitProgress();
        ShowTweenPanel();
        bg.height = grid.GridHeight + 50;
    }
    public void CreateShuDu(ProgressOver progressover)
    {
        ClearDelage();
        _ProgressOver = progressover;
        CreateGameTitle("数独");
        CreateLabel("键盘按数字键1~9输入数字,backspace删除。");
        CreateProgress(150);
        InitProgress();
        ShowTweenPanel();
        bg.height = grid.GridHeight + 50;
    }
    public void Createlianjie(ProgressOver progressover)
    {
        ClearDelage();
        _ProgressOver = progressover;
        CreateGameTitle("连接");
        CreateLabel("点击管道可以旋转,使这些管道拼接成一个完整的形状。");
        CreateProgress(180);
        InitProgress();
        ShowTweenPanel();
        bg.height = grid.GridHeight + 50;
    }
    /// <summary>
    /// 专注力
    /// </summary>
    public void CreateFindZiMu(ProgressOver progressover,GameInnerCompont inner)
    {
        ClearDelage();
        CreateInnerCompont(inner);
        _ProgressOver = progressover;
        CreateGameTitle("抓字母");
        CreateLabel("60秒尽可能点击多的字母。");
        CreateProgress(20);
        // The inner component runs after the title, label and bar are added and before the
        // background height is read, so its widgets are counted in GridHeight.
        if (_gameinnercompont != null)
            _gameinnercompont(grid);
        ShowTweenPanel();
        bg.height = grid.GridHeight + 50;
    }
    /// <summary>
    /// 记忆路径
    /// </summary>
    public void CreatePath(GameInnerCompont inner)
    {
        // No progress bar or _ProgressOver is set here, so any earlier _ProgressOver stays; the
        // background uses the smaller 20 margin.
        ClearDelage();
        CreateInnerCompont(inner);
        CreateGameTitle("记忆路径");
        CreateLabel("记忆随机的路径,然后按顺序点击。");
        if (_gameinnercompont != null)
            _gameinnercompont(grid);
        ShowTweenPanel();
        bg.height = grid.GridHeight + 20;
    }
    /// <summary>
    /// 孪生彩色
    /// </summary>
    public void CreateBrother(ProgressOver progressover,GameInnerCompont inner)
    {
        ClearDelage();
        CreateInnerCompont(inner);
        _ProgressOver = progressover;
        CreateGameTitle("孪生彩色");
        CreateLabel("点击相同颜色的方块消除");
        CreateProgress(40);
        if (_gameinnercompont != null)
            _gameinnercompont(grid);
        ShowTweenPanel();
        bg.height = grid.GridHeight + 50;
    }
    public void CreateBlackWhiteChess(TrainControl tip)
    {
        ClearDelage();
        _TrainTip = tip;
        CreateGameTitle("黑白棋");
        // The rule button calls OnTrainTip, which forwards to the tip delegate stored just above.
        CreateButton("游戏规则", OnTrainTip);
        ShowTweenPanel();
        bg.height = grid.GridHeight + 20;
    }
    /// <summary>
    /// 跳棋
    /// </summary>
    public void CreateJumpChess(TrainControl tip)
    {
        ClearDelage();
        _TrainTip = tip;
        CreateGameTitle("英国跳棋");
        CreateButton("游戏规则", OnTrainTip);
        CreateLabel("提示：有吃子的情况下必需要吃");
        ShowTweenPanel();
        bg.height = grid.GridHeight + 20;
    }
    /// <summary>
    /// 找数字
    /// </summary>
    public void CreatePandaNumer(ProgressOver progressover)
    {
        ClearDelage();
        _ProgressOver = progressover;
        CreateGameTitle("找数字");
        CreateLabel("用放大镜找出藏在图里面1~10的数字");
        // There is no InitProgress call here, so GameStart and CurrentTime keep their earlier
        // values until a caller starts the timer.
        CreateProgress(180);     
        ShowTweenPanel();
        bg.height = grid.GridHeight + 50;
    }
    /// <summary>
    /// 数字泡泡
    /// </summary>
    public void CreateNumberBall(ProgressOver progressover,GameInnerCompont inner)
    {
        ClearDelage();
        CreateInnerCompont(inner);
        _ProgressOver = progressover;
        CreateGameTitle("泡泡数字");
        CreateLabel("点击尽可能多的数字泡,使它们相加和结果刚好等于所需数字");
        CreateProgress(60);
        if (_gameinnercompont != null)
            _gameinnercompont(grid);
        ShowTweenPanel();
        bg.height = grid.GridHeight + 50;
    }
    /// <summary>
    /// 猜杯子
    /// </summary>
    public void CreateGuessCup(GameInnerCompont inner)
    {
        ClearDelage();
        CreateInnerCompont(inner);
        CreateGameTitle("洗牌杯");
        CreateLabel("观察移动的杯子，选中包含硬币的那一个");
        if (_gameinnercompont != null)
            _gameinnercompont(grid);
        ShowTweenPanel();
        bg.height = grid.GridHeight + 50;
    }
    public void CreateFindDif(ProgressOver progressover, GameInnerCompont inner)
    {
        ClearDelage();
        CreateInnerCompont(inner);
        _ProgressOver = progressover;
        CreateGameTitle("大家来找茬");
        CreateLabel("观察两幅图并找出不一样的地方");
        CreateProgress(180);
        if (_gameinnercompont != null)
            _gameinnercompont(grid);
        ShowTweenPanel();
        bg.height = grid.GridHeight + 50;
    }
    /// <summary>
    /// 数字华容道
    /// </summary>
    public void CreateNumberHRD(ProgressOver progressover, GameInnerCompont inner)
    {
        ClearDelage();
        CreateInnerCompont(inner);
        _ProgressOver = progressover;
        CreateGameTitle("数字华容道");
        CreateLabel("点击移动数字滑块将数字按顺序排列");
        CreateProgress(180);
        if (_gameinnercompont != null)
            _gameinnercompont(grid);
        ShowTweenPanel();
        bg.height = grid.GridHeight + 50;
    }
    /// <summary>
    /// Per-frame countdown: with AllTime 60, after 15 seconds CurrentTime is 45 and the bar shows
    /// 0.75. When time is up, it fires _ProgressOver once and stops; with no _ProgressOver set, it
    /// stays in this branch and does nothing.
    /// </summary>
    void Update()
    {
        if (GameStart)
        {
            if (CurrentTime > 0)
            {
                CurrentTime -= Time.deltaTime;
                TimeProgress.value = CurrentTime / AllTime;
            }
            else
            {
                if (_ProgressOver != null)
                {
                    // Pins the bar to empty, since the last decrement may leave CurrentTime
                    // slightly below zero.
                    TimeProgress.value = 0;
                    _ProgressOver();
                    GameStart = false;
                }
            }
        }
    }
}
