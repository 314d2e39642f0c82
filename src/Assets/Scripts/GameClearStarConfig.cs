/*
 * Runs a 10-by-10 tile-matching game built on NGUI. Pressing or dragging over two or more adjacent
 * same-color tiles highlights them, and releasing removes them for count²×5 points. CreateTex,
 * called from Start, finds the UI nodes, sizes the cells and binds the buttons. Each button path
 * clears the board, starts the InitBlock coroutine, which shows the level banners and drops a
 * freshly randomized grid, and updates the labels. HebingArry removes a group, drops the tiles
 * above it and shifts emptied columns left; once no two neighbors share a color, it adds a bonus
 * and shows pass or fail against the level target, while _canTouch blocks input during these
 * animations.
 */
using PathologicalGames;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameClearStarConfig : MonoBehaviour
{
    private Transform _Parent;

    private Transform _BlockParent;

    private Transform _MainTrans;
    private Transform _StartTrans;


    private Transform ResultTrans;
    private Transform FailBtns;
    private Transform OkBtns;
    private Transform levelTips;
    private Transform TargetScoreTips;
    private Transform LastScoreTips;
    private UILabel NowScoreLabel;
    private UILabel TargetScoreLabel;
    private UILabel TipLabel;
    private UILabel NowLevelLabel;
    /// <summary>
    /// Tiles still on the board: set to 100 when a grid is built and reduced by each removed
    /// group's size on release; the end bonus is computed from it.
    /// </summary>
    private int allNum;

    private MonoBehaviour _Mono;
    private GameSettingItem _gamesetttingitem;

    /// <summary>
    /// Several methods also hardcode 10 (per-column arrays, the visited grid, the row*10+column
    /// encoding, isOver and the shift loop), so changing this alone cannot resize the board.
    /// </summary>
    private Vector2Int _ItemNumber = new Vector2Int(10,10);
    /// <summary>
    /// 1-based; levels above 5 add a fifth tile color in InitBlock.
    /// </summary>
    private int _nowLevel = 1;
    private int _ItemSize;

    const int rowXSize = 10;
    const int rowYSize = 10;

    /// <summary>
    /// _nowScore is the running total across levels, while _ThisTurnScore holds only what the
    /// current level added, so a failed level can take it back out.
    /// </summary>
    int _nowScore;
    int _ThisTurnScore;


    /// <summary>
    /// False while a board is built or a removal animates; every touch handler returns early on it.
    /// </summary>
    private bool _canTouch = true;
    /// <summary>
    /// Group highlighted under the pointer, or null when the pointer is not over a removable group;
    /// a release removes whatever it holds.
    /// </summary>
    private List<ClearStarItem> LastChoosedList = new List<ClearStarItem>();
    //按下是选中的目标
    private Vector2Int LastChooseIndex = Vector2Int.zero;
    /// <summary>
    /// Particle colors indexed by ColorIndex - 1, so color values 1 to 5 map to these five entries;
    /// each is written in 0–255 and divided by 255.
    /// </summary>
    private Color[] startCoAry = new Color[]
    {
        new Color(200,0,30)/255,
        new Color(90,240,215)/255,
        new Color(255,130,62)/255,
        new Color(51,200,33)/255,
        new Color(255,2,228)/255
    };
    /// <summary>
    /// Indexed [row, column] with row 0 at the top and row 9 at the bottom; null is an empty cell.
    /// Removals keep each column packed at the bottom and filled columns packed at the left, which
    /// HebingArry's shift loop and isclearV rely on.
    /// </summary>
    public ClearStarItem[,] _arry;
    void Start()
    {
        // Uses this object as the UI root and passes no settings item.
        CreateTex(this.transform,null,this);
    }

    private void Update()
    {

        // Key A rebuilds the board at the current level when input is open or the result panel is
        // showing, without touching the labels or score.
        if (Input.GetKeyDown(KeyCode.A) && (_canTouch || ResultTrans.gameObject.activeSelf))
        {
            DeleteAll();
            StartCoroutine(InitBlock());
        }
    }

    public void CreateTex(Transform obj, GameSettingItem gamesettingitem,MonoBehaviour Mono)
    {
        _Mono = Mono;
        _gamesetttingitem = gamesettingitem;
        _Parent = obj;
        _MainTrans = _Parent.Find("main");
        _StartTrans = _Parent.Find("start");
        ResultTrans = _MainTrans.Find("result");
        FailBtns = ResultTrans.Find("failbtns");
        OkBtns = ResultTrans.Find("okbtns");
        _BlockParent = _MainTrans.Find("Board/itemParent");
        TipLabel = _MainTrans.Find("Tips").GetComponent<UILabel>();
        NowScoreLabel = _MainTrans.Find("NowScore").GetComponent<UILabel>();
        TargetScoreLabel = _MainTrans.Find("TargetScore").GetComponent<UILabel>();
        NowLevelLabel = _MainTrans.Find("NowLevel").GetComponent<UILabel>();
        levelTips = _MainTrans.Find("Board/levelTips");
        TargetScoreTips = _MainTrans.Find("Board/TargetScoreTips");
        LastScoreTips = _MainTrans.Find("Board/LastScoreTips");
        LastScoreTips.gameObject.SetActive(false);
        // Integer cell size: board width over 10 columns, e.g. 800 wide gives 80, with any
        // remainder dropped.
        _ItemSize = _BlockParent.GetComponent<UIWidget>().width / _ItemNumber.x;
        BindBtns();
        ChangeScene(0);
    }

    private void BindBtns()
    {
        UIEventListener.Get(_StartTrans.Find("startBtn").gameObject).onClick = OnStartClick;
        UIEventListener.Get(FailBtns.Find("replayBtn").gameObject).onClick = OnReplayClick;
        UIEventListener.Get(FailBtns.Find("backBtn").gameObject).onClick = OnBackClick;
        UIEventListener.Get(OkBtns.Find("nextBtn").gameObject).onClick = OnNextLevelClick;
        UIEventListener.Get(OkBtns.Find("backBtn").gameObject).onClick = OnBackClick;
        UIEventListener.Get(FailBtns.Find("newgameBtn").gameObject).onClick = OnNewGameClick;
    }

    private void OnStartClick(GameObject obj)
    {
        ChangeScene(1);
        DeleteAll();
        StartCoroutine(InitBlock());
        // StartCoroutine runs InitBlock only up to its first 0.5 s wait, so SetLevel fills the
        // banner labels before they slide in.
        SetLevel(_nowLevel);
    }

    private void OnBackClick(GameObject obj)
    {
        ChangeScene(0);
    }

    private void OnReplayClick(GameObject obj)
    {
        DeleteAll();
        StartCoroutine(InitBlock());
        SetLevel(_nowLevel);
    }

    private void OnNextLevelClick(GameObject obj)
    {
        DeleteAll();
        StartCoroutine(InitBlock());
        // _nowLevel is incremented after InitBlock starts, but InitBlock reads it for the color
        // count only after 3.5 s of waits, so the new grid already uses the new level.
        SetLevel(++_nowLevel);
    }

    private void OnNewGameClick(GameObject obj)
    {
        // Only this path zeroes the score; replay keeps _nowScore, which a failed level has
        // already rolled back to its value at the level's start.
        _nowScore = 0;
        _nowLevel = 1;
        DeleteAll();
        StartCoroutine(InitBlock());
        SetLevel(_nowLevel);
    }

    /// <summary>
    /// t of 0 shows the start screen, 1 the game screen; any other value hides both.
    /// </summary>
    private void ChangeScene(int t)
    {
        Transform[] objarry = { _StartTrans, _MainTrans };
        objarry[0].gameObject.SetActive(0 == t);
        objarry[1].gameObject.SetActive(1 == t);
    }

    private void SetLevel(int level)
    {
        NowScoreLabel.text = $"当前分数：{_nowScore}";
        NowLevelLabel.text = $"关卡：{level}";
        // Target grows 2000 per level: level 1 needs 1000, level 3 needs 5000; HebingArry
        // recomputes it the same way for the pass check.
        TargetScoreLabel.text = $"目标分数：{1000 + (level - 1) * 2000}";
        levelTips.GetComponent<UILabel>().text = NowLevelLabel.text;
        TargetScoreTips.GetComponent<UILabel>().text = TargetScoreLabel.text;
    }

    IEnumerator InitBlock()
    {
        _canTouch = false;
        ResultTrans.gameObject.SetActive(false);
        _arry = new ClearStarItem[_ItemNumber.x, _ItemNumber.y];
        yield return new WaitForSeconds(0.5f);
        levelTips.gameObject.SetActive(true);
        TargetScoreTips.gameObject.SetActive(true);
        // Banners start off-screen right at x 1500, slide to center (the second 0.3 s later),
        // hold, then slide to -1500 before being hidden.
        levelTips.localPosition = new Vector3(1500,40,0);
        TargetScoreTips.localPosition = new Vector3(1500, -40, 0);
        TweenPosition.Begin(levelTips.gameObject, 1f, new Vector3(0,40,0)).method = UITweener.Method.EaseIn;
        TweenPosition.Begin(TargetScoreTips.gameObject, 1f, new Vector3(0, -40, 0),0.3f).method = UITweener.Method.EaseIn;
        yield return new WaitForSeconds(2f);

        TweenPosition.Begin(levelTips.gameObject, 0.5f, new Vector3(-1500, 40,0)).method = UITweener.Method.EaseInOut;
        TweenPosition.Begin(TargetScoreTips.gameObject, 0.5f, new Vector3(-1500, -40, 0)).method = UITweener.Method.EaseInOut;
        yield return new WaitForSeconds(1.0f);
        levelTips.gameObject.SetActive(false);
        TargetScoreTips.gameObject.SetActive(false);
        LastScoreTips.gameObject.SetActive(false);

        UIWidget uiparent = _BlockParent.GetComponent<UIWidget>();
        Vector3 startPos = new Vector3(-uiparent.width / 2, -uiparent.height / 2, 0);
        for (int x = 0; x < _arry.GetLength(0); x++)
        {
            for (int y = 0; y < _arry.GetLength(1); y++)
            {
                // Integer Random.Range excludes its upper bound, so values are 1–4 up to level 5
                // and 1–5 after; the value picks both the sprite st_N and, later, the particle
                // color.
                int temaxColor = _nowLevel > 5 ? 6 : 5;
                var num = UnityEngine.Random.Range(1, temaxColor);
                Transform item = NGUITools.AddChild(_BlockParent.gameObject,PoolManager.Pools["GamePool"].prefabs["GameClearStarItem"].gameObject).transform;
                UISprite tempsprite = item.GetComponent<UISprite>();
                tempsprite.width = tempsprite.height = _ItemSize;
                tempsprite.depth = 4;
                // Cell centers from the board's lower-left corner: loop x counts rows from the
                // bottom, y columns from the left; x 0, y 0 with 80-pixel cells sits at
                // (-width/2+40, -height/2+40).
                Vector3 pos = startPos + new Vector3((0.5f + y) * _ItemSize, (0.5f + x) * _ItemSize, 0);
                tempsprite.transform.localPosition = pos + new Vector3(0,2000,0);
                // Tiles fall from 2000 units above. Delay adds 0.03 s per row plus a column term
                // that is zero at columns 0 and 9 and peaks mid-board, e.g. column 3 adds
                // sin(2π/3)·3·0.03 ≈ 0.078 s.
                TweenPosition.Begin(item.gameObject, 0.4f, pos, (x * 0.03f) + Mathf.Sin(Mathf.Lerp(Mathf.PI / 2, Mathf.PI, (y / 9f))) * y * 0.03f).method = UITweener.Method.EaseInOut;
                tempsprite.spriteName = "st_" + num;
                // Bottom-based row x goes to grid row 9 - x so row 0 is the top; SetInfo receives
                // column then row, matching how PosX and PosY index the grid elsewhere.
                _arry[_arry.GetLength(0) - 1 - x, y] = item.GetComponent<ClearStarItem>();
                _arry[_arry.GetLength(0) - 1 - x, y].SetInfo(y, _arry.GetLength(0) - 1 - x, num);
            }
        }
        allNum = _arry.GetLength(0) * _arry.GetLength(1);
        UIEventListener.Get(_BlockParent.gameObject).onDrag = OnDrag;
        UIEventListener.Get(_BlockParent.gameObject).onPress = OnPress;
        UIEventListener.Get(_BlockParent.gameObject).onDragEnd = OnDragEnd;
        // The latest tile starts about 0.37 s in and tweens 0.4 s, so this wait covers every drop
        // before input opens.
        yield return new WaitForSeconds(1f);
        _canTouch = true;
    }

    List<ClearStarItem> GetObjWithMouse()
    {
        UIWidget uiparent = _BlockParent.GetComponent<UIWidget>();
        Vector3 startPos = new Vector3(-uiparent.width / 2, -uiparent.height / 2, 0);
        // Pointer to board-local space, then to a cell: column = round(localX/size - 0.5) from the
        // left, and the bottom-based row is flipped. Example: y offset 130 with 80-pixel cells
        // gives round(1.125) = 1 from the bottom, which is grid row 8.
        var w = _BlockParent.transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        int y = Mathf.RoundToInt((w - startPos).x / (_ItemSize) - 0.5f);
        int x = _arry.GetLength(0) - 1 - Mathf.RoundToInt((w - startPos).y / (_ItemSize) - 0.5f);
        if (y < _arry.GetLongLength(0) && y >= 0 && x >= 0 && x < _arry.GetLongLength(1) && _arry[x,y] != null)
        {
            var list = GetDeleteList(_arry[x, y]);
            // Single tiles are not removable and, like empty or outside cells, yield null.
            if (list.Count >= 2)
            {
                return list;
            }
        }
        return null;
    }




    private void OnDragEnd(GameObject obj)
    {
        if (!_canTouch)
        {
            return;
        }
        // Restores the highlight to white but keeps the list, so a later release can still remove
        // it.
        if (LastChoosedList!=null)
        {
            foreach (var item in LastChoosedList)
            {
                item.GetComponent<UISprite>().color = Color.white;
            }
        }

    }

    private void OnPress(GameObject obj, bool state)
    {
        if (!_canTouch)
        {
            return;
        }
        //按下获取
        if (state)
        {
            // Each press re-picks the group under the pointer and shades it gray; the tip shows
            // n*n*5, e.g. 4 tiles give 80.
            LastChoosedList = GetObjWithMouse();
            if (LastChoosedList!=null)
            {
                foreach (var item in LastChoosedList)
                {
                    item.GetComponent<UISprite>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
                }
                var number = LastChoosedList.Count;
                TipLabel.text = $"消除{number}个得{number*number*5}分";
            }

        }
        //抬起判定
        else
        {
            if (LastChoosedList !=null)
            {
                // Removes the last highlighted group, which after a drag is the one under the
                // pointer's last position. allNum drops at once although the coroutine finishes
                // later, and nulling the list stops a second release from removing it again.
                StartCoroutine(HebingArry(LastChoosedList));
                allNum -= LastChoosedList.Count;
                LastChoosedList = null;
                TipLabel.text = string.Empty;
            }
        }
    }


    private void OnDrag(GameObject obj, Vector2 deta)
    {
        if (!_canTouch)
        {
            return;
        }
        // Each drag event clears the previous highlight and re-picks at the current pointer
        // position.
        if (LastChoosedList != null)
        {
            foreach (var item in LastChoosedList)
            {
                item.GetComponent<UISprite>().color = Color.white;
            }
        }
        LastChoosedList = GetObjWithMouse();
        //判定是否为可消除
        if (LastChoosedList != null)
        {
            Debug.Log("OnDrag");
            foreach (var item in LastChoosedList)
            {
                item.GetComponent<UISprite>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
            }
            var number = LastChoosedList.Count;
            TipLabel.text = $"消除{number}个可得{number*number*5}分";
        }
    }

    IEnumerator HebingArry(List<ClearStarItem> arry)
    {
        _canTouch = false;
        // Score for a group of n is n²×5, e.g. 3 tiles give 45.
        _nowScore += arry.Count * arry.Count * 5;
        _ThisTurnScore += arry.Count * arry.Count * 5;
        NowScoreLabel.text = $"当前分数：{_nowScore}";
        // Per column, the encoded row*10+column of the topmost (x) and bottommost (y) removed
        // tile, or -1 if none; /10 recovers the row and %10 the column. Removals at column 3, rows
        // 5 and 7, store 53 and 73.
        Vector2Int[] MinMaxYArry = new Vector2Int[10];
        int[] MoveStepV = new int[10];
        for (int i = 0; i < MinMaxYArry.Length; i++)
        {
            MinMaxYArry[i] = new Vector2Int(-1, -1);
        }
        foreach (var item in arry)
        {
            if (MinMaxYArry[item.PosX].x == -1)
            {
                MinMaxYArry[item.PosX].x = item.PosY * 10 + item.PosX;
                MinMaxYArry[item.PosX].y = item.PosY * 10 + item.PosX;
            }
            else
            {
                if (item.PosY < MinMaxYArry[item.PosX].x / 10)
                {
                    MinMaxYArry[item.PosX].x = item.PosY * 10 + item.PosX;
                }
                if (item.PosY > MinMaxYArry[item.PosX].y / 10)
                {
                    MinMaxYArry[item.PosX].y = item.PosY * 10 + item.PosX;
                }
            }
        }
        // Counts, scanning left to right, the columns this removal empties. MoveStepV[i] records
        // how many lie left of column i, which is how far that column later shifts.
        int stepV = 0;//在竖直方向要移动多少步
        for (int i = 0; i < MinMaxYArry.Length; i++)
        {
            //这行要加上要移动几步
            MoveStepV[i] = stepV;
            if (MinMaxYArry[i].x >= 0)
            {
                //这里用来暂存每一块要移动多少步
                int[] temparry = new int[10];
                // (column, lowest removed row) of this column.
                Vector2Int maxpos = new Vector2Int(MinMaxYArry[i].y % 10, MinMaxYArry[i].y / 10);

                // True only when the column ends up empty.
                if (isclearV(maxpos, temparry, arry))
                {

                    stepV++;

                }
                int colorindex = _arry[maxpos.y, maxpos.x].ColorIndex;
                //接下来对每一行进行处理，被消除的不动
                for (int j = maxpos.y-1; j >= 0; j--)
                {
                    int number = temparry[j];
                    Debug.Log("MoveStepH");
                    // Walking up from just above the lowest removed row means each target cell is
                    // already vacated. A removed tile's slot may be overwritten, so removed tiles
                    // are reached later through the list, not the grid. Example: rows 4–9 filled,
                    // rows 5 and 7 removed: row 6 drops 1 to row 7, row 4 drops 2 to row 6.
                    if (_arry[j, i] != null && !arry.Contains(_arry[j, i]))
                    {
                        var endpos = _arry[j, i].transform.localPosition - new Vector3(0, number * _ItemSize);
                        TweenPosition.Begin(_arry[j, i].gameObject, 0.03f, endpos).method = UITweener.Method.EaseInOut;
                        _arry[j, i].PosY += number;
                        _arry[j + number, i] = _arry[j, i];
                        _arry[j, i] = null;
                    }
                }
            }
        }
        foreach (var item in arry)
        {
            // Each removed tile leaves a particle burst tinted by its color, then is destroyed.
            Transform particles = NGUITools.AddChild(_BlockParent.parent.gameObject, PoolManager.Pools["GamePool"].prefabs["StarItem"].gameObject).transform;
            particles.localPosition = item.transform.localPosition;
            particles.localScale = Vector3.one*100f;
            particles.GetComponent<ParticleSystem>().startColor = startCoAry[item.ColorIndex-1];
            NGUITools.Destroy(item.gameObject);
        }

        // Lets the 0.03 s drop tweens finish, so the left shift reads and sets final positions
        // without a running tween overwriting them.
        yield return new WaitForSeconds(0.1f);
        // Left to right, so column i - MoveStepV[i] is already empty or shifted. Each column is
        // walked up from row 9 to its first empty cell, relying on the bottom packing; this shift
        // is instant, without a tween.
        for (int i = 0; i < 10; i++)
        {
            int t = 9;
            if (MoveStepV[i] != 0)
            {
                while (t >= 0 && _arry[t, i] != null)
                {
                    var endpos = _arry[t, i].transform.localPosition - new Vector3(MoveStepV[i] * _ItemSize, 0);
                    _arry[t, i].transform.localPosition = endpos;
                    _arry[t, i].PosX -= MoveStepV[i];
                    _arry[t, i - MoveStepV[i]] = _arry[t, i];
                    _arry[t, i] = null;
                    t--;
                }

            }
        }


        yield return new WaitForSeconds(0.1f);
        bool over = isOver();
        if (over)
        {
            // Bonus shrinks with the square of tiles left: 5 left gives 2000 - 500 = 1500, and 10
            // or more give 0.
            int lastscore = Mathf.Max(0, 2000 - allNum * allNum * 20);
            string tip = $"剩余{allNum}个奖励分:{lastscore}";
            LastScoreTips.GetComponent<UILabel>().text = tip;
            LastScoreTips.GetComponent<UILabel>().alpha = 0;
            LastScoreTips.gameObject.SetActive(true);
            TweenAlpha.Begin(LastScoreTips.gameObject, 0.5f, 1);
            yield return new WaitForSeconds(0.8f);

            if (lastscore > 0)
            {
                // Both value tweens run 0→1 over 0.5 s and only animate labels, counting the bonus
                // down and the score up; the real totals change after the wait below.
                iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.5f, "onupdate", (Action<object>)((object newVal) =>
                {
                    LastScoreTips.GetComponent<UILabel>().text = $"剩余{allNum}个奖励分:{(int)Mathf.SmoothStep(lastscore,0,(float)newVal )}";
                })));
                iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.5f, "onupdate", (Action<object>)((object newVal) =>
                {
                    NowScoreLabel.text = $"当前分数：{(int)Mathf.SmoothStep(_nowScore, _nowScore+ lastscore, (float)newVal)}";
                })));
            }

            yield return new WaitForSeconds(1.5f);
            _nowScore += lastscore;
            _ThisTurnScore += lastscore;
            int TargetScore = 1000 + (_nowLevel - 1) * 2000;
            LastScoreTips.gameObject.SetActive(false);
            FailBtns.gameObject.SetActive(_nowScore < TargetScore);
            OkBtns.gameObject.SetActive(_nowScore >= TargetScore);
            ResultTrans.Find("resultlabel").GetComponent<UITexture>().mainTexture = Resources.Load("texture/game/cleanstar/" + (_nowScore < TargetScore ? "cleanst_failed" : "cleanst_pass")) as Texture2D;
            ResultTrans.GetComponent<UIPanel>().alpha = 0f;
            ResultTrans.gameObject.SetActive(true);
            // On failure the level's points, bonus included, come back off, returning _nowScore to
            // its value when the level began.
            if (_nowScore < TargetScore)
            {
                _nowScore -= _ThisTurnScore;
            }
            _ThisTurnScore = 0;
            TweenAlpha.Begin(ResultTrans.gameObject, 0.5f, 1f);
        }
        else
        {
            // Only a removal that leaves moves reopens input; a finished level stays closed until
            // a button starts InitBlock again.
            _canTouch = true;
        }
        Debug.Log("isover "+ over);
    }

    //找所有可相连的元素
    List<ClearStarItem> GetDeleteList(ClearStarItem item)
    {
        List<ClearStarItem> list = new List<ClearStarItem>();
        // Fresh visited grid per search, indexed [row, column] like _arry.
        int[,] visited = new int[10,10];
        FindAllRound(list, visited, item.PosX, item.PosY, item.ColorIndex);
        return list;
    }

    //深搜实现
    void FindAllRound(List<ClearStarItem> list, int[,] visited,int x, int y, int colorindex)
    {
        // Out-of-range or already-taken cells end the branch. Other colors and empty cells are not
        // marked and may be re-checked from other neighbors; recursion depth is at most 100.
        if (x >= 10 || y >= 10 || x < 0 || y < 0 || visited[y,x] == 1)
        {
            return;
        }
        if (_arry[y, x] != null && _arry[y, x].ColorIndex == colorindex)
        {
            list.Add(_arry[y, x]);
            visited[y, x] = 1;
            FindAllRound(list, visited, x + 1, y, colorindex);
            FindAllRound(list, visited, x - 1, y, colorindex);
            FindAllRound(list, visited, x, y + 1, colorindex);
            FindAllRound(list, visited, x, y - 1, colorindex);
 
        }

    }
    //回收全部元素
    private void DeleteAll()
    {
        // Empties the board and the grid; InitBlock also allocates its own grid.
        NGUITools.DestroyChildren(_BlockParent);
        _arry = new ClearStarItem[_ItemNumber.x, _ItemNumber.y];
    }

    bool isOver()
    {
        // Checking each tile's right and lower neighbors covers every adjacent pair once; true
        // when no pair matches, including an empty board. It reads positions through PosX/PosY,
        // which must match the tile's slot.
        foreach (ClearStarItem item in _arry)
        {
            if (item != null)
            {
                int x = item.PosX;
                int y = item.PosY;
                if (x + 1 < 10)
                {
                    if (_arry[y,x+1] != null && _arry[y,x+1].ColorIndex == item.ColorIndex)
                    {
                        return false;
                    }
                }
                if (y + 1 < 10)
                {
                    if (_arry[y+1,x] != null && _arry[y+1,x].ColorIndex == item.ColorIndex)
                    {
                        return false;
                    }
                }
            }

        }

        return true;
    }

    /// <summary>
    /// 判断竖的方向是否有要删除的项，把因该移动的长度存在一个数组里
    /// </summary>
    /// <returns></returns>
    bool isclearV(Vector2Int maxPos,int[] MoveH, List<ClearStarItem> c)
    {
        // Walks up from above maxPos to the first empty cell, storing in MoveH for each kept tile
        // the count of removed tiles from maxPos up to it, starting at 1. It returns true only if
        // maxPos is row 9 and no kept tile was found, e.g. rows 9–7 removed with row 6 empty.
        bool ret = true;
        int colorindext = _arry[maxPos.y, maxPos.x].ColorIndex;
        int i = maxPos.y - 1;
        if (maxPos.y != 9)
        {
            ret = false;
        }
        int TotalMoveNum = 1;
        while (i >= 0 && _arry[i, maxPos.x] != null)
        {
            if (!c.Contains(_arry[i, maxPos.x]))
            {
                ret = false;
                MoveH[i] = TotalMoveNum;
            }
            else
            {
                TotalMoveNum++;
            }
            i--;
        }
        return ret;
    }


    //测试用的东西
    private string DebugList(List<ClearStarItem> arry)
    {
        // Builds "x:..y:..color:.." per tile joined by ";", e.g. "x:3y:5color:2;x:3y:6color:2".
        string ret = string.Empty;
        for (int i = 0; i < arry.Count; i++)
        {
            ret = ret + "x:" + arry[i].PosX;
            ret = ret + "y:" + arry[i].PosY;
            ret = ret + "color:" + arry[i].ColorIndex;
            if (i != arry.Count-1)
            {
                ret += ";";
            }
        }
        return ret;
    }
    private string DebugList(int[] arry)
    {
        // Logs and returns the values space-separated, trailing space included.
        string ret = string.Empty;
        for (int i = 0; i < arry.Length; i++)
        {
            ret = ret + arry[i] + " ";
        }
        Debug.Log(ret);
        return ret;
    }
    private string DebugList()
    {
        string ret = string.Empty;
        for (int i = 0; i < _arry.GetLength(0); i++)
        {
            for (int j = 0; j < _arry.GetLength(1); j++)
            {
                if (_arry[i,j]!= null)
                {
                    ret += _arry[i, j].ColorIndex;
                    ret += ";";
                }
                else
                {
                    ret += "null";
                    ret += ";";
                }
            }
            ret = string.Empty;
        }
        return ret;
    }
}


/// <summary>
/// Data holder with five positions and five sizes; both arrays are allocated in the constructor, so
/// entries start zeroed.
/// </summary>
public class FindDiffInfo
{
    public Vector3[] pos;
    public Vector2[] size;
    public FindDiffInfo()
    {
        pos = new Vector3[5];
        size = new Vector2[5];
    }
}
