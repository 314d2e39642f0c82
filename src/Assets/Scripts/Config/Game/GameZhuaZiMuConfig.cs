/*
 * Runs a letter-catching round: letter tiles drift and bounce inside the background, and the
 * player must click the one matching the target shown in CurrentGraph. Letters are indexes 0..25,
 * mapped to 'A'..'Z' by adding 65. _LivedList holds the letters on screen and _DeadList those free
 * to spawn. A correct click scores a point, spawns up to two letters, retires the clicked one and
 * picks a new target from those on screen. CreateInnerCompont must run before CreateTex, because
 * StartTrain, called from CreateTex, writes the score label it creates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Globe;
using PathologicalGames;
/// <summary>
/// speed is a field of a reference type, so MoveUpdate can flip its components in place through the
/// list entry.
/// </summary>
public class ZiMuInfo
{
    public Transform trans;
    public Vector2 speed;
    public ZiMuInfo(Transform t, Vector2 s)
    {
        this.trans = t;
        this.speed = s;
    }
}
public class GameZhuaZiMuConfig : BaseConfig
{
    private GameSettingItem _gamesetttingitem;
    private Transform _parent;
    private UIInput _inputall;
    private int bgwidth;
    private int bgheight;
    private int spwidth;
    private int spheight;
    private int _NowSpeed = 2;
    private int CurrentLevel;
    private Transform _bg;
    private Transform _Spark;
    private int _currentNeedTouch;
    private Transform CurrentGraph;
    private int jifen;
    private UILabel jifenLabel;
    private bool canTouch;
    private List<int> _LivedList = new List<int>();
    private List<int> _DeadList = new List<int>();
    private List<ZiMuInfo> numberArry = new List<ZiMuInfo>();
    public void CreateTex(Transform obj, GameSettingItem gamesettingitem)
    {
        this._gamesetttingitem = gamesettingitem;
        _parent = obj;
        _bg = this._parent.Find("bg");
        _Spark = this._parent.Find("spark");
        CurrentGraph = this._parent.Find("CurrentGraph");
        
        bgwidth = _bg.GetComponent<UITexture>().width;
        bgheight = _bg.GetComponent<UITexture>().height;

        UIEventListener.Get(_parent.Find("Next/btn").gameObject).onClick = StartTrain;

        OnKeyBoardToggle._instance.SetSuccessDelehe(MoveUpdate);
        StartTrain(null);
    }
    public void CreateInnerCompont(UIRelativeGrid grid)
    {
        var go = NGUITools.AddChild(grid.gameObject, PoolManager.Pools["MenuePool"].prefabs["Number_Item"].gameObject);
        go.transform.Find("Title").GetComponent<UILabel>().text = "当前积分：";
        jifenLabel = go.transform.Find("Number").GetComponent<UILabel>();
        grid.repositionNow = true;
        grid.Reposition();
    }

    void ClickGraph(GameObject obj)
    {
        string n = obj.GetComponentInChildren<UILabel>().text;
        // Converts the tile's letter back to its index: 'A' is 65, so 'C' gives 2.
        int v = n[0] - 65;
        Debug.Log(n);
        if (v != _currentNeedTouch)
        {
            Debug.Log("点错了");
            return;
        }
        jifen++;
        jifenLabel.text = jifen.ToString();
        // The spark is moved under _bg so it can take the tile's local position; DestoryAll moves
        // it back out.
        _Spark.parent = _bg;
        _Spark.localPosition = obj.transform.localPosition;
        _Spark.gameObject.SetActive(true);
        _Spark.GetComponent<ParticleSystem>().Play(false);


        GameObject tip_t = NGUITools.AddChild(_bg.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["GameZimu_TipLabel"].gameObject);
        tip_t.transform.parent = _bg;

        Vector3 pos;
        Vector3 source_pos = obj.transform.localPosition;
        tip_t.transform.localPosition = source_pos;
        pos = source_pos;
        TweenPosition.Begin(tip_t, 1, new Vector3(pos.x, pos.y + 100, pos.z));
        TweenAlpha.Begin(tip_t, 1, 0, 0).SetTweenFinished(FloatLabelTweenFinish);
        
        // AddGraph runs before RemoveGraph, so the clicked letter is still in _LivedList and
        // cannot be respawned in this step. The new target is then drawn from the letters left on
        // screen, including any just added.
        AddGraph();
        AddGraph();
        RemoveGraph(v);
        UpdateCurrentNeedTouchGraph(this._LivedList[UnityEngine.Random.Range(0, this._LivedList.Count)]);
        // Destroying the tile leaves a null transform in numberArry, which MoveUpdate then
        // removes.
        NGUITools.Destroy(obj);
    }
    void FloatLabelTweenFinish(GameObject obj)
    {
        NGUITools.Destroy(obj);
    }
    void OnClickContinue(GameObject obj)
    {
        if (!_gamesetttingitem.GameStart)
        {
            return;
        }
        _inputall.text = string.Empty;
    }
    public void OnPassTime()
    {
        this.canTouch = false;
        DestoryAll();
        
        _parent.Find("Next").gameObject.SetActive(true);
        // Shows the score and rebinds the button to restart, replacing the StartTrain binding set
        // in CreateTex.
        _parent.Find("Next").GetComponent<UILabel>().text = "时间到，总分为" + jifen + ",按继续重新开始";
        _parent.Find("Next").GetComponent<UILabel>().color = Color.white;
        UIEventListener.Get(_parent.Find("Next/btn").gameObject).onClick = PassTimeReStart;
    }
    void DestoryAll()
    {
        _LivedList.Clear();
        _DeadList.Clear();
        numberArry.Clear();
        // Reparents the spark first because ClickGraph may have put it under _bg, and
        // DestroyChildren(_bg) would destroy it too.
        _Spark.parent = _parent;
        NGUITools.DestroyChildren(_bg);
    }
    void PassTimeReStart(GameObject obj)
    {
        StartTrain(null);
    }
    void StartTrain(GameObject obj)
    {
        this._gamesetttingitem.InitProgress();

        DestoryAll();
        
        _parent.Find("Next").gameObject.SetActive(false);


        int comparneed = 0;
        // Shuffles 0..25, keeps ten and sorts them. Because comparneed stops at 1, only the
        // smallest of those ten is spawned and every other letter starts in _DeadList; e.g. kept
        // {3, 8, 11, ...} spawns only 'D'.
        var letters = Enumerable.ToList(Enumerable.OrderBy(Enumerable.ToArray(Enumerable.Range(0, 26)), x => Guid.NewGuid()));
        letters.RemoveRange(10, 16);
        letters.Sort();

        for (int i = 0; i < 26; i++)
        {
            if (comparneed < 1 && i == letters[comparneed])
            {
                comparneed++;
                _LivedList.Add(i);
                InstanceGraph(i);

            }
            else
            {
                _DeadList.Add(i);
            }
        }
        Constans.LogArry(_LivedList.ToArray());
        Constans.LogArry(_DeadList.ToArray());

        // Reads the sprite size from the first spawned tile; the loop always spawns one, since
        // letters[0] lies in 0..25.
        spwidth = numberArry[0].trans.GetComponent<UISprite>().width;
        spheight = numberArry[0].trans.GetComponent<UISprite>().height;

        // Random.Range with int bounds excludes the maximum, so this returns 0 and the target is
        // letters[0], the one letter on screen.
        UpdateCurrentNeedTouchGraph(letters[UnityEngine.Random.Range(0, 1)]);
        jifen = 0;
        jifenLabel.text = jifen.ToString();
    }

    private void UpdateCurrentNeedTouchGraph(int v)
    {
        this._currentNeedTouch = v;
        this.CurrentGraph.GetComponentInChildren<UILabel>().text = ((char)(_currentNeedTouch + 65)).ToString();
    }
    /// <summary>
    /// Depth rises by 2 per tile, so each new tile and its label draw above earlier ones, with the
    /// label one above its own sprite.
    /// </summary>
    int nowDepth = 3;
    void InstanceGraph(int value)
    {
        Transform trans = NGUITools.AddChild(this._bg.gameObject,PoolManager.Pools["Graph_Group1"].prefabs["GameZimu_Graph"].gameObject).transform;
        trans.localPosition = new Vector3(UnityEngine.Random.Range(-bgwidth / 2 + 100, bgwidth / 2 - 100), UnityEngine.Random.Range(-bgheight / 2 + 50, bgheight / 2 - 50), 0);
        // Each velocity component lies within ±_NowSpeed, and MoveUpdate scales it by 100 per
        // second, giving at most 200 units per second on each axis.
        Vector2 speed = new Vector2(UnityEngine.Random.Range(-1f * _NowSpeed, 1f * _NowSpeed), UnityEngine.Random.Range(-1f * _NowSpeed, 1f * _NowSpeed));
        UISprite sprite = trans.GetComponent<UISprite>();
        sprite.depth = nowDepth + 1;
        sprite.alpha = 0;
        UILabel label = sprite.transform.GetComponentInChildren<UILabel>();
        label.text = ((char)(value + 65)).ToString();
        label.depth = nowDepth + 2;
        UIEventListener.Get(trans.gameObject).onClick = ClickGraph;
        ZiMuInfo info = new ZiMuInfo(trans, speed);
        numberArry.Add(info);
        nowDepth = nowDepth + 2;
        TweenAlpha.Begin(sprite.gameObject, 0.5f, 1, 0);
    }
    void AddGraph()
    {
        int added = GetGraphInPool();
        if (added >= 0)
        {
            this._LivedList.Add(added);
            this._DeadList.Remove(added);
            InstanceGraph(added);
            Debug.Log("AddGraph:" + added + " " + (char)(added + 65));
            Constans.LogArry(_LivedList.ToArray());
            Constans.LogArry(_DeadList.ToArray());
        }
        else
        {
            Debug.Log("满了");
        }
        
    }
    /// <summary>
    /// Returns a random letter not on screen, or -1 when all 26 are in use, which AddGraph logs as
    /// full.
    /// </summary>
    int GetGraphInPool()
    {
        if (_DeadList.Count > 0)
        {
            return _DeadList[UnityEngine.Random.Range(0, _DeadList.Count)];
        }
        return -1;
    }
    void RemoveGraph(int v)
    {
        _LivedList.Remove(v);
        _DeadList.Add(v);
        Debug.Log("RemoveGraph:" + v + " " + (char)(v + 65));
    }
    /// <summary>
    /// Handed to OnKeyBoardToggle in CreateTex. Each call moves every tile by its velocity times
    /// frame time, and reverses an axis once the tile's edge passes half the background size.
    /// </summary>
    void MoveUpdate()
    {

        for (int i = 0; i < numberArry.Count; i++)
        {

            if (numberArry[i].trans != null)
            {

                float x = numberArry[i].trans.localPosition.x + numberArry[i].speed.x * Time.deltaTime * 100;
                float y = numberArry[i].trans.localPosition.y + numberArry[i].speed.y * Time.deltaTime * 100;
                if (x - spwidth / 2 < -bgwidth / 2 || x + spwidth / 2 > bgwidth / 2)
                {
                    numberArry[i].speed.x *= -1;
                }
                if (y - spheight / 2 < -bgheight / 2 || y + spheight / 2 > bgheight / 2)
                {
                    numberArry[i].speed.y *= -1;
                }
                numberArry[i].trans.localPosition = new Vector3(x, y, 0);
            }
            else
            {
                // i-- keeps the loop from skipping the entry that shifts into slot i after the
                // removal.
                numberArry.Remove(numberArry[i]);
                i--;
            }
        }
    }

}
