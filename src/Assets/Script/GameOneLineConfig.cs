/*
 * Runs a one-stroke drawing puzzle. Level segments are read from an XML file in StreamingAssets
 * into LevelInfo and spawned as static lines under LineParent. The player drags one dynamic
 * LineRenderer across them. Start wires the drag and button handlers, then calls CreateTex, which
 * loads the levels, builds level 1 and shows the start screen; ChangeScene switches between the
 * start, rule, level-select and game screens. Drag and UpdateLine grow or trim the stroke, and
 * each piece added or removed passes through JustifyLine. JustifyLine updates the crossed static
 * lines and ends the level once every static line reports an EnterCout of 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System;

public class GameOneLineConfig : MonoBehaviour
{

    Transform _Parent;
    MonoBehaviour _Mono;
    GameSettingItem _gamesetttingitem;


    //line
    LineRenderer linerender;
    LineCreator lineCreate;

    Transform _mainTrans;
    Transform _startTrans;
    Transform _ruleTrans;
    Transform _levelTrans;
    Transform _AnchorTrans;

    Transform _ResultTrans;
    UILabel _levelText;

    Vector3 deltaPosition;
    bool candrawLine;

    Transform LineParent;

    /// <summary>
    /// One inner list of segments per level. Level N is at index N - 1, so _LevelNum must stay
    /// between 1 and LevelInfo.Count.
    /// </summary>
    List<List<onelineinfo>> LevelInfo = new List<List<onelineinfo>>();

    /// <summary>
    /// Current level, 1-based; CreateLine reads LevelInfo[_LevelNum - 1].
    /// </summary>
    int _LevelNum=1;

    bool isGameOver;

    /// <summary>
    /// Backward drag distance carried between Drag calls. A stroke point is removed only once this
    /// exceeds the last segment's length, and AddPoint resets it to zero.
    /// </summary>
    float OverLayDeleteLenth;
    private void Start()
    {
        _mainTrans = transform.Find("main");
        _startTrans = transform.Find("start");
        _ruleTrans = transform.Find("rule");
        _levelTrans = transform.Find("level");
        LineParent = _mainTrans.Find("LineParent");
        lineCreate =  _mainTrans.Find("Board").GetComponent<LineCreator>();
        _AnchorTrans = _mainTrans.Find("anchor");
        _ResultTrans = _mainTrans.Find("result");
        _levelText = _mainTrans.Find("levelText").GetComponent<UILabel>();


        // The game screen itself receives the pointer events, so drawing works anywhere on it, not
        // only over the board.
        UIEventListener.Get(_mainTrans.gameObject).onDrag = Drag;
        UIEventListener.Get(_mainTrans.gameObject).onDragStart = DragStart;
        UIEventListener.Get(_mainTrans.gameObject).onDragEnd = DragEnd;
        UIEventListener.Get(_mainTrans.gameObject).onPress = OnPress;

        CreateTex(transform, null, null);
        BindButton();
    }

    /// <summary>
    /// Stores the given parent, settings item and behaviour, then creates the dynamic stroke. It
    /// must run after Start has found _mainTrans and the other children, because CreateLine and
    /// ChangeScene use them.
    /// </summary>
    public void CreateTex(Transform parent, GameSettingItem gamesettingItem, MonoBehaviour mono)
    {
        _Parent = parent;
        _gamesetttingitem = gamesettingItem;
        _Mono = mono;

        linerender = GameObject.Instantiate(Resources.Load("Prefab/line_dymic") as GameObject, transform).GetComponent<LineRenderer>();
        linerender.transform.parent = _mainTrans;


        LoadXml();

        CreateLine();
        ChangeScene(0);
    }

    void BindButton()
    {
        UIEventListener.Get(_startTrans.Find("startbtn").gameObject).onClick = OnStartClick;
        UIEventListener.Get(_startTrans.Find("rulebtn").gameObject).onClick = OnRuleClick;

        UIEventListener.Get(_ruleTrans.Find("backbtn").gameObject).onClick = BackToStart;
        UIEventListener.Get(_levelTrans.Find("backbtn").gameObject).onClick = BackToStart;
        UIEventListener.Get(_mainTrans.Find("backbtn").gameObject).onClick = BackToLevel;

        UIEventListener.Get(_mainTrans.Find("replaybtn").gameObject).onClick = OnReplayBtn;
        UIEventListener.Get(_ResultTrans.Find("NextLevelBtn").gameObject).onClick = NextLevelClick;
    }

    /// <summary>
    /// Coroutine that fills the level-select grid. The stored progress value is the highest
    /// unlocked level, with 1 as the default. For example, a stored 2 leaves buttons "1" and "2"
    /// clickable and locks "3" onward.
    /// </summary>
    IEnumerator InitLevel()
    {
        int level = PlayerPrefs.GetInt(Globe.PlayerPrefsKey.onelinelevel, 1);
        Transform levelparent= _levelTrans.Find("parent");
        for (int i= 0; i < LevelInfo.Count; i++)
        {
            Transform child = null;
            // Adds at most one pooled button per pass, and only while the grid has fewer children
            // than there are levels. Buttons from an earlier visit are reused.
            if (levelparent.childCount<LevelInfo.Count)
            {
                child= NGUITools.AddChild(levelparent.gameObject, PathologicalGames.PoolManager.Pools["GamePool"].prefabs["GameOneLinelevelitem"].gameObject).transform;
            }
            // The button is always read back by index, which covers both newly added and reused
            // children.
            child = levelparent.GetChild(i);
            child.Find("Label").GetComponent<UILabel>().text = (i + 1).ToString();
            child.Find("Label").gameObject.SetActive(i < level);
            child.Find("Lock").gameObject.SetActive(i >= level);
            UIEventListener.Get(child.gameObject).onClick = ChooseLevel;
            child.name= (i + 1).ToString();
            // Locked buttons lose the ChooseLevel handler that was assigned just above.
            if (i>=level)
            {
                UIEventListener.Get(child.gameObject).onClick = null;
            }
        }
        // The grid is repositioned after a short wait, once the added children exist.
        yield return new WaitForSeconds(0.1f);
        _levelTrans.Find("parent").GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Only bound while a later level exists, because JustifyLine assigns BackToStart on the last
    /// level. The increment therefore stays within LevelInfo.
    /// </summary>
    void NextLevelClick(GameObject obj)
    {
        TweenScale.Begin(_ResultTrans.gameObject, 0.3f, Vector3.zero).method = UITweener.Method.EaseInOut;
        TweenAlpha.Begin(_ResultTrans.gameObject, 0.3f, 0,0);
        _LevelNum++;
        isGameOver = false;
        linerender.positionCount = 0;
        NGUITools.DestroyChildren(LineParent);
        CreateLine();
    }

    /// <summary>
    /// Reads the level from the button name, which InitLevel set to the 1-based index.
    /// </summary>
    void ChooseLevel(GameObject obj)
    {
        _LevelNum =int.Parse(obj.name);
        isGameOver = false;
        linerender.positionCount = 0;
        NGUITools.DestroyChildren(LineParent);
        CreateLine();
        ChangeScene(3);

    }

    #region ChangeScene

    void BackToStart(GameObject obj)
    {
        ChangeScene(0);
    }

    /// <summary>
    /// Same reset sequence as a level change, but with the same level number.
    /// </summary>
    void OnReplayBtn(GameObject obj)
    {
        isGameOver = false;
        linerender.positionCount = 0;
        NGUITools.DestroyChildren(LineParent);
        CreateLine();
    }

    void BackToLevel(GameObject obj)
    {
        ChangeScene(2);
        StartCoroutine(InitLevel());
    }

    void OnStartClick(GameObject obj)
    {
        NGUITools.DestroyChildren(LineParent);
        ChangeScene(2);
        StartCoroutine(InitLevel());
    }

    void OnRuleClick(GameObject obj)
    {
        ChangeScene(1);
    }

    /// <summary>
    /// Index 0 is the start screen, 1 the rules, 2 level select and 3 the game. Only the screen
    /// matching t stays active.
    /// </summary>
    void ChangeScene(int t)
    {
        Transform[] trans = new Transform[4] { _startTrans, _ruleTrans, _levelTrans, _mainTrans };
        trans[0].gameObject.SetActive(0 == t);
        trans[1].gameObject.SetActive(1 == t);
        trans[2].gameObject.SetActive(2 == t);
        trans[3].gameObject.SetActive(3 == t);
        // The menu screens pop their children in from scale zero. The game screen is skipped, so
        // its children keep their scale.
        if (t<=2)
        {
            for (int i = 0; i < trans[t].childCount; i++)
            {
                trans[t].GetChild(i).localScale = Vector3.zero;
                iTween.ScaleTo(trans[t].GetChild(i).gameObject, iTween.Hash("scale", Vector3.one, "easetype", iTween.EaseType.easeOutBack, "time", 0.5f));
            }
        }
    }

    #endregion

    /// <summary>
    /// Expects Tip elements that contain level elements. A level's text is a semicolon list of
    /// "x,y" points, and its style attribute is a semicolon list of 1-based point-index pairs. For
    /// example, value "10,20;30,40;50,60" with style "1,2;2,3" gives segments (10,20)-(30,40) and
    /// (30,40)-(50,60).
    /// </summary>
    void LoadXml()
    {
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, XmlDocument does not fetch external DTDs or entities while loading.
        xmlDoc.XmlResolver = null;
        try
        {
            //加载指定的xml文件到doc中去
            xmlDoc.Load(Application.streamingAssetsPath + "/oneline.xml");
            XmlElement xmlEle = xmlDoc.DocumentElement;
            //根据元素的名字找到相关的元素列表  
            XmlNodeList xmlNodeList = xmlEle.GetElementsByTagName("Tip");
            for (int i = 0; i < xmlNodeList.Count; i++)
            {
                //找到每一个元素
                XmlNode xmlNode = xmlNodeList.Item(i);
                string tag = ((XmlElement)xmlNode).GetAttribute("tag");

                XmlNodeList ParamXmlNodeList = ((XmlElement)xmlNode).GetElementsByTagName("level");
                foreach (XmlNode xn in ParamXmlNodeList)
                {
                    XmlElement xe = (XmlElement)xn;
                    string style = xe.GetAttribute("style");
                    string value = xn.InnerText;
                    string[] styles = style.Split(';');
                    string[] posstyle = value.Split(';');
                    List<onelineinfo> oneline = new List<onelineinfo>();
                    for (int m = 0; m < styles.Length; m++)
                    {
                        string[] openlines = styles[m].Split(',');
                        // Entries that are not exactly two numbers are skipped, such as the empty
                        // entry after a trailing semicolon.
                        if (openlines.Length == 2)
                        {
                            // Style indices are 1-based, and posstyle is 0-based.
                            int posone = int.Parse(openlines[0]) - 1;
                            int postwo = int.Parse(openlines[1]) - 1;
                            Vector2 startpos = new Vector2(int.Parse(posstyle[posone].Split(',')[0]), int.Parse(posstyle[posone].Split(',')[1]));
                            Vector2 endpos = new Vector2(int.Parse(posstyle[postwo].Split(',')[0]), int.Parse(posstyle[postwo].Split(',')[1]));
                            onelineinfo info = new onelineinfo(startpos, endpos, 0);
                            oneline.Add(info);
                        }
                    }

                    LevelInfo.Add(oneline);
                }

            }
        }
        catch (System.IO.FileNotFoundException e)
        {
            // Only a missing file is caught; other parse or index errors propagate out of
            // CreateTex.
            Debug.LogError(e.FileName + "not found");
        }
    }

    #region Draw Line
    /// <summary>
    /// The anchor marks where a stroke will start. It is moved only while no stroke points exist.
    /// </summary>
    void OnPress(GameObject obj, bool state)
    {

        if (state)
        {
            if (linerender.positionCount == 0)
            {
                Vector3 pos= transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
                _AnchorTrans.localPosition = pos;
                _AnchorTrans.gameObject.SetActive(true);
            }
           
        }       
    }
    /// <summary>
    /// With no stroke yet, the pointer becomes the first point. Otherwise drawing resumes only if
    /// the pointer is within 100 units of the stroke's last point.
    /// </summary>
    void DragStart(GameObject obj)
    {
        Vector3 pos = transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        Debug.Log("DragStart");
        if (linerender.positionCount>0)
        {
            if (Vector2.Distance(pos, linerender.GetPosition(linerender.positionCount - 1))<100)
            {
                candrawLine = true;
            }
            Debug.Log("dis:" + Vector2.Distance(pos, linerender.GetPosition(linerender.positionCount - 1)));
        }
        else
        {
            UpdateLine(pos);
            candrawLine = true;
        }
    }

    void DragEnd(GameObject obj)
    {
        candrawLine = false;
    }
    /// <summary>
    /// Handles both trimming the stroke when the drag turns back and extending it forward.
    /// Extending is blocked if the new piece would cross the stroke's own earlier segments.
    /// </summary>
    void Drag(GameObject obj, Vector2 dela)
    {
        if (isGameOver)
        {
            return;
        }
        Vector3[] poses = new Vector3[linerender.positionCount];
        int len = poses.Length;
        linerender.GetPositions(poses);
        // With two points or fewer, no trimming or self-crossing check applies, and the drag goes
        // straight to extension.
        if (poses.Length>2)
        {
            Vector3 pre = poses[0];
            Vector3 mouse =new Vector3(dela.x, dela.y, 0);
            Vector3 toucheffect = mouse.normalized*40;

            // Drags that would move the stroke end past half the screen size in local units are
            // ignored.
            Vector3 end = poses[poses.Length - 1] + new Vector3(dela.x, dela.y, 0);
            if (end.x > Screen.width / 2 || end.x < -Screen.width / 2 || end.y > Screen.height / 2 || end.y < -Screen.height / 2)
                return;

            float lenth = 0f;
            float deletelenth = 0f;
            int count = len - 1;
            Vector2 point1 = linerender.GetPosition(linerender.positionCount - 1);
            Vector2 point2 = linerender.GetPosition(linerender.positionCount - 2);
            // A drag direction at 90 degrees or more from the last segment counts as going back.
            // Its length is added to the carried total.
            if (turnsBack(poses[count - 1], poses[count], poses[count], end))
            {
                lenth = (point1 - point2).magnitude;
                deletelenth = (new Vector3(dela.x, dela.y, 0)).magnitude+ OverLayDeleteLenth;
                OverLayDeleteLenth = deletelenth;        
            }

            // Removes points while the backward total exceeds the last segment, and the surplus
            // carries over. For example, with a 50-unit last segment and three 20-unit backward
            // drags, the total goes 20, 40, 60. At 60 the point is removed and 10 remains for the
            // next segment. At least two points are always kept.
            while (deletelenth > lenth && linerender.positionCount>2)
            {
                deletelenth -= lenth;
                OverLayDeleteLenth = deletelenth;
                // Passes false so that static lines crossed by the removed segment can reverse
                // their earlier update.
                JustifyLine(point2, point1,false);
                linerender.positionCount--;
                point1 = linerender.GetPosition(linerender.positionCount-1);
                point2 = linerender.GetPosition(linerender.positionCount - 2);
                lenth = (point1 - point2).magnitude;
            }

            // A nonzero length means this drag was a backward move, so it must not also extend the
            // stroke.
            if (lenth!=0)
            {
                return;
            }

            // Tests each earlier segment except the last one, which shares the stroke's end point
            // and would always touch.
            for (int i = 1; i < poses.Length-1; i++)
            {
                // The probe reaches 40 units past the new end in the drag direction, so a
                // near-crossing is refused before the stroke touches itself.
                if (intersect(pre, poses[i], poses[poses.Length - 1], end+ toucheffect))
                {
                    return;
                }
                pre = poses[i];
            }
        }

        // Extends the stroke by the drag delta from its last point; UpdateLine splits the move
        // into steps.
        if (candrawLine)
        {
            Vector3 start = linerender.GetPosition(linerender.positionCount - 1);

            UpdateLine((Vector2)(new Vector3(dela.x, dela.y, 0) + start));
        }

    }

   /// <summary>
   /// True when the angle between directions ab and cd is 90 degrees or more, based on a dot
   /// product of zero or less.
   /// </summary>
   private bool turnsBack(Vector3 aa, Vector3 bb, Vector3 cc, Vector3 dd)
    {
        Vector3 result1 = bb - aa;
        Vector3 result2 = dd - cc;
        if (Vector3.Dot(result1, result2) <= 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Given the argument order used here, this is the 2D cross product of (v1, v4) and (v2, v3).
    /// </summary>
    float determinant(float v1, float v2, float v3, float v4)  // 行列式
    {
        return v1 * v3 - v2 * v4;
    }
    /// <summary>
    /// Tests segment ab against segment cd using the parametric forms a + lambda(b - a) and c +
    /// mu(d - c). For example, a(0,0) b(2,2) against c(0,2) d(2,0) gives delta -8 and lambda = mu =
    /// 0.5, so the segments cross at (1,1).
    /// </summary>
    bool intersect(Vector3 aa, Vector3 bb, Vector3 cc, Vector3 dd)
    {
        double delta = determinant(bb.x - aa.x, dd.x - cc.x, dd.y - cc.y, bb.y - aa.y);
        // Parallel or near-parallel segments return false, including overlapping collinear
        // segments.
        if (delta <= 1e-6 && delta >= -1e-6)
        {
            return false;
        }

        double lambda = determinant(dd.x - cc.x, aa.x - cc.x, aa.y - cc.y, dd.y - cc.y) / delta;
        // The range is inclusive, so segments that only touch at an end point still count as
        // intersecting.
        if (lambda > 1 || lambda < 0)
        {
            return false;
        }

        double mu = determinant(bb.x - aa.x, aa.x - cc.x, aa.y - cc.y, bb.y - aa.y) / delta;
        if (mu > 1 || mu < 0)
        {
            return false;
        }

        return true;
    }
    #endregion

    /// <summary>
    /// Spawns the current level's segments as static lines. It uses LevelInfo[_LevelNum - 1], so
    /// _LevelNum must be a valid 1-based level.
    /// </summary>
    public void CreateLine()
    {
        _levelText.text = "第" + _LevelNum + "关";
        _AnchorTrans.gameObject.SetActive(false);
        _ResultTrans.gameObject.SetActive(false);
        for (int i = 0; i < LevelInfo[_LevelNum - 1].Count; i++)
        {
            // Level coordinates are centred on an 800x480 space. These two points are used only to
            // get the 5-unit direction.
            Vector2 pointone = LevelInfo[_LevelNum - 1][i].PosOne - new Vector2(800/2, 480/2);
            Vector2 pointtwo = LevelInfo[_LevelNum - 1][i].PosTwo - new Vector2(800/2, 480/2);
            Vector2 dir = (pointtwo - pointone).normalized*5;
            // Centres each point, then doubles it and flips y. The end point is first pushed 5
            // units further along the segment. For example, (500,240) on a segment running in +x
            // becomes (105,0), then (210,0).
            this.InstanceLine((LevelInfo[_LevelNum - 1][i].PosOne - new Vector2(800 / 2, 480 / 2))*new Vector2(2,-2), (LevelInfo[_LevelNum - 1][i].PosTwo - new Vector2(800 / 2, 480 / 2)+dir)*new Vector2(2, -2));
        }
    }
        

    /// <summary>
    /// Each static line gets exactly two positions, which is what JustifyLine reads through
    /// GetPosition(0) and GetPosition(1).
    /// </summary>
    private void InstanceLine(Vector2 onepoint, Vector2 twopint)
    {
       Transform obj = NGUITools.AddChild(LineParent.gameObject, PathologicalGames.PoolManager.Pools["GamePool"].prefabs["line_static"].gameObject).transform;
        this.AddPoint(obj.GetComponent<LineRenderer>(), onepoint);
        this.AddPoint(obj.GetComponent<LineRenderer>(), twopint);
        LineRenderer line = obj.GetComponent<LineRenderer>();
        line.startColor = line.endColor = Color.white;
    }

    /// <summary>
    /// Sends the stroke piece posone-postwo to every static line under LineParent that it crosses.
    /// The foward flag tells each line whether the piece is being added or removed.
    /// </summary>
    void JustifyLine(Vector2 posone, Vector2 postwo,bool foward)
    {
        LineRenderer[] liners = LineParent.GetComponentsInChildren<LineRenderer>();
        // Starts true, so a level with no static lines under LineParent counts as finished at
        // once.
        bool isgameover = true;
        for (int i = 0; i < liners.Length; i++)
        {
            if (intersect(liners[i].GetPosition(0), liners[i].GetPosition(1), posone, postwo))
            {
                liners[i].transform.GetComponent<OneLineGame_Static>().UpdateLine(foward);
            }
            // The level is complete only when every static line reports an EnterCout of exactly 1.
            if (liners[i].transform.GetComponent<OneLineGame_Static>().EnterCout != 1)
            {
                isgameover = false;
            }
        }
        if ((isgameover))
        {
            isGameOver = true;
            _ResultTrans.GetComponent<UIPanel>().alpha = 0;
            _ResultTrans.localPosition = Vector3.zero;
            _ResultTrans.gameObject.SetActive(true);
            TweenScale.Begin(_ResultTrans.gameObject, 0.3f, Vector3.one).method = UITweener.Method.EaseInOut;
            TweenAlpha.Begin(_ResultTrans.gameObject, 0.3f, 1,0);

            // Progress advances only when clearing the highest unlocked level that is not the
            // last. For example, with 3 stored, clearing level 3 of 10 stores 4, while clearing
            // level 2 leaves 3.
            int num=PlayerPrefs.GetInt(Globe.PlayerPrefsKey.onelinelevel, 1);
            if (_LevelNum >= num && _LevelNum < LevelInfo.Count)
            {
                PlayerPrefs.SetInt(Globe.PlayerPrefsKey.onelinelevel, _LevelNum+1);
            }

            // On the last level, the result button is relabelled and returns to the start screen
            // instead of advancing.
            _ResultTrans.Find("NextLevelBtn").GetComponent<UILabel>().text = _LevelNum < LevelInfo.Count ? "下一关" : "返回";

            UIEventListener.VoidDelegate voidDelegate= null;
            if (_LevelNum < LevelInfo.Count)
            {
                voidDelegate = NextLevelClick;
            }
            else
            {
                voidDelegate = BackToStart;
            }

            UIEventListener.Get(_ResultTrans.Find("NextLevelBtn").gameObject).onClick = voidDelegate;
            Debug.Log("over");
        }
    }

    /// <summary>
    /// Appends a point to a given static line and leaves the backward-drag total unchanged.
    /// </summary>
    void AddPoint(LineRenderer l, Vector2 p)
    {
        l.positionCount++;
        l.SetPosition(l.positionCount - 1, p);
    }
    /// <summary>
    /// Appends to the player's stroke. Any new point cancels partial backward progress.
    /// </summary>
    void AddPoint(Vector2 p)
    {
        OverLayDeleteLenth = 0;     //画了新点，回退长度重新累计
        linerender.positionCount++;
        linerender.SetPosition(linerender.positionCount - 1, p);
    }

    /// <summary>
    /// Keyboard shortcuts: M drops the last stroke point, while Z and X move one level forward or
    /// back within range and rebuild the board.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.M) && linerender.positionCount > 0)
        {
            linerender.positionCount--;
        }
        if (Input.GetKeyDown(KeyCode.Z) && _LevelNum < LevelInfo.Count)
        {
            _LevelNum++;
            isGameOver = false;
            linerender.positionCount = 0;
            NGUITools.DestroyChildren(LineParent);
            CreateLine();
        }
        if (Input.GetKeyDown(KeyCode.X) && _LevelNum > 1)
        {
            _LevelNum--;
            isGameOver = false;
            linerender.positionCount = 0;
            NGUITools.DestroyChildren(LineParent);
            CreateLine();
        }
    }

    /// <summary>
    /// Moves the stroke end toward point in steps of at most 50 units. Each step is checked against
    /// the static lines before it is added. For example, going from (0,0) to (120,0) adds points at
    /// 50, 100 and then 120.
    /// </summary>
    void UpdateLine(Vector2 point)
    {
        if (linerender.positionCount == 0)
        {
            AddPoint(point);
        }
        else
        {
            Vector2 pre = linerender.GetPosition(linerender.positionCount - 1);
            float disance = Vector2.Distance(point, linerender.GetPosition(linerender.positionCount - 1));
            Vector2 dir = point - pre;
            if (disance > 0.15f)
            {
                // Fixed steps keep each stroke segment short, which keeps crossing checks and
                // backward trimming granular.
                for (; disance > 50; disance -= 50)
                {
                    pre += dir.normalized * 50;
                    // Stops the whole update at the first step outside half the screen size. Steps
                    // already added are kept.
                    if (pre.x > Screen.width / 2 || pre.x < -Screen.width / 2 || pre.y > Screen.height / 2 || pre.y < -Screen.height / 2)
                    {
                        return;
                    }
                    this.JustifyLine(linerender.GetPosition(linerender.positionCount - 1), pre,true);
                    AddPoint(pre);
                }

                // The remainder is added only if it is above 0.15, the same threshold used for the
                // whole move.
                if (disance > 0.15f)
                {
                    pre += dir.normalized * disance;
                    if (pre.x > Screen.width / 2 || pre.x < -Screen.width / 2 || pre.y > Screen.height / 2 || pre.y < -Screen.height / 2)
                    {
                        return;
                    }
                    this.JustifyLine(linerender.GetPosition(linerender.positionCount - 1), pre,true);
                    AddPoint(pre);
                }
            }
        }
    }
}

/// <summary>
/// Holds per-entry color, position and size arrays, with room for ten positions and sizes.
/// </summary>
public class PandaNumInfo
{
    public Color[] color;
    public Vector3[] pos;
    public int[] size;
    public PandaNumInfo(Color[] c)
    {
        // Clone copies the array, and Color is a value type, so later changes to the caller's
        // array do not reach this one. A null argument throws here.
        color = (Color[])c.Clone();
        pos = new Vector3[10];
        size = new int[10];
    }
}
