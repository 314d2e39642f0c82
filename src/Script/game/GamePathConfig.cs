/*
 * Runs a memory game of clicking houses in a demonstrated order over 18 levels. CreateInnerCompont
 * must run before CreateTex, because CreateLevel writes to the level label it creates. Each level
 * scatters _level+2 items across randomly chosen cells of a grid on the background.
 * ShowDemonstration draws the shuffled order in OrderQueen as lines and then enables clicks.
 * ClickPathItem checks each click against OrderQueen: a mistake drops one level after two seconds,
 * and finishing the sequence climbs one level.
 */
using PathologicalGames;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GamePathConfig : BaseConfig
{
    private Transform _parent;
    private MonoBehaviour _Mono;

    private int bgwidth, bgheight, StartWidth;
    /// <summary>
    /// 当前系统等级
    /// </summary>
    private int _level;

    #region GameTimer
    /// <summary>
    /// Indexed by _level-1. Flagged levels have an item count of 3, 5, 7, 11, 13, 17 or 19. None of
    /// these counts has a divisor from 2 to 10 other than itself, so CreateLevel adds one spare
    /// cell to give CoutFact a result.
    /// </summary>
    private bool[] ZhiShu = new bool[] { true, false, true, false, true, false, false, false, true, false, true, false, false, false, true, false, true, false };
    #endregion

    #region GameLogic
    private UITexture _bgTex;
    /// <summary>
    /// Per item, whether it has already been clicked this level; indexed by item name.
    /// </summary>
    bool[] isTouched;
    List<Transform> Translist = new List<Transform>();
    /// <summary>
    /// 能否切换或者点击连线
    /// </summary>
    private bool canTouch;
    /// <summary>
    /// 记录连线的开始位置
    /// </summary>
    private Transform OneTrans;
    /// <summary>
    /// 当前游戏的种子
    /// </summary>
    private int[] OrderQueen;
    /// <summary>
    /// Position in OrderQueen of the next expected click.
    /// </summary>
    private int currentTouchIndex;
    private UILabel levelLabel;
    #endregion

    /// <summary>
    /// 游戏提示文本
    /// </summary>
    private UILabel TipLabel;
    private Coroutine _demoCoroutine;//当前正在运动的协成

    public override void Clear()
    {
        base.Clear();
        Translist.Clear();
        Translist = null;
        OneTrans = null;
        _parent = null;
        levelLabel = null;
        TipLabel = null;
        _bgTex = null;
        if (_demoCoroutine != null)
        {
            _Mono.StopCoroutine(_demoCoroutine);
        }
    }

    public void CreateTex(Transform obj, MonoBehaviour mono)
    {
        _Mono = mono;
        _parent = obj;
        _bgTex = _parent.Find("bg").GetComponent<UITexture>();
        TipLabel = _parent.Find("TipLabel").GetComponent<UILabel>();

        bgwidth = _bgTex.width;
        bgheight = _bgTex.height;

        //开启关卡
        _level = 1;
        CreateLevel();//创建系统
    }

    public void CreateInnerCompont(UIRelativeGrid grid)
    {
        GameObject levelItem = NGUITools.AddChild(grid.gameObject, PoolManager.Pools["MenuePool"].prefabs["Number_Item"].gameObject);
        levelItem.transform.Find("Title").GetComponent<UILabel>().text = "当前关卡：";
        levelLabel = levelItem.transform.Find("Number").GetComponent<UILabel>();

        grid.repositionNow = true;
        grid.Reposition();
    }

    /// <summary>
    /// 创建某个级别的关卡
    /// </summary>
    void CreateLevel()
    {
        NGUITools.DestroyChildren(_bgTex.transform);
        // The item width shrinks from 180 at level 1 to 40 at level 18, scaled by screen width
        // relative to 1920: level 1 on a 1920-wide screen gives 180.
        int itemwidth = Mathf.FloorToInt(Mathf.Lerp(180, 40, (float)(_level - 1) / 17) * Screen.width / 1920);
        int ints_num = _level + 2;
        levelLabel.text = _level.ToString();
        OrderQueen = new int[ints_num];
        OrderQueen = Enumerable.Range(0, ints_num).ToArray().OrderBy(x => Guid.NewGuid()).ToArray();
        Debug.Log("itemwidth " + itemwidth);

        int basenum;
        if (ZhiShu[_level - 1])
        {
            basenum = ints_num + 1;
        }
        else
        {
            basenum = ints_num;
        }
        isTouched = new bool[ints_num];
        int[] colorTypes = CoutFact(basenum);

        // Level 1: 3 items, flagged, so basenum is 4 and CoutFact(4) yields {2}. That gives 2 rows
        // (fact) of 2 columns (_row), each cell being half the background wide and half high.
        int fact = colorTypes[UnityEngine.Random.Range(0, colorTypes.Length)];
        int _row = basenum / fact;
        int _rowWidth = bgwidth / _row;

        int heigth = bgheight / fact;
        // Shuffled cell indices; the first ints_num cells receive items, leaving the spare cell
        // empty on padded levels.
        var all = Enumerable.Range(0, basenum).ToArray().OrderBy(x => Guid.NewGuid()).ToList();

        Translist.Clear();

        for (int i = 0; i < ints_num; i++)
        {
            int x = all[i] % _row;
            int y = all[i] / _row;

            // Each item is placed randomly inside its cell, inset by half the item width plus 50
            // horizontally and plus 30 vertically so items stay within their cell.
            int mixw = -bgwidth / 2 + x * _rowWidth + itemwidth / 2 + 50;
            int maxw = -bgwidth / 2 + (x + 1) * _rowWidth - itemwidth / 2 - 50;

            int mixh = -bgheight / 2 + y * heigth + itemwidth / 2 + 30;
            int maxh = -bgheight / 2 + (y + 1) * heigth - itemwidth / 2 - 30;

            Transform childTrans = NGUITools.AddChild(_bgTex.gameObject, PoolManager.Pools["GamePool"].prefabs["GamePathItem"].gameObject).transform;
            childTrans.localPosition = new Vector3(UnityEngine.Random.Range(mixw, maxw), UnityEngine.Random.Range(mixh, maxh), 0);
            childTrans.GetComponent<UISprite>().width = itemwidth;
            childTrans.GetComponent<UISprite>().depth = 20;
            // The name is the item's index in Translist; ClickPathItem parses it, and the
            // wrong-click path finds the expected item by it.
            childTrans.name = i.ToString();

            UIEventListener.Get(childTrans.gameObject).onClick = ClickPathItem;
            Translist.Add(childTrans);
        }

        canTouch = false;
        OneTrans = null;
        currentTouchIndex = 0;
        _demoCoroutine = null;
        // Kept so Clear can stop the demonstration if the game is torn down mid-way.
        _demoCoroutine = _Mono.StartCoroutine(ShowDemonstration());
    }

    IEnumerator ShowDemonstration()
    {
        TipLabel.text = "提示：请观察并记忆连线顺序";
        for (int i = 0; i < OrderQueen.Length; i++)
        {
            yield return new WaitForSeconds(0.5f);

            if (i > 0)
            {
                LineTo(Translist[OrderQueen[i - 1]], Translist[OrderQueen[i]]);
            }
        }
        yield return new WaitForSeconds(2);
        TipLabel.text = "提示：请按连线顺序点击小房子";
        canTouch = true;

        for (int i = 0; i < Translist.Count; i++)
        {
            // Demonstration lines are parented to the items by LineTo, so clearing item children
            // erases them before play begins.
            NGUITools.DestroyChildren(Translist[i]);
        }
        Debug.Log("111111111111111");
    }

    void LineTo(Transform pos1, Transform pos2)
    {
        // The line is a child of pos1, rotated toward pos2, and its width is tweened to the
        // distance between them. The thickness thins from 20 toward 5 as the level rises.
        Transform linetrans = NGUITools.AddChild(pos1.gameObject, PoolManager.Pools["GamePool"].prefabs["GamePath_line"].gameObject).transform;

        Vector3 tempPos = pos2.localPosition - pos1.localPosition;
        float angle = Mathf.Atan2(tempPos.y, tempPos.x) * Mathf.Rad2Deg;

        linetrans.localEulerAngles = new Vector3(0, 0, angle);

        int newwidth = Mathf.FloorToInt(Vector3.Distance(pos1.localPosition, pos2.localPosition));
        TweenWidth.Begin(linetrans.GetComponent<UISprite>(), 0.3f, newwidth);
        linetrans.GetComponent<UISprite>().height = Mathf.FloorToInt(Mathf.Lerp(20, 5, _level / 20f));
    }

    /// <summary>
    /// Returns the divisors of num from 2 to 10, excluding num itself; for 4 that is {2}, for 6 it
    /// is {2, 3}.
    /// </summary>
    int[] CoutFact(int num)
    {
        List<int> coutlist = new List<int>();
        for (int i = 2; i <= 10; i++)
        {
            if (num % i == 0 && i != num)
            {
                coutlist.Add(i);
            }
        }
        return coutlist.ToArray();
    }
    void ClickPathItem(GameObject obj)
    {
        int touchIndex = int.Parse(obj.name);
        if (isTouched[touchIndex] || !canTouch)
            return;
        bool isRight = touchIndex == OrderQueen[currentTouchIndex];//是否按顺序点击连线

        // A wrong click marks the clicked item as wrong. The expected item is then also marked,
        // with isright true, to show where the click should have gone.
        ShowResult(obj, isRight);

        if (!isRight)
        {
            Transform errotrans = _bgTex.transform.Find(OrderQueen[currentTouchIndex].ToString());
            ShowResult(errotrans.gameObject, !isRight);
        }

        // The first click only records its item; each later click draws a line from the previously
        // clicked item.
        if (OneTrans == null)
        {
            OneTrans = obj.transform;
        }
        else
        {
            Transform tempTrans = obj.transform;
            LineTo(OneTrans, tempTrans);
            OneTrans = obj.transform;
        }
        currentTouchIndex++;
        isTouched[touchIndex] = true;
        if (!isRight)//点击错误录入数据，切换关卡
        {
            canTouch = false;
            Debug.Log("HasError");
            _Mono.StartCoroutine(LastLevel());
        }
        if (currentTouchIndex >= OrderQueen.Length)
        {
            _Mono.StartCoroutine(NextLevel());
            Debug.Log("HasFinish");
        }
    }

    /// <summary>
    /// After a two-second pause, it moves up a level. Past level 18 it offers a restart, and
    /// quitting requires _Mono to be a GameCanvas.
    /// </summary>
    IEnumerator NextLevel()
    {
        yield return new WaitForSeconds(2);
        if (_level < 18)
        {
            _level++;
            CreateLevel();
        }
        else
        {
            MessageDlg.ShowMessage("恭喜您已全部通关,是否重新开始？", OnQuit, OnRestart);
        }
    }
    void OnQuit()
    {
        ((GameCanvas)_Mono).OnQuit();
    }
    void OnRestart()
    {
        _level = 1;
        CreateLevel();
    }
    /// <summary>
    /// After a two-second pause, it drops one level, never below 1, and rebuilds the level.
    /// </summary>
    IEnumerator LastLevel()
    {
        yield return new WaitForSeconds(2);
        if (_level > 1)
        {
            _level--;
        }
        CreateLevel();
    }
    void ShowResult(GameObject parent, bool isright)
    {
        Transform erroTrans = NGUITools.AddChild(parent, PoolManager.Pools["GamePool"].prefabs["GameResultItem"].gameObject).transform;
        // The mark starts 50 units below the item, invisible and at zero scale; the tweens then
        // bring it into view.
        erroTrans.localPosition = erroTrans.localPosition - new Vector3(0, 50, 0);

        UISprite erroresult = erroTrans.GetComponent<UISprite>();
        erroresult.alpha = 0;

        string spritename = isright ? "OK" : "ERRO";
        erroresult.spriteName = spritename;

        erroTrans.localScale = Vector3.zero;
        erroresult.MakePixelPerfect();
        // The sprite is set to its native size first, then scaled by screen width relative to
        // 1920.
        erroresult.width = Mathf.FloorToInt(erroresult.width * ((UnityEngine.Screen.width) / 1920f));
        erroTrans.GetComponent<TweenPosition>().from = erroTrans.localPosition;
        erroTrans.GetComponent<TweenPosition>().ResetToBeginning();
        erroTrans.GetComponent<TweenPosition>().Play();

        TweenScale.Begin(erroTrans.gameObject, 0.3f, Vector3.one).from = Vector3.zero;
        TweenAlpha.Begin(erroTrans.gameObject, 0.5f, 1, 0);
    }

    private void Update()
    {
    }
}
