/*
 * Runs a level-based game in which items belonging to camps send half their count as moving cells
 * at other items. Start loads every level from an XML file into LevelInfo, and the start button
 * then calls LoadLevel, which builds the items for the saved level. The player presses an own
 * item, drags across more own items and releases over a target; OnItemPress passes the selection
 * to AttackTarget, which spawns cells into celllist. Each frame Update moves cells, applies
 * arrivals, regroups items by camp into AIVirusList sorted by count, checks for a win or loss, and
 * lets each camp other than the neutral and player camps attack every three seconds through
 * GetAIAttackInfo. The flags _isPause and _isOver gate the frame logic, and every restart path
 * destroys the old children before LoadLevel refills itemList.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Xml;
using PathologicalGames;

public class GameVirusConfig : MonoBehaviour
{
    private Transform _mainTrans;               //main节点
    private Transform _startTrans;              //开始节点
    private Transform _lineparent;              //线的父亲节点
    private Transform _cellparent;              //细胞的父亲节点
    private Transform _resultTrans;             //结果节点
    private UILabel _levellabel;

    /// <summary>
    /// One-based level number; LoadLevel reads LevelInfo[_nowLevel - 1].
    /// </summary>
    private int _nowLevel=1;                    //当前的关卡
    /// <summary>
    /// Game objects of the own items gathered during the current press and drag, in the order they
    /// were touched; a press adds the first one.
    /// </summary>
    List<GameObject> choosedObjList = new List<GameObject>();
    /// <summary>
    /// Line widgets reused by index across drags; they are hidden, never destroyed.
    /// </summary>
    List<GameObject> LineObjList = new List<GameObject>();
    List<GameVirusItem> itemList = new List<GameVirusItem>();   //细菌列表
    /// <summary>
    /// One entry per XML level element, in file order.
    /// </summary>
    List<List<GameVirusinfo>> LevelInfo = new List<List<GameVirusinfo>>();  //关卡信息数组
    List<GameVirusCell> celllist = new List<GameVirusCell>();   //细胞数组
    /// <summary>
    /// Reassigned on each AI turn with the list from GetAIAttackInfo, whose first element is the
    /// target.
    /// </summary>
    List<GameVirusItem> AIAttackList = new List<GameVirusItem>();   //AI攻击数组

    /// <summary>
    /// Cells that reached their target are deactivated and queued here, so AttackTarget can reuse
    /// them instead of instantiating new ones.
    /// </summary>
    Queue<GameVirusCell> cellPoolQueue = new Queue<GameVirusCell>();    //细胞对象池队列

    /// <summary>
    /// Item under the pointer during a drag; on release it becomes the destination passed to
    /// AttackTarget.
    /// </summary>
    private GameVirusItem TargetObj;

    bool _canTouch;
    bool _isOver;
    bool _isPause;
    /// <summary>
    /// Indexed by (int)VirusCamp; rebuilt every frame and sorted by descending virusNum.
    /// </summary>
    List<GameVirusItem>[] AIVirusList;
    /// <summary>
    /// Seconds accumulated per camp since its last AI decision; LoadLevel resets them all to zero.
    /// </summary>
    float[] AIUpdateTimer;
    Color[] campColor = { Color.gray, new Color(1, 114 / 255.0f, 118 / 255.0f), new Color(1, 238 / 255.0f, 32 / 255.0f), new Color(73 / 255.0f, 193 / 255.0f, 1), new Color(80 / 255.0f, 80 / 255.0f, 80 / 255.0f) };
    /// <summary>
    /// Indexed by a neutral item's virustype; multiplies its distance when the AI picks the nearest
    /// neutral target, so a lower factor makes that type look closer.
    /// </summary>
    float[] AttackNomalFac = { 1, 0.3f, 0.4f, 0.3f, 0.3f };
    /// <summary>
    /// Indexed by an enemy item's virustype; multiplies its virusNum when the AI ranks enemy
    /// targets by cost.
    /// </summary>
    float[] AttackEnmeyFac = { 1, 0.8f, 0.9f, 2f, 0.8f };


    // Use this for initialization
    void Start()
    {
        // Child names are looked up once here; later code depends on main containing result,
        // lineparent, cellparent, levellabel and itemparent.
        _mainTrans = transform.Find("main");
        _resultTrans = _mainTrans.Find("result");
        _startTrans = transform.Find("start");
        _lineparent = _mainTrans.Find("lineparent");
        _cellparent = _mainTrans.Find("cellparent");
        _levellabel = _mainTrans.Find("levellabel").GetComponent<UILabel>();

        // Must run before any LoadLevel call, since LoadLevel indexes LevelInfo.
        LoadXml();                  //加载xml文件
        BindButton();               //绑定按钮


        _isPause = true;
        _isOver = false;

        // Both arrays are sized to the number of VirusCamp names, so a camp cast to int can index
        // them.
        AIUpdateTimer = new float[Enum.GetNames(typeof(VirusCamp)).Length];
        AIVirusList = new List<GameVirusItem>[Enum.GetNames(typeof(VirusCamp)).Length];
        AIAttackList = new List<GameVirusItem>();
        for (int i = 0; i < AIVirusList.Length; i++)
        {
            AIVirusList[i] = new List<GameVirusItem>();
        }

        ChangeScene(0);
    }

    private void BindButton()
    {
        UIEventListener.Get(_startTrans.Find("startbtn").gameObject).onClick = OnStartClick;
        UIEventListener.Get(_resultTrans.Find("backBtn").gameObject).onClick = OnBackToMain;
    }

    /// <summary>
    /// Items are left in place here; OnStartClick destroys them before the next level is built.
    /// </summary>
    private void OnBackToMain(GameObject obj)
    {
        ChangeScene(0);
        NGUITools.DestroyChildren(_cellparent);
        celllist.Clear();
        _isOver = true;

        _isPause = true;
        _canTouch = false;
    }


    /// <summary>
    /// 开始
    /// </summary>
    /// <param name="obj"></param>
    private void OnStartClick(GameObject obj)
    {
        // Resumes from the level saved in PlayerPrefs, defaulting to 1; EndGame stores the next
        // level after a win.
        ChangeScene(1);
        NGUITools.DestroyChildren(_cellparent);
        celllist.Clear();
        NGUITools.DestroyChildren(_mainTrans.Find("itemparent"));
        _resultTrans.gameObject.SetActive(false);
        _nowLevel = PlayerPrefs.GetInt(Globe.PlayerPrefsKey.virusgamelevel, 1);
        LoadLevel();
    }


    /// <summary>
    /// 重新开始，点击结果提示框,破关后最后一关直接NEWGAME
    /// </summary>
    /// <param name="obj"></param>
    private void OnNewGame(GameObject obj)
    {
        // Bound to the result button after a win at level 15 or above; resets progress in memory
        // and in PlayerPrefs, then loads level 1.
        NGUITools.DestroyChildren(_cellparent);
        celllist.Clear();
        NGUITools.DestroyChildren(_mainTrans.Find("itemparent"));
        _nowLevel = 1;
        _levellabel.text = string.Format("第{0}关",_nowLevel);
        PlayerPrefs.SetInt(Globe.PlayerPrefsKey.virusgamelevel, 1);
        LoadLevel();
        Debug.Log(_nowLevel);
        _resultTrans.gameObject.SetActive(false);
    }

    private void OnNextGame(GameObject obj)
    {
        // Bound only after a win below level 15; advances one level without writing PlayerPrefs,
        // because EndGame has already saved it.
        NGUITools.DestroyChildren(_cellparent);
        celllist.Clear();
        NGUITools.DestroyChildren(_mainTrans.Find("itemparent"));
        _nowLevel++;
        LoadLevel();
        Debug.Log(_nowLevel);
        _resultTrans.gameObject.SetActive(false);
    }

    private void OnRestartGame(GameObject obj)
    {
        // Bound after a loss; reloads the same _nowLevel.
        NGUITools.DestroyChildren(_cellparent);
        celllist.Clear();
        NGUITools.DestroyChildren(_mainTrans.Find("itemparent"));
        LoadLevel();
        Debug.Log(_nowLevel);
        _resultTrans.gameObject.SetActive(false);
    }

    private void ChangeScene(int t)
    {
        // 0 shows the start screen and 1 the game screen; any other value hides both.
        Transform[] trans = { _startTrans, _mainTrans };
        trans[0].gameObject.SetActive(0 == t);
        trans[1].gameObject.SetActive(1 == t);
    }


    // Update is called once per frame
    void Update()
    {
        // The keyboard shortcuts run before the pause check, so they also work on the result
        // screen: N advances while a further level exists, and C reloads the current one. Neither
        // hides the result panel.
        if (Input.GetKeyDown(KeyCode.N) && _nowLevel < LevelInfo.Count)
        {
            NGUITools.DestroyChildren(_cellparent);
            celllist.Clear();
            _nowLevel++;
            NGUITools.DestroyChildren(_mainTrans.Find("itemparent"));
            LoadLevel();
            Debug.Log(_nowLevel);
        }
        if (Input.GetKeyDown(KeyCode.C))
        {
            NGUITools.DestroyChildren(_cellparent);
            celllist.Clear();
            NGUITools.DestroyChildren(_mainTrans.Find("itemparent"));
            LoadLevel();
            Debug.Log(_nowLevel);
        }

        if (_isOver || _isPause)
            return;             //破关或暂停不会进行任何动作
        for (int j = 0; j < celllist.Count; j++)
        {
            // Flagged cells stay in celllist until the backward sweep at the end of this frame, so
            // they must be skipped here.
            if (celllist[j].canRemove)
                continue;       //若细胞消失就不需要计算运动
            celllist[j].updateMove(Time.deltaTime);      //更新细胞移动方向
            //判断角点与细菌的关系，用于判断细胞是否与被攻击目标相遇
            for (int i = 0; i < itemList.Count; i++)
            {
                // A cell within radius + 20 counts as touching. Example: SizeCircle 101 gives an
                // integer radius of 50, so contact starts at distance 70 and arrival at 50.
                int radius = itemList[i].SizeCircle / 2;
                Vector3 distancevec = itemList[i].transform.localPosition - celllist[j].transform.localPosition;
                
                float distance = distancevec.magnitude;
                if (Mathf.Abs(distance) <= radius + 20)
                {
                    if (itemList[i] == celllist[j]._toCell)
                    {
                        // Only the destination absorbs the cell, and only once the cell is inside
                        // the radius itself; the 20-unit margin alone does nothing for it.
                        if (Mathf.Abs(distance) <= radius)
                        {
                            itemList[i].UpdateProduction(celllist[j]);      //到达目标细菌位置，修改细菌数量
                            // The cell returns to the pool at once but leaves celllist only in the
                            // sweep below.
                            cellPoolQueue.Enqueue(celllist[j]);             //将细胞放入对象池
                            celllist[j].gameObject.SetActive(false);
                            celllist[j].canRemove = true;
                        }
                    }
                    else if (itemList[i] != celllist[j]._fromCell)      //细胞飞行过程中碰触到非目标、非出发细菌，滚动方向
                    {
                        // Any other item except the cell's source deflects it.
                        celllist[j].veerFrom(distancevec, radius);
                    }
                }
            }
            celllist[j].updatePos(Time.deltaTime);
        }

        for (int i = 0; i < AIVirusList.Length; i++)
        {
            // Groups are rebuilt from scratch each frame, so they reflect each item's viruscamp as
            // of this frame.
            AIVirusList[i].Clear();
        }
        bool issuccess = true;
        for (int i = 0; i < itemList.Count; i++)
        {
            int id= (int)itemList[i].viruscamp;
            AIVirusList[id].Add(itemList[i]);
            // Any item whose camp compares greater than VirusCamp.Self keeps issuccess false.
            if (itemList[i].viruscamp > VirusCamp.Self)
            { issuccess = false; }
            itemList[i].UpdateProduction(Time.deltaTime);
        }

        for (int i = 0; i < AIVirusList.Length; i++)
        {
            // Sorted descending, so index 0 is each camp's largest item and the last index its
            // smallest; GetAIAttackInfo relies on this order.
            AIVirusList[i].Sort((GameVirusItem A,GameVirusItem B)=>CompareVirusNum(A,B));
        }
        //胜负标准：我和AI都没有，则胜利，我们有AI没有，为胜利
        if (AIVirusList[(int)VirusCamp.Self].Count <= 0||issuccess)
        {
            // EndGame receives issuccess, so an empty player camp with no higher camp left still
            // counts as a win. The early return skips the AI and cell cleanup for this frame.
            EndGame(issuccess);
            _isOver = true;
            return;
        }

        //更新AI操作
        for (int i = 0; i < AIUpdateTimer.Length; i++)
        {
            // Neutral and player camps never act on their own.
            if (i == (int)VirusCamp.normal || i == (int)VirusCamp.Self)
                continue;
            AIUpdateTimer[i] += Time.deltaTime;
            // Each AI camp decides at most once every three seconds, and its timer resets even
            // when no attack is possible.
            if (AIVirusList[i].Count > 0 && AIUpdateTimer[i] >= 3)
            {
                AIAttackList = GetAIAttackInfo(i);      //AI 获取攻击列表
                // Fewer than two entries means there is no target or no sender. AttackTarget skips
                // element 0 because it equals the target.
                if (AIAttackList.Count >= 2)
                {
                    AttackTarget(AIAttackList, AIAttackList[0]);        //发动攻击
                }


                AIUpdateTimer[i] = 0;
            }
        }

        //清除细胞
        for (int i = celllist.Count - 1; i >= 0; i--)
        {
            if (celllist[i].canRemove)
            {
                celllist.Remove(celllist[i]);
            }
        }
    }

    private int CompareVirusNum(GameVirusItem A,GameVirusItem B)
    {
        // Puts the larger virusNum first; for example, 12 against 5 returns -1.
        return A.virusNum > B.virusNum ? -1 : (A.virusNum == B.virusNum ? 0 : 1);

    }

    private List<GameVirusItem> GetAIAttackInfo(int enmyid)
    {
        // Builds an attack plan for camp enmyid: element 0 is the target and the rest are that
        // camp's senders, or the list is empty. Neutral items are preferred while any exist;
        // otherwise the cheapest smallest item of another camp is chosen.
        List<GameVirusItem> newlist = new List<GameVirusItem>();
        float minDisTance = 99999;
        int minEnmyNum = 99999;
        GameVirusItem Attackobj = null;
        GameVirusItem Attackenmy = null;

        if (AIVirusList[(int)VirusCamp.normal].Count > 0)             //若中立阵营有数量
        {
            for (int j = 0; j < AIVirusList[enmyid].Count; j++)         //按距离设置
            {
                for (int i = 0; i < AIVirusList[(int)VirusCamp.normal].Count; i++)
                {
                    // Every pair of own item and neutral item is weighed. Example: a 500-unit gap
                    // with factor 0.3 scores 150 and beats an unweighted 200-unit gap.
                    float newdistance = Vector3.Distance(AIVirusList[enmyid][j].transform.localPosition, AIVirusList[(int)VirusCamp.normal][i].transform.localPosition) * AttackNomalFac[(int)AIVirusList[(int)VirusCamp.normal][i].virustype];
                    int nid = AIVirusList[(int)VirusCamp.normal][i].virusid;
                    // AttackRecord, filled by SetAttackRecord in AttackTarget, stops the camp from
                    // choosing a target it has already sent cells to.
                    if (newdistance < minDisTance && AIVirusList[enmyid][j].AttackRecord[nid]==0)
                    {
                        bool hasattack = false;
                        for (int k = 0; k < AIVirusList[enmyid].Count; k++)             //这部分计算是为了确认是否具有对应可行性
                        {
                            // A target is rejected if any item of this camp has a record for it,
                            // not just the current sender.
                            if (AIVirusList[enmyid][k].AttackRecord[nid] > 0)
                            {
                                hasattack = true;
                                break;
                            }
                        }
                        if (!hasattack)
                        {
                            Attackobj = AIVirusList[(int)VirusCamp.normal][i];
                            Attackenmy = AIVirusList[enmyid][j];
                            minDisTance = newdistance;
                        }
                    }
                }
            }

            if (Attackobj != null)
            {
                // Only the single closest sender is returned, together with the target.
                newlist.Add(Attackobj);
                newlist.Add(Attackenmy);
            }
        }
        else
        {
            //中立阵营没数量，优先攻击其他阵营数量最少的病毒
            for (int j = 1; j < AIVirusList.Length; j++)             //遍历菌数组，获取数量最少的病毒
            {
                if (j == enmyid || AIVirusList[j].Count == 0)
                    continue;
                // Because of the descending sort, only each camp's smallest item is considered.
                int count = AIVirusList[j].Count - 1;       //目标最后一个病毒
                int type = (int)AIVirusList[j][count].virustype;
                // Cost is virusNum weighted by AttackEnmeyFac. The cheapest candidate without a
                // record wins, and its cost is rounded up; for example, 7 × 0.8 = 5.6 becomes 6.
                if (AIVirusList[j][count].virusNum * AttackEnmeyFac[type] < minEnmyNum)
                {
                    int nid = AIVirusList[j][count].virusid;
                    bool hasattack = false;
                    for (int k = 0; k < AIVirusList[enmyid].Count; k++)             //这部分计算是为了确认是否具有对应可行性
                    {
                        if (AIVirusList[enmyid][k].AttackRecord[nid] > 0)
                        {
                            hasattack = true;
                            break;
                        }
                    }
                    if (!hasattack)
                    {
                        Attackobj = AIVirusList[j][count];
                        minEnmyNum = Mathf.CeilToInt(AIVirusList[j][count].virusNum * AttackEnmeyFac[type]);
                    }
                }
            }
            // minEnmyNum starts at 99999, so a value below 999 means a candidate was picked.
            if (minEnmyNum < 999)               //找到符合条件的病毒
            {
                newlist.Add(Attackobj);
                // Senders are added from the largest down, and each one reduces the remaining cost
                // by half its count, matching what AttackTarget sends. Example: for cost 10 with
                // senders 60 and 8, 10 - 30 = -20 ends the loop with one sender; with 40 and 8 the
                // cost only falls to -14, so the plan is dropped.
                for (int j = 0; j < AIVirusList[enmyid].Count && minEnmyNum > -20; j++)      //AI病毒除2，减去目标打死所需数量
                {
                    newlist.Add(AIVirusList[enmyid][j]);
                    minEnmyNum -= AIVirusList[enmyid][j].virusNum / 2;
                }
                if (minEnmyNum > -20)         //单独计算，病毒总数还不够直接打死，剔除AI控制
                {
                    newlist.Clear();    
                }
            }
        }
        Debug.Log("list "+newlist.Count);
        return newlist;         
    }


    private GameVirusItem GetHoverObj(Vector3 mousePoint)
    {
        // Square hit test centred on each item, using the bg sprite's width as the side; where
        // items overlap, the later item in itemList wins. mousePoint must be in the same space as
        // the items' localPosition.
        GameVirusItem HoverObj = null;
        for (int i = 0; i < itemList.Count; i++)
        {
            int radius = itemList[i].transform.Find("bg").GetComponent<UISprite>().width;
            if (Mathf.Abs(mousePoint.x - itemList[i].transform.localPosition.x) < radius / 2)
            {
                if (Mathf.Abs(mousePoint.y - itemList[i].transform.localPosition.y) < radius / 2)
                {
                    HoverObj = itemList[i];
                }
            }
        }
        return HoverObj;
    }

    private void EndGame(bool issuccess)
    {
        Debug.Log("EndGame");
        // Fades the result panel in over one second from zero alpha. Assigning onClick below
        // replaces any earlier handler, so only the handler for this result fires.
        _resultTrans.GetComponent<UIPanel>().alpha = 0;
        TweenAlpha.Begin(_resultTrans.gameObject, 1, 1,0);
        _resultTrans.Find("resultlabel").GetComponent<UITexture>().mainTexture = issuccess ? Resources.Load("texture/game/cleanstar/cleanst_pass") as Texture : Resources.Load("texture/game/cleanstar/cleanst_failed") as Texture;
        if (issuccess)
        {
            // On a win below level 15 the button moves to the next level and progress is saved; at
            // 15 or above it starts a new game.
            _resultTrans.Find("nextBtn").GetComponent<UISprite>().spriteName = _nowLevel < 15 ? "cleanst_nextlevel" : "cleanst_newgame";
            if (_nowLevel < 15)
            {
                UIEventListener.Get(_resultTrans.Find("nextBtn").gameObject).onClick = OnNextGame;
                PlayerPrefs.SetInt(Globe.PlayerPrefsKey.virusgamelevel, _nowLevel + 1);
            }
            else
                UIEventListener.Get(_resultTrans.Find("nextBtn").gameObject).onClick = OnNewGame;
        }
        else
        {
            _resultTrans.Find("nextBtn").GetComponent<UISprite>().spriteName = "cleanst_replay";
            UIEventListener.Get(_resultTrans.Find("nextBtn").gameObject).onClick = OnRestartGame;
        }
        _resultTrans.gameObject.SetActive(true);
        _canTouch = false;
    }

    #region 加载关卡

    private void LoadLevel()
    {
        // With an empty LevelInfo, for example after a missing XML file, the flags are left
        // unchanged and nothing is built.
        if (LevelInfo.Count<1)
        {
            Debug.LogError("LevelInfo.Count<1");
            return;
        }
        // Only itemList is cleared here; callers must destroy itemparent's children first, or old
        // items stay on screen.
        itemList.Clear();
        List<GameVirusinfo> list = LevelInfo[_nowLevel - 1];
        for (int i = 0; i < list.Count; i++)
        {
            // Each item is instantiated under itemparent from the GamePool prefab, gets a new
            // GameVirusItem configured from entry i, and is named by its index.
            Transform virusitem = NGUITools.AddChild(_mainTrans.Find("itemparent").gameObject, PoolManager.Pools["GamePool"].prefabs["GameVirusItem"].gameObject).transform;
            GameVirusItem item = virusitem.gameObject.AddComponent<GameVirusItem>();
            item.SetGameVirus(list, i);
            virusitem.name = i.ToString();
            itemList.Add(item);     //具体的virustemp使用localposition
            UIEventListener.Get(virusitem.gameObject).onHover = OnItemHover;
            UIEventListener.Get(virusitem.gameObject).onDrag = OnDrag;
            UIEventListener.Get(virusitem.gameObject).onPress = OnItemPress;
        }
        _levellabel.text = String.Format("第{0}关", _nowLevel);
        // Fresh timers make every AI camp wait a full three seconds after the level starts.
        AIUpdateTimer = new float[Enum.GetNames(typeof(VirusCamp)).Length];

        _isOver = false;
        _isPause = false;
        _canTouch = true;
    }

    #endregion 加载关卡

    #region 事件及动作
    private void OnDrag(GameObject obj, Vector2 dela)
    {
        // Ignored unless a press on an own item has started a selection. Own items swept over join
        // the selection, and any item under the pointer becomes TargetObj.
        if (choosedObjList.Count == 0)
            return;
        // Converts the screen position to world space and then to this object's local space, for
        // comparison with item localPositions in GetHoverObj.
        var newpos = transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        GameVirusItem item = GetHoverObj(newpos);
        if (item != null)
        {
            if (item.viruscamp == VirusCamp.Self)
            {
                if (!choosedObjList.Contains(item.gameObject))
                {
                    choosedObjList.Add(item.gameObject);        //玩家阵营，滑动这将拖到的对象添加到数组中
                }
            }

            DisActiveTargetTag();       //反激活目标
            TargetObj = item;           
            item.ShowHover(true);   //展示当前目标标识
            LineToTarget(newpos);       //划线
        }
        else
        {
            DisActiveTargetTag();       //反激活目标
            LineToTarget(newpos);       //划线
        }
    }
    private void DisActiveTargetTag()
    {
        // Clears the marker on the previous target: own items hide their tag, other items their
        // hover.
        if (TargetObj != null)
        {
            if (TargetObj.viruscamp == VirusCamp.Self)
            {
                TargetObj.ShowTag(false);
            }
            else
            {
                TargetObj.ShowHover(false);
            }
            TargetObj = null;
        }
    }

    private void OnItemPress(GameObject obj, bool state)
    {
        // Press down starts a selection only on an own item, and only when nothing is selected
        // yet.
        if (state)
        {
            VirusCamp camp = obj.GetComponent<GameVirusItem>().viruscamp;
            if (choosedObjList.Count == 0 && camp == VirusCamp.Self)
            {
                choosedObjList.Add(obj);        //添加对象
                obj.GetComponent<GameVirusItem>().ShowCircle(true);
                obj.GetComponent<GameVirusItem>().ShowTag(false);
            }
        }else{
            // On release, every selected own item is sent at TargetObj, then the selection, target
            // marker and lines are cleared. Releasing over no item sends nothing, because
            // AttackTarget ignores a null target.
            List<GameVirusItem> attackobjs = new List<GameVirusItem>();
            for (int i = 0; i < choosedObjList.Count; i++)
            {
                choosedObjList[i].GetComponent<GameVirusItem>().ShowCircle(false);
                if (choosedObjList[i].GetComponent<GameVirusItem>().viruscamp == VirusCamp.Self)
                {
                    attackobjs.Add(choosedObjList[i].GetComponent<GameVirusItem>());
                }
            }
            AttackTarget(attackobjs,TargetObj);
            DisActiveTargetTag();       //反激活目标
            choosedObjList.Clear();
            DisActiveLine();
        }
    }

    private void AttackTarget(List<GameVirusItem> attackobjs,GameVirusItem target)
    {
        if (target != null)
        {
            for (int i = 0; i < attackobjs.Count; i++)
            {
                GameVirusItem it = attackobjs[i];
                // Each sender other than the target keeps the larger half and sends the rest; for
                // example, 9 sends 4 and keeps 5. Senders below 2 are skipped because half would
                // be zero.
                if (it == target||it.virusNum<2 )
                    continue;               //没有病毒和自己不需要操作

                int manynum = it.virusNum / 2;      //本身存在没派出的病菌
                it.virusNum -= manynum;
                it.UpdateLabel();

                it.SetAttackRecord(target.virusid, manynum);        //AI用的，记录该ID对象已经派出病菌数量
                for (int j = 0; j < manynum; j++ )
                {
                    GameVirusCell cell = null;
                    // A pooled cell is taken while index j is below the pool's current size;
                    // otherwise a new cell is instantiated under cellparent.
                    if (j <= cellPoolQueue.Count - 1)
                    {
                        cell = cellPoolQueue.Dequeue();     //如果对象池队列还存在细胞，则取出
                    }
                    if (cell == null)
                    {
                        cell = NGUITools.AddChild(_cellparent.gameObject, PoolManager.Pools["GamePool"].prefabs["GameVirusCellItem"].gameObject).transform.GetComponent<GameVirusCell>();
                    }
                    cell.gameObject.SetActive(true);
                    cell.Init(it, target);
                    celllist.Add(cell);
                }
            }
        }
    }

    private void LineToTarget(Vector3 MousePoint)
    {
        // Hides every line, then shows one per selected item, starting on that item's circle edge
        // and pointing at the target centre or at the pointer. Stops at the first selected item
        // that is itself the target, which leaves the later lines hidden.
        DisActiveLine();
        Vector3 targetpoint = TargetObj == null ? MousePoint : TargetObj.transform.localPosition;
        for (int i = 0; i < choosedObjList.Count; i++)
        {
            if (TargetObj != null &&choosedObjList[i]== TargetObj.gameObject)
            {
                return;
            }
            Vector3 vec = targetpoint - choosedObjList[i].transform.localPosition;
            // Example: vec (300, 400) gives about 53.13 degrees; with SizeCircle 100 the line
            // starts at the centre plus (30, 40) and is 450 wide, minus the target radius when
            // there is a target.
            float degree = Mathf.Atan2(vec.y, vec.x) * 180 / Mathf.PI;
            Transform lineTrans = null;
            // A new line is created only when more items are selected than in any earlier drag.
            if (i > LineObjList.Count - 1)
            {
                lineTrans = NGUITools.AddChild(_lineparent.gameObject, PoolManager.Pools["GamePool"].prefabs["VirusGame_Line"].gameObject).transform;
                LineObjList.Add(lineTrans.gameObject);
            }
            else
            {
                lineTrans = LineObjList[i].transform;
                lineTrans.gameObject.SetActive(true);
            }

            GameVirusItem tempitem= choosedObjList[i].GetComponent<GameVirusItem>();
            lineTrans.localPosition = choosedObjList[i].transform.localPosition + new Vector3(Mathf.Cos(degree * Mathf.PI / 180) * tempitem.SizeCircle/2, Mathf.Sin(degree * Mathf.PI / 180) * tempitem.SizeCircle / 2, 0);
            lineTrans.localEulerAngles = new Vector3(0, 0, degree);
            int distance = Mathf.RoundToInt(vec.magnitude) - tempitem.SizeCircle/2;
            if (TargetObj != null)
                distance -= TargetObj.SizeCircle / 2;
            lineTrans.GetComponent<UIWidget>().width = distance;
        }
    }

    private void DisActiveLine()
    {
        for (int i = 0; i < LineObjList.Count; i++)
        {
            LineObjList[i].gameObject.SetActive(false);
        }
    }

    private void OnItemHover(GameObject obj, bool state)
    {
        // Hover highlighting follows the pointer for any item, independent of the selection.
        obj.GetComponent<GameVirusItem>().ShowHover(state);
    }

    #endregion 事件及动作

    #region 读取关卡xml
    private void LoadXml()
    {
        // Every level element under every Tip element becomes one level. Its camp, pos, size and
        // classtype attributes hold one semicolon-separated entry per item, with pos and size as
        // comma pairs; entries without exactly two parts are skipped. Only a missing file is
        // caught.
        XmlDocument xmloc = new XmlDocument();
        try
        {
            xmloc.Load(Application.streamingAssetsPath + "/gamevirus.xml");
            XmlElement xmlclient = xmloc.DocumentElement;
            XmlNodeList xmlTip = xmlclient.GetElementsByTagName("Tip");
            for (int i = 0; i < xmlTip.Count; i++)
            {
                XmlNode xnote = xmlTip.Item(i);
                XmlNodeList InfoList = ((XmlElement)xnote).GetElementsByTagName("level");

                for (int j = 0; j < InfoList.Count; j++)
                {
                    string text = ((XmlElement)InfoList[j]).GetAttribute("camp");
                    string posstring = ((XmlElement)InfoList[j]).GetAttribute("pos");
                    string sizestring = ((XmlElement)InfoList[j]).GetAttribute("size");
                    string typestring = ((XmlElement)InfoList[j]).GetAttribute("classtype");


                    string[] textlist = text.Split(';');        //病毒阵营
                    string[] sizelsting = sizestring.Split(';');//病毒大小
                    string[] poslist = posstring.Split(';');    //病毒位置
                    string[] typelist = typestring.Split(';');  //病毒类型


                    List<GameVirusinfo> infolist = new List<GameVirusinfo>();
                    for (int k = 0; k < textlist.Length; k++)
                    {
                        string[] size = sizelsting[k].Split(',');       //分割size宽、高
                        string[] pos = poslist[k].Split(',');           //分割位置X、Y
                        if (size.Length == 2 && pos.Length == 2)
                        {
                            Vector2Int virusSize = new Vector2Int(int.Parse(size[0]), int.Parse(size[1]));                         //病毒大小
                            Vector2 virusPos = new Vector2(int.Parse(pos[0]), int.Parse(pos[1]));                                 //病毒位置
                            GameVirusinfo newinfo;
                            // Coordinates are scaled from a 1920-wide layout to the current screen
                            // width; for example, at 1280 wide, pos (300, 150) becomes (200, 100),
                            // truncated to integers.
                            float scale = Screen.width / 1920f;

                            newinfo.size = new Vector2Int((int)(virusSize.x * scale), (int)(virusSize.y * scale));
                            newinfo.pos = new Vector2((int)(virusPos.x * scale), (int)(virusPos.y * scale));
                            // Camp and type are read as integers and cast to their enums.
                            newinfo.vcamp = (VirusCamp)int.Parse(textlist[k]);                      //病毒阵营
                            newinfo.vtype = (VirusType)int.Parse(typelist[k]);                     //病毒类型
                            infolist.Add(newinfo);
                        }
                    }

                    LevelInfo.Add(infolist);
                    Debug.Log(infolist.Count);
                }
            }
        }
        catch (System.IO.FileNotFoundException e)
        {
            Debug.LogError(e.FileName + "not found");
        }
    }

    private void BianLi()
    {
        // Builds one level element string from the items now under itemparent, in the attribute
        // format LoadXml parses, and writes it to the log.
        string def = string.Empty;
        string str = "\"";
        string str2 = "\"";
        string str3 = "\"";
        string str4 = "\"";
        Transform grid = _mainTrans.Find("itemparent");
        for (int i = 0; i < grid.childCount; i++)
        {
            Transform child = grid.GetChild(i);
            str += Mathf.RoundToInt(child.localPosition.x).ToString();
            str += ",";
            str += Mathf.RoundToInt(child.localPosition.y).ToString();
            str2 += (int)child.GetComponent<GameVirusItem>().virustype;
            str4 += (int)child.GetComponent<GameVirusItem>().viruscamp;
            str3 += child.Find("bg").GetComponent<UIWidget>().width;
            str3 += ",";
            str3 += child.Find("bg").GetComponent<UIWidget>().height;
            if (i != grid.childCount - 1)
            {
                str += ";";
                str2 += ";";
                str3 += ";";
                str4 += ";";
            }
            else
            {
                str += "\"";
                str2 += "\"";
                str4 += "\"";
                str3 += "\"";
            }
        }
        def += "<level size=" + str3 + " pos=" + str + " classtype=" + str2 + " camp=" + str4 + "></level>";
        def += "\n";
        Debug.Log(def);
    }
    #endregion xml
}
