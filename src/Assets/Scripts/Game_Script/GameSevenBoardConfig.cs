/*
 * Runs a timed puzzle in which the pieces of each level, read from sevenboard.xml, are dragged
 * into target positions. Start reads the saved level and calls CreateTex, which loads every
 * level's piece data, wires the buttons and the board's press and drag events, and shows the start
 * screen. Starting or replaying rebuilds the pieces and the outline for the current level and
 * restarts the 60-second timer. Each drag snaps the piece to a 20-unit grid offset by its own
 * target, and each release checks every piece against its target. Success, final pass or timeout
 * then shows a result panel, blocks input and stops the timer.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System;

public class GameSevenBoardConfig : MonoBehaviour
{
    Transform _Parent;
    Transform _ItemParent;
    MonoBehaviour _Mono;
    GameSettingItem _gamesetttingitem;
    /// <summary>
    /// One inner list per level element in the XML, in file order; level N reads index N-1, and
    /// each list's order must match the sibling order of the spawned pieces.
    /// </summary>
    List<List<sevenboardinfo>> boardinfolist = new List<List<sevenboardinfo>>();
    /// <summary>
    /// Gates PressMouse and OnDragItem; it is true only between InitMainScene and the next result
    /// or quit.
    /// </summary>
    bool _canTouch = true;
    Transform ResultTrans;
    Transform MainTrans;
    Transform StartTrans;
    UILabel TimeLabel;
    UILabel LevelLabel;

    float allTime = 60;
    /// <summary>
    /// Overwritten in Start from PlayerPrefs, so this value only stands until then.
    /// </summary>
    int _nowLevel = 10;

    Timer time;
    int frameSpace = 20;
    Transform _TargetChoosedObj;
    /// <summary>
    /// CreateItem gives each piece the next colour in order, so a level with more than seven pieces
    /// would index past this array.
    /// </summary>
    Color[] colorarry = new Color[] {
        Color.red,
        Color.yellow,
        Color.cyan,
        Color.blue,
        Color.magenta,
        Color.black,
        Color.green,
        
    };
    public void CreateTex(Transform parent, GameSettingItem gamesettingItem,MonoBehaviour mono)
    {
        _Parent = parent;
        _gamesetttingitem = gamesettingItem;
        _Mono = mono;
        _ItemParent = _Parent.Find("itemparent");
        TimeLabel = _Parent.Find("Clock/num").GetComponent<UILabel>();
        LevelLabel = _Parent.Find("Clock/Label").GetComponent<UILabel>();
        _canTouch = false;
        // LoadXml must run before anything indexes boardinfolist, and BindButton must run before
        // ChangeScene, which uses the transforms it finds.
        LoadXml();
        BindButton();
        UIEventListener.Get(this.gameObject).onPress = PressMouse;
        UIEventListener.Get(this.gameObject).onDrag = OnDragItem;
        ChangeScene(0);

        // The timer is created after the start screen is shown and is first started in
        // InitMainScene.
        time = new Timer(60);
        time.SetTimeOverEvent(TimeOver);
    }

    void Start()
    {
        _nowLevel = PlayerPrefs.GetInt(Globe.PlayerPrefsKey.sevenboardlevel, 1);
        CreateTex(transform.Find("main/Board"), null, null);
    }

    void BindButton()
    {
        MainTrans = transform.Find("main");
        StartTrans = transform.Find("start");
        ResultTrans = MainTrans.Find("result");
        UIEventListener.Get(StartTrans.Find("startbtn").gameObject).onClick = OnStartGame;
        UIEventListener.Get(ResultTrans.Find("failbtns/quit").gameObject).onClick = OnQuitGame;
        UIEventListener.Get(ResultTrans.Find("failbtns/replay").gameObject).onClick = OnReplay;

        UIEventListener.Get(ResultTrans.Find("okbtns/quit").gameObject).onClick = OnQuitGame;
        UIEventListener.Get(ResultTrans.Find("okbtns/next").gameObject).onClick = OnNextLevel;
        UIEventListener.Get(ResultTrans.Find("okbtns/replay").gameObject).onClick = OnReplay;

        UIEventListener.Get(ResultTrans.Find("passbtns/quit").gameObject).onClick = OnQuitGame;
        UIEventListener.Get(ResultTrans.Find("passbtns/replay").gameObject).onClick = OnReplay;
        UIEventListener.Get(ResultTrans.Find("passbtns/restart").gameObject).onClick = OnReStart;
    }

    void TimeOver()
    {
        OnFailed();
    }

    void ChangeScene(int t)
    {
        Transform[] transarry = { StartTrans, MainTrans};
        // 0 shows only the start screen; 1 shows only the main game.
        transarry[0].gameObject.SetActive(0 == t);
        transarry[1].gameObject.SetActive(1 == t);
    }

    void OnReplay(GameObject obj)
    {
        InitMainScene();
    }

    void OnNextLevel(GameObject obj)
    {
        // Level 10 is the last; beyond it the call does nothing.
        if(_nowLevel < 10)
        {
            _nowLevel++;
            InitMainScene();
        }
    }

    void OnReStart(GameObject obj)
    {
        _nowLevel = 1;
        // Resets the saved progress as well as the current level.
        PlayerPrefs.SetInt(Globe.PlayerPrefsKey.sevenboardlevel, 1);
        InitMainScene();
    }

    void InitMainScene()
    {
        // Clears the previous pieces so that the sibling indices of the new ones line up with the
        // level's list.
        NGUITools.DestroyChildren(_ItemParent);
        CreateItem();
        CreateFrame();
        _canTouch = true;
        ResultTrans.gameObject.SetActive(false);
        time.Start();
        LevelLabel.text = "第" + _nowLevel.ToString() + "关";
    }

    void OnStartGame(GameObject obj)
    {
        ChangeScene(1);
        InitMainScene();
        
    }

    void OnQuitGame(GameObject obj)
    {
        ChangeScene(0);
        _canTouch = false;
    }

    void ActiveResultBtns(int result)
    {
        // Result code 0 shows the fail buttons, 1 the success buttons and 2 the final-pass
        // buttons; all other groups are hidden.
        Transform[] btnArry = { ResultTrans.Find("failbtns"), ResultTrans.Find("okbtns"), ResultTrans.Find("passbtns") };
        for(int i = 0;i<btnArry.Length;i++)
        {
            btnArry[i].gameObject.SetActive(i == result);
        }
    }

    void OnPass()
    {
        ShowResult("passresult");
        ActiveResultBtns(2);
    }

    void ShowResult(string name)
    {
        // Starts fully transparent so the tween below fades the panel in over half a second.
        ResultTrans.GetComponent<UIPanel>().alpha = 0f;
        UITexture tex = ResultTrans.Find("title").GetComponent<UITexture>();
        tex.mainTexture = Resources.Load("texture/game/SevenBoard/" + name) as Texture2D;
        tex.MakePixelPerfect();
        // Scales the title from a 1920-wide layout; on a 1280-wide screen a 300-pixel title
        // becomes 200.
        tex.width = (int)(tex.width * (float)Screen.width / 1920);
        tex.height = (int)(tex.height * (float)Screen.width / 1920);

        ResultTrans.gameObject.SetActive(true);
        TweenAlpha.Begin(ResultTrans.gameObject, 0.5f, 1f, 0f);
        _canTouch = false;
        time.Stop();
    }

    void OnSuccess()
    {
        ShowResult("successresult");
        ActiveResultBtns(1);
    }

    void OnFailed()
    {
        ShowResult("failedresult");
        ActiveResultBtns(0);
    }

    void PressMouse(GameObject obj,bool ispress)
    {
        if(!_canTouch)
        {
            return;
        }
        if(ispress)
        {
            _TargetChoosedObj = null;
            // Picks the piece whose centre is nearest the pointer, counting only pieces whose
            // centre lies within the smaller of their width and height.
            float min = 999f;
            for (int i = 0; i < _ItemParent.childCount; i++)
            {
                UISprite targetsp = _ItemParent.GetChild(i).GetComponent<UISprite>();
                Vector2 middlepos = targetsp.transform.localPosition;
                string name = targetsp.transform.name;
                // For zj pieces the last digit 1 to 4 selects a quarter of the sprite. The centre
                // is moved a quarter of the size toward it: for zj3 at 200 by 200, the offset is
                // (1,-1) times (50,50), so it moves by (+50,-50).
                if(name.StartsWith("zj"))//zj1 zj2 zj3 zj4
                {
                    Vector2[] arry = {
                        new Vector2(-1, 1),
                        new Vector2(-1, -1),
                        new Vector2(1, -1),
                        new Vector2(1, 1)
                    };
                    // The digit must be 1 to 4, or arry[n - 1] is out of range.
                    int n = name[name.Length - 1] - 48; //字符减去字符"0",得出int值
                    middlepos += arry[n - 1] * new Vector2(targetsp.width / 4f, targetsp.height / 4f);
                }
                var nowuipoint = _ItemParent.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
                var distance = Vector2.Distance(nowuipoint, middlepos);
                if (distance < min && distance <= Mathf.Min(targetsp.width,targetsp.height))
                {
                    min = Vector2.Distance(nowuipoint, middlepos);
                    _TargetChoosedObj = targetsp.transform;
                }
               
            }

            if (_TargetChoosedObj != null)
            {
                // Lifts the held piece above the others, which stay at depth 20.
                _TargetChoosedObj.GetComponent<UISprite>().depth = 40;
            }
        }
        else if(_TargetChoosedObj != null)
        {
            _TargetChoosedObj.GetComponent<UISprite>().depth = 20;
            _TargetChoosedObj = null;
            // Only a release that was holding a piece triggers the completion check.
            justifyRight();
        }
    }

    void OnDragItem(GameObject obj,Vector2 dela)
    {
        if (!_canTouch)
        {
            return;
        }
        
        if (_TargetChoosedObj != null)
        {
            // Assumes the sibling index of the dragged piece equals its entry in the level's list,
            // which holds because CreateItem adds the pieces in list order.
            var boardlist = boardinfolist[_nowLevel - 1];
            string name = _TargetChoosedObj.name;
            Vector2 mousePos = _ItemParent.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
            if (name.StartsWith("zj"))//zj1 zj2 zj3 zj4
            {
                var chosenSprite = _TargetChoosedObj.GetComponent<UISprite>();
                Vector2[] arry = {
                        new Vector2(-1, 1),
                        new Vector2(-1, -1),
                        new Vector2(1, -1),
                        new Vector2(1, 1)
                    };
                int n = name[name.Length - 1] - 48; //字符减去字符"0",得出int值
                // Removes the same quarter offset used when picking, so the snap below is applied
                // to the piece's own position rather than to its grab point.
                mousePos -= arry[n - 1] * new Vector2(chosenSprite.width / 4f, chosenSprite.height / 4f);
            }
            
            //计算每个棋子的坐标 由于棋子之间只有3种距离 所以将坐标x 和 y 都转到以20为基准 x=20a+offset
            int targetindex = _TargetChoosedObj.GetSiblingIndex();
            Vector2 offesetpos = boardlist[targetindex].pos;
            // Snaps to a grid of frameSpace spacing anchored at the target, so the target is
            // always reachable: with a target x of 37 and a pointer at 80, (80-37)/20 = 2.15
            // rounds to 2, giving 77.
            int x = (int)(Mathf.Round((mousePos.x - offesetpos.x)/ frameSpace)* frameSpace + offesetpos.x);
            int y = (int)(Mathf.Round((mousePos.y - offesetpos.y) / frameSpace) * frameSpace + offesetpos.y);
            _TargetChoosedObj.transform.localPosition = new Vector3(x, y);
        }
    }

    /// <summary>
    /// 过关判断
    /// </summary>
    void justifyRight()
    {
        bool allInPlace = true;
        var boardlist = boardinfolist[_nowLevel - 1];
        for (int i = 0; i < _ItemParent.childCount; i++)
        {
            // Compares truncated integers, so the piece at child index i must sit exactly on entry
            // i's target. A single mismatch ends the check.
            if ((int)_ItemParent.GetChild(i).localPosition.x == (int)boardlist[i].pos.x && (int)_ItemParent.GetChild(i).localPosition.y == (int)boardlist[i].pos.y)
            {

            }
            else
            {
                allInPlace = false;
                break;
            }
        }
        if(allInPlace)
        {
            // Levels 1 to 9 save the next level as unlocked but leave _nowLevel unchanged until
            // Next is pressed; level 10 shows the final pass panel instead.
            if(_nowLevel < 10)
            {
                OnSuccess();
                PlayerPrefs.SetInt(Globe.PlayerPrefsKey.sevenboardlevel, _nowLevel + 1);
            }
            else
            {
                OnPass();
            }
            
        }
    }

    void CreateItem()
    {
        var itemnamelist = boardinfolist[_nowLevel - 1];
        int colorindex = 0;
        foreach (var item in itemnamelist)
        {
            Transform obj = NGUITools.AddChild(_ItemParent.gameObject, PathologicalGames.PoolManager.Pools["GamePool"].prefabs["GameSevenBoardItem"].gameObject).transform;
            UISprite targetsprite = obj.GetComponent<UISprite>();
            targetsprite.spriteName = item.spname;
            // The sprite is drawn at twice the stored, already screen-scaled size.
            targetsprite.width = item.size.x*2;
            targetsprite.height = item.size.y*2;
            targetsprite.color = colorarry[colorindex++];
            targetsprite.depth = 20;
            UIEventListener.Get(obj.gameObject).onDrag = OnDragItem;
            obj.name = item.spname;
            // Pieces begin at their start positions from the XML.
            obj.localPosition = item.startpos;
        }
    }

    void CreateFrame()
    {
        UITexture targetsprite = _Parent.Find("frameparent/Texture").GetComponent<UITexture>();
        // The outline texture is named after the level number, for example level 3 loads
        // texture/game/SevenBoard/3.
        targetsprite.mainTexture = Resources.Load("texture/game/SevenBoard/" + _nowLevel) as Texture2D;
        targetsprite.MakePixelPerfect();
        float scale = (float)Screen.width / 1920;
        targetsprite.width = (int)(targetsprite.width * scale);
        targetsprite.height = (int)(targetsprite.height * scale);
    }

    void LoadXml()
    {
        try
        {
            XmlDocument doc = new XmlDocument();
            // Without a resolver, external DTDs and entities are not fetched while the file loads.
            doc.XmlResolver = null;
            doc.Load(Application.streamingAssetsPath + "/sevenboard.xml");
            XmlElement xmlelement = doc.DocumentElement;
            XmlNodeList tipsnode = xmlelement.GetElementsByTagName("Tip");
            for (int j = 0; j < tipsnode.Count; j++)
            {
                XmlNode node = tipsnode.Item(j);

                //获取tag
                string tagname = ((XmlElement)node).GetAttribute("tag");
                XmlNodeList levellist = ((XmlElement)node).GetElementsByTagName("level");
                // Each level element becomes one list in order, whatever Tip contains it, so
                // levels from several Tips run on in one sequence.
                foreach (var item in levellist)
                {
                    string stylestr = ((XmlElement)item).GetAttribute("style");
                    string posstr = ((XmlElement)item).GetAttribute("pos");
                    string startpostr = ((XmlElement)item).GetAttribute("startpos");
                    // style holds comma-separated sprite names. The inner text (sizes), pos
                    // (targets) and startpos each hold semicolon-separated "x,y" pairs, one per
                    // name.
                    string sizestr = ((XmlElement)item).InnerText;

                    string[] stylearry = stylestr.Split(new char[] { ',' });
                    string[] posarry;
                    string[] sizearry;
                    string[] startposarry;

                    sizearry = sizestr.Split(new char[] { ';' });
                    posarry = posstr.Split(new char[] { ';' });
                    startposarry = startpostr.Split(new char[] { ';' });

                    List<sevenboardinfo> infolist = new List<sevenboardinfo>();
                    for (int i = 0; i < stylearry.Length; i++)
                    {
                        string[] tempstr = sizearry[i].Split(new char[] { ',' });
                        string[] tempstr1 = posarry[i].Split(new char[] { ',' });
                        string[] tempstr2 = startposarry[i].Split(new char[] { ',' });
                        // An entry whose size or target is not two numbers is dropped, which
                        // leaves that level with fewer pieces. A bad startpos or a non-numeric
                        // value throws instead, and only a missing file is caught below.
                        if (tempstr.Length == 2 && tempstr1.Length == 2)
                        {
                            Vector2Int pieceSize = new Vector2Int(int.Parse(tempstr[0]), int.Parse(tempstr[1]));
                            Vector2 targetPos = new Vector2(int.Parse(tempstr1[0]), int.Parse(tempstr1[1]));
                            Vector2 startPos = new Vector2(int.Parse(tempstr2[0]), int.Parse(tempstr2[1]));
                            sevenboardinfo info = new sevenboardinfo();
                            info.spname = stylearry[i];
                            // Converts from the 1920-wide design to the screen width; on a
                            // 1280-wide screen a position of 300 becomes 200.
                            var mysacle = (float)Screen.width / 1920;
                            info.size = new Vector2Int((int)(pieceSize.x * mysacle), (int)(pieceSize.y * mysacle));
                            info.pos = new Vector2((int)(targetPos.x * mysacle), (int)(targetPos.y * mysacle));
                            info.startpos = new Vector2((int)(startPos.x * mysacle), (int)(startPos.y * mysacle));
                            infolist.Add(info);
                        }
                    }
                    boardinfolist.Add(infolist);
                }
            }



        }
        catch (System.IO.FileNotFoundException e)
        {
            Debug.LogError(e.FileName + "not found");
        }
    }

    void Update ()
    {
        time.Update();
        // The label is refreshed only on frames where the timer reports a tick. It shows the whole
        // seconds left, rounded down: 12.3 seconds spent shows "47s".
        if (time.GetTrick())
        {
            TimeLabel.text = Mathf.FloorToInt(allTime - time.GetSpendTime()).ToString()+"s";
        }
    }

}
/// <summary>
/// Splits a flat list of byte indices into groups whose sizes come from a second list.
/// </summary>
class SixEdgeInfo
{
    public List<List<byte>> List = new List<List<byte>>();

    /// <summary>
    /// With "2;3" and "1;2;3;4;5" this appends [1,2] and [3,4,5]. Each call appends to List without
    /// clearing it, and an empty splicestr adds nothing.
    /// </summary>
    public void SetList(string splicestr,string indexstr)
    {
        if(splicestr.Length != 0)
        {
            var splicearry = splicestr.Split(';');
            var indexarry = indexstr.Split(';');
            int indexstart = 0;
            if(splicearry.Length != 0 && indexarry.Length != 0)
            {
                for (int i = 0; i < splicearry.Length; i ++)
                {
                    List<byte> templist = new List<byte>();
                    int nums = int.Parse(splicearry[i]);
                    // Counts that add up to more than the number of indices run past indexarry,
                    // and values above 255 fail byte.Parse.
                    for (int j = indexstart; j < indexstart+nums; j++)
                    {
                        templist.Add(byte.Parse(indexarry[j]));
                    }
                    indexstart += nums;
                    List.Add(templist);
                }
            }
        }
    }
}
