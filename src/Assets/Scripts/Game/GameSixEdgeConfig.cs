/*
 * Runs the hexagon puzzle across three panels, start, level and main, and ChangeScene shows one at
 * a time. CreateTex loads every level from sixedge.xml before binding the buttons, because
 * OnChooseSize hands the level count to the picker. InitMainScene builds a hexagonal board in
 * axial (q, r) coordinates, stores each piece's cells as offsets from its first cell, and parks
 * the pieces in a tray grid. cellpiece maps each board cell to the piece on it. Pressing a piece
 * frees its cells. Releasing it snaps the piece by its first cell when every cell it would cover
 * is on the board and free, and a full board calls OnSuccess.
 */
using System.Collections.Generic;
using System.Xml;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// 六角拼图：先选棋盘大小（小/中），再选已解锁的关卡；把右边的拼块拖到六边形棋盘上，拼块只能平移，
/// 落下时对齐到格子，格子都空着才放得下，否则退回原处。棋盘铺满即过关，解锁下一关（进度存 PlayerPrefs）。
/// 关卡在 StreamingAssets/sixedge.xml：每关各块的格子数和各块占的棋盘格子下标（SixEdgeInfo 解析）。
/// </summary>
public class GameSixEdgeConfig : MonoBehaviour
{
    /// <summary>
    /// With these hexes the horizontal step between cells is CellSize·√3 ≈ 69.3 and the row step is
    /// 60.
    /// </summary>
    const float CellSize = 40f;             //格子中心到顶点的距离
    /// <summary>
    /// Radius R gives 3R(R+1)+1 cells: 19 for the small board and 37 for the medium one.
    /// </summary>
    static readonly int[] BoardRadius = { 2, 3 };    //小、中棋盘的边长-1
    /// <summary>
    /// Indexed by _type, like BoardRadius and levelinfo: 0 is small, 1 is medium.
    /// </summary>
    static readonly string[] LevelKey = { Globe.PlayerPrefsKey.sixedgesmalllevel, Globe.PlayerPrefsKey.sixedgemedialevel };

    Transform _Parent;
    Transform StartTrans;
    Transform LevelTrans;
    Transform MainTrans;
    Transform ResultTrans;
    Transform BoardTrans;
    Transform PieceParent;
    UILabel LevelLabel;
    GameSixEdgeLevel levelchoose;

    /// <summary>
    /// LoadXml fills these once; level n sits at index n-1, in XML order.
    /// </summary>
    List<SixEdgeInfo>[] levelinfo = { new List<SixEdgeInfo>(), new List<SixEdgeInfo>() };
    int _type;
    /// <summary>
    /// The 1-based level number, parsed from the name of the clicked level button.
    /// </summary>
    int _nowLevel = 1;

    List<Vector2Int> boardcells = new List<Vector2Int>();     //棋盘格子的六角坐标 (q,r)
    /// <summary>
    /// Rebuilt for each level in boardcells order; each value is an index into pieces and
    /// pieceshape.
    /// </summary>
    int[] cellpiece;                                        //每个格子上放着的拼块，-1 为空
    List<Transform> pieces = new List<Transform>();
    List<List<Vector2Int>> pieceshape = new List<List<Vector2Int>>();    //拼块各格相对第一格的坐标
    /// <summary>
    /// Where the piece was when pressed, and where it returns to when a drop fails.
    /// </summary>
    Vector3 _pressPos;

    public void CreateTex(Transform parent, GameSettingItem gamesettingItem, MonoBehaviour mono)
    {
        _Parent = parent;
        LoadXml();
        BindButton();
        ChangeScene(0);
    }

    void Start()
    {
        CreateTex(transform, null, null);
    }

    void BindButton()
    {
        StartTrans = _Parent.Find("start");
        LevelTrans = _Parent.Find("level");
        MainTrans = _Parent.Find("main");
        ResultTrans = MainTrans.Find("result");
        BoardTrans = MainTrans.Find("Board");
        PieceParent = MainTrans.Find("pieces");
        LevelLabel = MainTrans.Find("levelText").GetComponent<UILabel>();
        levelchoose = LevelTrans.GetComponent<GameSixEdgeLevel>();
        levelchoose.Init();
        UIEventListener.Get(StartTrans.Find("smallbtn").gameObject).onClick = delegate (GameObject obj) { OnChooseSize(0); };
        UIEventListener.Get(StartTrans.Find("mediumbtn").gameObject).onClick = delegate (GameObject obj) { OnChooseSize(1); };
        UIEventListener.Get(LevelTrans.Find("backbtn").gameObject).onClick = delegate (GameObject obj) { ChangeScene(0); };
        UIEventListener.Get(MainTrans.Find("backbtn").gameObject).onClick = OnBackLevel;
        // Replay rebuilds the level from scratch and drops every placement.
        UIEventListener.Get(MainTrans.Find("replaybtn").gameObject).onClick = delegate (GameObject obj) { InitMainScene(); };
        UIEventListener.Get(ResultTrans.Find("nextbtn").gameObject).onClick = OnNextLevel;
        UIEventListener.Get(ResultTrans.Find("backbtn").gameObject).onClick = OnBackLevel;
    }

    void ChangeScene(int t)
    {
        // t is 0 for start, 1 for the level picker and 2 for main; the other panels are hidden.
        Transform[] transarry = { StartTrans, LevelTrans, MainTrans };
        for (int i = 0; i < transarry.Length; i++)
        {
            transarry[i].gameObject.SetActive(i == t);
        }
    }

    void OnChooseSize(int type)
    {
        _type = type;
        ChangeScene(1);
        levelchoose.CreateLevelNow(levelinfo[_type].Count, _type, OnChooseLevel);
    }

    void OnChooseLevel(GameObject obj)
    {
        // Level button names must be plain numbers, or int.Parse throws FormatException.
        _nowLevel = int.Parse(obj.name);
        ChangeScene(2);
        InitMainScene();
    }

    void OnBackLevel(GameObject obj)
    {
        OnChooseSize(_type);
    }

    void OnNextLevel(GameObject obj)
    {
        // On the last level this does nothing; OnSuccess also hides the next button there.
        if (_nowLevel < levelinfo[_type].Count)
        {
            _nowLevel++;
            InitMainScene();
        }
    }

    Vector3 CellPos(Vector2Int c)
    {
        // Axial to local: x = CellSize·√3·(q + r/2) and y = −1.5·CellSize·r, so r grows downward;
        // e.g. (1, 0) sits at about (69.3, 0) and (0, 1) at (34.6, −60).
        return new Vector3(CellSize * Mathf.Sqrt(3) * (c.x + c.y / 2f), -CellSize * 1.5f * c.y, 0);
    }

    /// <summary>
    /// 摆好棋盘和这一关的拼块
    /// </summary>
    void InitMainScene()
    {
        // Both a new level and replay come through here, so the previous board and pieces are
        // destroyed first.
        NGUITools.DestroyChildren(BoardTrans);
        NGUITools.DestroyChildren(PieceParent);
        boardcells.Clear();
        pieces.Clear();
        pieceshape.Clear();
        int R = BoardRadius[_type];
        for (int r = -R; r <= R; r++)
        {
            // These q bounds keep |q|, |r| and |q + r| within R, which gives a hexagon; e.g. R = 2
            // with r = −2 gives q from 0 to 2.
            for (int q = Mathf.Max(-R, -r - R); q <= Mathf.Min(R, -r + R); q++)
            {
                boardcells.Add(new Vector2Int(q, r));
                GameObject cell = NGUITools.AddChild(BoardTrans.gameObject, PoolManager.Pools["GamePool"].prefabs["GameSixEdgeCell"].gameObject);
                cell.transform.localPosition = CellPos(new Vector2Int(q, r));
            }
        }
        cellpiece = new int[boardcells.Count];
        for (int i = 0; i < cellpiece.Length; i++)
        {
            cellpiece[i] = -1;
        }
        // Each inner list is one piece, written as board cell indices, so the XML indices depend
        // on the enumeration order above.
        List<List<byte>> info = levelinfo[_type][_nowLevel - 1].List;
        for (int i = 0; i < info.Count; i++)
        {
            GameObject piece = NGUITools.AddChildNew(PieceParent.gameObject, new GameObject("piece" + i));
            List<Vector2Int> shape = new List<Vector2Int>();
            // The first listed cell is the piece's origin and anchors its drops; e.g. small-board
            // indices 0 and 1, cells (0, −2) and (1, −2), give offsets (0, 0) and (1, 0).
            Vector2Int first = boardcells[info[i][0]];
            foreach (byte index in info[i])
            {
                Vector2Int c = new Vector2Int(boardcells[index].x - first.x, boardcells[index].y - first.y);
                shape.Add(c);
                GameObject sp = NGUITools.AddChild(piece, PoolManager.Pools["GamePool"].prefabs["GameSixEdgePieceItem"].gameObject);
                sp.transform.localPosition = CellPos(c);
                // Six sprites are used in turn, so pieces 0 and 6 share a colour.
                sp.GetComponent<UISprite>().spriteName = "sixedge_" + (i % 6 + 1);
                // The handlers sit on each cell sprite and act on its parent, the piece.
                UIEventListener.Get(sp).onPress = OnPressPiece;
                UIEventListener.Get(sp).onDrag = OnDragPiece;
            }
            piece.transform.localPosition = TrayPos(i);
            pieces.Add(piece.transform);
            pieceshape.Add(shape);
        }
        ResultTrans.gameObject.SetActive(false);
        LevelLabel.text = "第" + _nowLevel + "关";
    }

    //拼块在右边的摆放位置
    Vector3 TrayPos(int i)
    {
        // Three columns 360 apart and rows 260 apart, e.g. piece 4 sits at (790, 160).
        return new Vector3(430 + (i % 3) * 360, 420 - (i / 3) * 260, 0);
    }

    void OnPressPiece(GameObject obj, bool press)
    {
        Transform piece = obj.transform.parent;
        int index = pieces.IndexOf(piece);
        if (press)
        {
            _pressPos = piece.localPosition;
            // Lifting a piece frees its cells, so dropping it back on them is not blocked by
            // itself.
            for (int i = 0; i < cellpiece.Length; i++)
            {
                if (cellpiece[i] == index) cellpiece[i] = -1;
            }
            return;
        }
        //第一格落在哪个棋盘格子上
        int anchor = -1;
        // The last board cell whose centre lies within 0.8·CellSize (32) of the piece origin
        // becomes the anchor; with none, the drop fails.
        for (int i = 0; i < boardcells.Count; i++)
        {
            if (Vector3.Distance(CellPos(boardcells[i]), piece.localPosition) < CellSize * 0.8f) anchor = i;
        }
        List<int> target = new List<int>();
        foreach (Vector2Int c in pieceshape[index])
        {
            // Each target is the anchor plus the offset, looked up in boardcells; a cell off the
            // board gives -1.
            int cell = anchor < 0 ? -1 : boardcells.IndexOf(new Vector2Int(boardcells[anchor].x + c.x, boardcells[anchor].y + c.y));
            if (cell < 0 || cellpiece[cell] >= 0)
            {
                // One missing or occupied cell rejects the whole drop, and cellpiece is left
                // unchanged.
                piece.localPosition = _pressPos;
                if (_pressPos != TrayPos(index))    //从棋盘上拿起的放回原来的格子，放不下再回右边
                {
                    _pressPos = TrayPos(index);
                    // This recursion runs at most once more, since _pressPos now equals the tray
                    // slot.
                    OnPressPiece(obj, false);
                }
                return;
            }
            target.Add(cell);
        }
        // Cells are written only after every one has passed the check.
        foreach (int cell in target)
        {
            cellpiece[cell] = index;
        }
        // The origin snaps to the anchor's centre so that the offsets line up with their cells.
        piece.localPosition = CellPos(boardcells[anchor]);
        if (System.Array.IndexOf(cellpiece, -1) < 0)
        {
            OnSuccess();
        }
    }

    void OnDragPiece(GameObject obj, Vector2 delta)
    {
        obj.transform.parent.localPosition += (Vector3)delta;
    }

    /// <summary>
    /// 过关：解锁下一关
    /// </summary>
    void OnSuccess()
    {
        // Progress is saved only when it beats the stored value and a next level exists; e.g. with
        // 3 stored, clearing level 3 of 10 stores 4, while replaying level 2 stores nothing.
        if (_nowLevel >= PlayerPrefs.GetInt(LevelKey[_type], 1) && _nowLevel < levelinfo[_type].Count)
        {
            PlayerPrefs.SetInt(LevelKey[_type], _nowLevel + 1);
        }
        ResultTrans.Find("nextbtn").gameObject.SetActive(_nowLevel < levelinfo[_type].Count);
        ResultTrans.gameObject.SetActive(true);
    }

    void LoadXml()
    {
        XmlDocument doc = new XmlDocument();
        // With no resolver, external DTDs and entities are not fetched.
        doc.XmlResolver = null;
        doc.Load(Application.streamingAssetsPath + "/sixedge.xml");
        XmlNodeList tipsnode = doc.DocumentElement.GetElementsByTagName("Tip");
        for (int j = 0; j < tipsnode.Count; j++)
        {
            // Any tag other than "small" counts as medium.
            int type = ((XmlElement)tipsnode.Item(j)).GetAttribute("tag") == "small" ? 0 : 1;
            foreach (XmlElement item in ((XmlElement)tipsnode.Item(j)).GetElementsByTagName("level"))
            {
                SixEdgeInfo info = new SixEdgeInfo();
                // The splice attribute and the element text go to SixEdgeInfo, whose List later
                // gives each piece's cell indices.
                info.SetList(item.GetAttribute("splice"), item.InnerText);
                levelinfo[type].Add(info);
            }
        }
    }
}
