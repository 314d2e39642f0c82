/*
 * Runs a pair-matching game: each level scatters pairs of identical sprites inside the bg
 * transform, moves them with wall bounces, and clears a pair when two sprites with the same name
 * are clicked one after another. CreateInnerCompont must run before CreateTex, because it assigns
 * levelLabel, which StartTrain writes as soon as CreateTex calls it. Movement and clicks arrive
 * through the delegates registered on OnKeyBoardToggle._instance, and numberArry and _bg's
 * children are the state both paths read. A wrong pick or OnPassTime wipes the board and waits for
 * the tip button to replay the same level; clearing every pair runs ShowResult, which advances the
 * level up to 13.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GameCatchBrotherConfig : BaseConfig
{
    private MonoBehaviour _Mono;
    private GameSettingItem _gamesetttingitem;
    private Transform _parent;
    private Transform _bg;
    /// <summary>
    /// Half of these are the bounce limits in MoveUpdate: the play area size and one sprite's size,
    /// in local units.
    /// </summary>
    int bgwidth;
    int bgheight;
    int spwidth;
    int spheight;

    /// <summary>
    /// Upper bound on each speed component; MoveUpdate multiplies by 100 per second, so 2 means up
    /// to 200 units a second on each axis.
    /// </summary>
    private int _NowSpeed = 2;

    List<ZiMuInfo> numberArry = new List<ZiMuInfo>();
    int currentLevel;

    /// <summary>
    /// First pick of the current pair; null while no sprite is waiting for its match.
    /// </summary>
    Transform OneTrans;

    /// <summary>
    /// Pairs still on the board; reaching zero ends the level.
    /// </summary>
    int _ItemNum;
    Transform TipLabel;
    UILabel levelLabel;
    public void CreateTex(Transform obj, GameSettingItem gamesettingitem, MonoBehaviour Mono)
    {
        currentLevel = 1;
        _Mono = Mono;
        _gamesetttingitem = gamesettingitem;
        _parent = obj;
        _bg = obj.transform.Find("bg");
        TipLabel = _parent.Find("TipLabel");
        TipLabel.gameObject.SetActive(false);
        // Both sizes scale by screen width only, so at 1920 wide the area is 1300 by 650, and at
        // 960 wide it is 650 by 325.
        bgwidth = (int)(1300 * (Screen.width / 1920f));
        bgheight = (int)(650 * (Screen.width / 1920f));
        OnKeyBoardToggle._instance.SetSuccessDelehe(MoveUpdate);
        OnKeyBoardToggle._instance.SetMouseLeftDelege(ClickGraph);
        StartTrain(null);
    }

    public void CreateInnerCompont(UIRelativeGrid grid)
    {
        GameObject obj = NGUITools.AddChild(grid.gameObject, PathologicalGames.PoolManager.Pools["MenuePool"].prefabs["Number_Item"].gameObject);
        obj.transform.Find("Title").GetComponent<UILabel>().text = "当前关卡：";
        levelLabel = obj.transform.Find("Number").GetComponent<UILabel>();
        grid.repositionNow = true;
        grid.Reposition();
    }
 
    void StartTrain(GameObject obj)
    {
        _gamesetttingitem.InitProgress();
        DeleteAll();
        levelLabel.text = currentLevel.ToString();
        // Level 1 gives 3 pairs; level 13, the last, gives 15 and uses every value of the 1..15
        // shuffle.
        _ItemNum = currentLevel + 2;
        // Ordering by fresh GUIDs shuffles 1..15, so the first _ItemNum values are distinct and
        // each gets two copies.
        List<int> guideArry = Enumerable.Range(1, 15).ToArray().OrderBy(x => System.Guid.NewGuid()).ToList();
        for (int i = 0; i < _ItemNum; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                InstanceGraph(guideArry[i]);
            }
        }
        // Every item comes from one prefab, so the first item's sprite size stands for all of them
        // in the bounce checks.
        spwidth = numberArry[0].trans.GetComponent<UISprite>().width;
        spheight = numberArry[0].trans.GetComponent<UISprite>().height;
        canTouch = true;
        
    }
    bool canTouch;
    public void OnPassTime()
    {
        DeleteAll();
        canTouch = false;
        _parent.Find("TipLabel").gameObject.SetActive(true);
        _parent.Find("TipLabel").GetComponent<UILabel>().text = "您已超时，按确定重新开始";
        _parent.Find("TipLabel/btn").gameObject.SetActive(true);
        UIEventListener.Get(_parent.Find("TipLabel/btn").gameObject).onClick = RestartBtn;
    }
    public void OnWrong()
    {
        DeleteAll();
        canTouch = false;
        _parent.Find("TipLabel").gameObject.SetActive(true);
        _parent.Find("TipLabel").GetComponent<UILabel>().text = "选择错误,请选择相同的两个图形";
        _parent.Find("TipLabel/btn").gameObject.SetActive(true);
        UIEventListener.Get(_parent.Find("TipLabel/btn").gameObject).onClick = RestartBtn;
    }
    System.Collections.IEnumerator ShowResult()
    {
        _gamesetttingitem.StopProgress();
        // At level 13 or above the game is won: the button (child 0) is shown and wired to
        // ClickOverBtn instead of advancing on its own.
        bool isover = currentLevel >= 13;
        TipLabel.GetChild(0).gameObject.SetActive(isover);
        if(isover)UIEventListener.Get(TipLabel.GetChild(0).gameObject).onClick = ClickOverBtn;
        else
        {
            currentLevel++;
        }
        TipLabel.gameObject.SetActive(true);
        TipLabel.GetComponent<UILabel>().text = isover? "已经通关,是否重新开始？" : "恭喜过关，即将进入下一关";
        yield return new WaitForSeconds(2);
        // Guards against the parent having been destroyed during the two-second wait.
        if (_parent!=null)
        {
            if (!isover) {
                _parent.Find("TipLabel").gameObject.SetActive(false);
                StartTrain(_parent.gameObject);
            } 
        }
        
    }
    void RestartBtn(GameObject obj)
    {
        StartTrain(null);
        _parent.Find("TipLabel").gameObject.SetActive(false);
    }
    void ClickOverBtn(GameObject obj)
    {
        currentLevel =1;
        StartTrain(null);
        _parent.Find("TipLabel").gameObject.SetActive(false);
    }
    void InstanceGraph(int value)
    {
        Transform trans = NGUITools.AddChild(_bg.gameObject, PathologicalGames.PoolManager.Pools["GamePool"].prefabs["GameCatchBrotherItem"].gameObject).transform;
        // Spawn is inset 100 units from the sides and 50 from top and bottom; with a 1300-wide
        // area x runs from -550 up to just below 550.
        trans.localPosition = new Vector3(Random.Range(-bgwidth / 2 + 100, bgwidth / 2 - 100), Random.Range(-bgheight / 2 + 50, bgheight / 2 - 50), 0);
        // The name carries the pair value; ClickGraph matches pairs by comparing names.
        trans.name = value.ToString();
        trans.GetComponent<UISprite>().spriteName = value.ToString();
        Vector2 speed = new Vector2(Random.Range(-1f * _NowSpeed, 1f * _NowSpeed), Random.Range(-1f * _NowSpeed, 1f * _NowSpeed));
        ZiMuInfo info = new ZiMuInfo(trans, speed);
        numberArry.Add(info);
    }
    void DeleteAll()
    {
        NGUITools.DestroyChildren(_bg);
        numberArry.Clear();
    }

    public GameObject GraphUnderMouse()
    {
        Vector3 mousepos = Input.mousePosition;
        Vector3 globalpos = Camera.main.ScreenToWorldPoint(mousepos);
        // Returns the first child in sibling order whose rectangle holds the cursor, so overlaps
        // resolve to the lower index.
        for (int i = 0; i < _bg.transform.childCount; i++)
        {
            UIWidget widget = _bg.transform.GetChild(i).GetComponent<UIWidget>();
            // The test treats the widget's local origin as its centre: a point hits when it lies
            // within half the width and half the height of it.
            Vector3 localpos = widget.transform.InverseTransformPoint(globalpos);
            if (Mathf.Abs(localpos.x) < widget.width / 2 && (Mathf.Abs(localpos.y) < widget.height / 2))
            {
                return _bg.GetChild(i).gameObject;
            }
        }
        return null;
    }
    void ClickGraph()
    {
        if (!canTouch) return;
        GameObject obj = GraphUnderMouse();
        if (obj == null) return;
        if (OneTrans == null)
        {
            OneTrans = obj.transform;
            // Starts a 0.5 s alpha tween on the first child as feedback for the pending pick.
            TweenAlpha.Begin(OneTrans.GetChild(0).gameObject, 0.5f, 1, 0);
        }
        else 
        {
            if (obj.gameObject != null)
            {
                // A match needs a different object with the same name; clicking the pending sprite
                // again is ignored by the next branch.
                if (OneTrans != obj.transform && obj.name.CompareTo(OneTrans.name) == 0)
                {
                    NGUITools.Destroy(OneTrans.gameObject);
                    OneTrans = null;
                    NGUITools.Destroy(obj);
                    _ItemNum--;
                    if(_ItemNum <= 0)
                    {
                        _Mono.StartCoroutine(ShowResult());
                    }

                }
                else if (OneTrans == obj.transform)
                {
                    return;
                }
                else
                {
                    
                    // Any mismatch wipes the whole board rather than just clearing the selection.
                    OnWrong();
                    OneTrans = null;
                }
            }
        }
    }
    void MoveUpdate()
    {
        for (int i = 0; i < numberArry.Count; i++)
        {
            if (numberArry[i].trans != null)
            {
                // Speed is scaled by deltaTime times 100, so travel per second does not depend on
                // frame rate.
                float curxpos = numberArry[i].trans.localPosition.x + numberArry[i].speed.x * Time.deltaTime * 100;
                float curypos = numberArry[i].trans.localPosition.y + numberArry[i].speed.y * Time.deltaTime * 100;
                // The check uses the next position; on crossing, only the direction flips and the
                // item still moves there, so it can sit slightly past the edge for one step.
                if (curxpos - spwidth / 2 < -bgwidth / 2 || curxpos + spwidth / 2 > bgwidth / 2)
                {
                    numberArry[i].speed.x *= -1;
                }
                if (curypos - spheight / 2 < -bgheight / 2 || curypos + spheight / 2 > bgheight / 2)
                {
                    numberArry[i].speed.y *= -1;
                }
                numberArry[i].trans.localPosition = new Vector3(curxpos, curypos, 0);
            }
            else
            {
                // Items destroyed by a match read as null once Unity has destroyed them; they are
                // dropped here and i steps back so the next entry is not skipped.
                numberArry.Remove(numberArry[i]);
                i--;
            }
        }
    }
}
