/*
 * Runs an 8x8 flip-the-line board game in NGUI, where the mouse plays one colour and
 * BlackWhiteChessLogic plays the other. StartGame finds the cursor, result panel and restart
 * button, and init lays out the cell centres and places the four opening pieces. Each frame Update
 * raycasts the mouse, MoveCurse snaps it to a cell and greys the pieces that move would flip, and
 * a click places the piece and starts DOAIChess. ChessArry holds the piece objects and mirrors
 * _logic.ChessInfo. nowType holds the turn: 0 lets Update take input, 1 keeps the AI loop going.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlackWhiteChessBoard : MonoBehaviour
{
    /// <summary>
    /// 棋盘
    /// </summary>
    Transform ChessBoard;

    Transform ChessCurse;

    /// <summary>
    /// 棋盘格子大小
    /// </summary>
    float BoardSize;

    /// <summary>
    /// 棋子大小
    /// </summary>
    float ChessSize;

    /// <summary>
    /// StartPos and EndPos are the centres of the top-left and bottom-right cells in board-local
    /// space; on a 1920-wide screen they are (-448, 448) and (448, -448).
    /// </summary>
    Vector2 StartPos = new Vector2();

    Vector2 EndPos = new Vector2();

    /// <summary>
    /// 棋盘坐标
    /// </summary>
    public Vector2[,] ChessPoint = new Vector2[8, 8];

    /// <summary>
    /// Piece objects indexed [x, y]; null means an empty cell. AddChess and ChangeChess keep it in
    /// step with _logic.ChessInfo.
    /// </summary>
    Transform[,] ChessArry = new Transform[8, 8];

    [HideInInspector]
    public byte currentPosX = 0;

    [HideInInspector]
    public byte currentPosY = 0;

    /// <summary>
    /// 游戏是否开始
    /// </summary>
    bool _GameStart = false;

    Transform Result;

    int m_Grid = 8;

    /// <summary>
    /// 0自由，1白色，2黑色
    /// </summary>
    int nowType = 0;

    BlackWhiteChessLogic _logic = new BlackWhiteChessLogic();

    bool _canchess = false;

    /// <summary>
    /// lastreverseList holds the cells now greyed as a flip preview. lastpos is the newest piece,
    /// whose "dot" child is shown, or (-1, -1) before any piece.
    /// </summary>
    List<Vector2> lastreverseList = new List<Vector2>();
    Vector2 lastpos = Vector2.zero;

    /// <summary>
    /// Must run first: it looks up the children used later, and only init sets _GameStart, which
    /// Update checks.
    /// </summary>
    public void StartGame()
    {
        ChessBoard = transform;
        ChessCurse = ChessBoard.Find("Curse");
        ChessCurse.gameObject.SetActive(false);
        Result = ChessBoard.parent.Find("result");
        var restart_btn = Result.Find("ReStart").GetComponent<UIButton>();
        restart_btn.onClick.Add(new EventDelegate(RestartGame));
        _logic.Init();
        init(_logic);
    }

    private void RestartGame()
    {
        DeleteAll();
        Result.gameObject.SetActive(false);
        lastreverseList.Clear();
        nowType = 0;
       
        // DeleteAll destroys the piece objects but leaves the array entries set, so the array is
        // replaced before init adds the new opening pieces.
        ChessArry = new Transform[8, 8];
        _logic.Init();
        init(_logic);
    }

    public void init(BlackWhiteChessLogic logic)
    {
        // Sizes scale with Screen.width against a 1920 reference. At 1920 the board is 1024 units
        // and each cell 128, so cell (x, y) sits at (-448 + 128x, 448 - 128y), with y growing
        // downward.
        BoardSize = 1024 *(Screen.width / 1920.0f);
        ChessSize = 130*(Screen.width/1920.0f);
        StartPos = new Vector2(-BoardSize / 8 * 3.5f, BoardSize / 8 * 3.5f);
        EndPos = new Vector2(BoardSize / 8 * 3.5f, -BoardSize / 8 * 3.5f);
        for (int y = 0; y < m_Grid; y++)
        {
            for (int x = 0; x < m_Grid; x++)
            {
                ChessPoint[x, y] = new Vector2(StartPos.x + x * BoardSize / 8, StartPos.y - y * BoardSize / 8);
            }
        }
        _logic = logic;
        // Reset before the opening pieces so AddChess has no earlier dot to hide; after the four
        // calls the dot is on (3,3).
        lastpos = new Vector2(-1, -1);
        AddChess(4, 3, ChessType.Yellow);
        AddChess(4, 4, ChessType.Blue);
        AddChess(3, 4, ChessType.Yellow);
        AddChess(3, 3, ChessType.Blue);
        _GameStart = true;
    }

    void DeleteAll()
    {
        for (int y = 0; y < 8; y++)
        {
            for (int x = 0; x < 8; x++)
            {
                if(ChessArry[x,y]!=null)
                {
                    NGUITools.Destroy(ChessArry[x, y].gameObject);
                }
            }
        }            
    }


    /// <summary>
    /// Takes the pool prefab, registers the piece with _logic and moves the dot from the previous
    /// piece to this one, so only the newest piece is marked.
    /// </summary>
    void AddChess(int x, int y, ChessType ct)
    {
        {
            ChessArry[x, y] = NGUITools.AddChild(gameObject, PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["BlackWhiteChessItem"].gameObject).transform;
            ChessArry[x, y].GetComponent<BlackWhiteChessItem>().SetChess(ct);
            ChessArry[x, y].localPosition = ChessPoint[x, y];
            _logic.AddChess(x, y, ct);
            ChessArry[x, y].Find("dot").gameObject.SetActive(true);
            if(lastpos.x>=0&&ChessArry[(int)lastpos.x,(int)lastpos.y]!=null)
            {
                ChessArry[(int)lastpos.x, (int)lastpos.y].Find("dot").gameObject.SetActive(false);
            }
            lastpos = new Vector2(x, y);
        }
    }

    /// <summary>
    /// Applies flips on screen and in _logic. ChangeChessGrey only changes the view, fading pieces
    /// to half alpha and blanking their colour, and remembers the list so RefreshChess can undo it
    /// from _logic.ChessInfo.
    /// </summary>
    void ChangeChess(List<Vector2> reverselist, ChessType type)
    {
        for (int i = 0; i < reverselist.Count; i++)
        {
            var chess = ChessArry[(int)reverselist[i].x, (int)reverselist[i].y];
            if(chess != null)
            {
                chess.GetComponent<UIWidget>().alpha = 1;
                chess.GetComponent<BlackWhiteChessItem>().ChangeColor(type);
                _logic.ChangeColor((int)reverselist[i].x, (int)reverselist[i].y, type);
            }
        }
    }

    void ChangeChessGrey(List<Vector2> reverselist)
    {
        for (int i = 0; i < reverselist.Count; i++)
        {
            var chess = ChessArry[(int)reverselist[i].x, (int)reverselist[i].y];
            if (chess != null)
            {
                chess.GetComponent<UIWidget>().alpha = 0.5f;
                chess.GetComponent<BlackWhiteChessItem>().SetChess(ChessType.none);
            }
        }
        // Keeps the caller's list itself, not a copy; RefreshChess later clears that same list.
        lastreverseList = reverselist;
    }

    void RefreshChess()
    {
        for (int i = 0; i < lastreverseList.Count; i++)
        {
            var chess = ChessArry[(int)lastreverseList[i].x, (int)lastreverseList[i].y];
            if (chess != null)
            {
                chess.GetComponent<BlackWhiteChessItem>().SetChess((ChessType)_logic.ChessInfo[(int)lastreverseList[i].x, (int)lastreverseList[i].y]);
                chess.GetComponent<UIWidget>().alpha = 1;
            }
        }
        lastreverseList.Clear();
    }
    /// <summary>
    /// The maximum comes before the minimum: limitePos(9, 7, 0) is 7 and limitePos(-1, 7, 0) is 0.
    /// </summary>
    public int limitePos(int value, int limitMax, int limitMin)
    {
        return value > limitMax ? limitMax : value < limitMin ? limitMin : value;
    }

    public void MoveCurse(Vector3 vec)
    {
        // Snaps to the nearest cell. At 1920 width x = 0 gives (0 + 448) / 128 = 3.5, which
        // Mathf.Round makes 4. y = 200 gives round(648 / 128) = 5, flipped to row 7 - 5 = 2.
        var x = limitePos((int)Mathf.Round((vec.x - StartPos.x) / (BoardSize / 8)), m_Grid - 1, 0);
        var y = limitePos(m_Grid - 1 - (int)Mathf.Round((vec.y - EndPos.y) / (BoardSize / 8)), m_Grid - 1, 0);
        // Returning on an unchanged cell keeps the current preview instead of rebuilding it every
        // frame.
        if (currentPosX == x && currentPosY == y) return;
        if (ChessCurse != null && ChessPoint != null)
            ChessCurse.localPosition = new Vector3(StartPos.x + x* BoardSize / 8, StartPos.y - y* BoardSize / 8, 0);

        // The old preview is undone before the new cell is checked, so leaving a cell always
        // restores its greyed pieces.
        RefreshChess();
        currentPosX = (byte)x;
        currentPosY = (byte)y;
        if (ChessArry[currentPosX, currentPosY] != null)
        {
            ChessCurse.gameObject.SetActive(false);
            return;
        }

        List<Vector2> reverse = new List<Vector2>();

        // nowType % 2 + 1 is the colour to move; from Update this only runs while nowType is 0.
        _canchess = _logic.JustifyCanChess(currentPosX, currentPosY, ref reverse, (ChessType)(nowType % 2 + 1));
        ChessCurse.gameObject.SetActive(_canchess);
        if (_canchess)
        {
            ChangeChessGrey(reverse);
        }
    }

    void Update()
    {
        if (!_GameStart) return;
        if (nowType % 2 + 1 == 2) return;
        Vector3 ePos = new Vector3();

        Ray camray = UICamera.mainCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hitinfo;
        if (Physics.Raycast(camray, out hitinfo))
        {
            ePos = ChessBoard.InverseTransformPoint(hitinfo.point);
            MoveCurse(ePos);
        }

        if (Input.GetMouseButtonDown(0))
        {
            Debug.Log(currentPosX + "," + currentPosY);
            // Flips are recomputed here because MoveCurse used its list only for the grey preview.
            List<Vector2> reverse = new List<Vector2>();
            _canchess = _logic.JustifyCanChess(currentPosX, currentPosY, ref reverse, (ChessType)(nowType % 2 + 1));
            if (ChessArry[currentPosX, currentPosY] == null && _canchess)
            {
                // Greyed pieces get their real colours back before ChangeChess flips them.
                RefreshChess();
                AddChess(currentPosX, currentPosY, (ChessType)(nowType % 2 + 1));
                ChangeChess(reverse, (ChessType)(nowType % 2 + 1));
                ChessCurse.gameObject.SetActive(false);
                nowType = 1;
                StartCoroutine(DOAIChess());
            }
        }

    }

    IEnumerator DOAIChess()
    {
        // This wait is the only yield, so all AI moves that follow happen within one frame.
        yield return new WaitForSeconds(0.5f);
        do
        {
            AIChess();
        }
        while (nowType != 0);        
    }

    void AIChess()
    {
        _GameStart = false;
        var point = _logic.AITurnChess();
        Debug.Log("aipos "+point);
        bool has = false;
        if (point.x>=0)
        {
            has = true;
            AddChess((byte)point.x, (byte)point.y, ChessType.Blue);
            List<Vector2> reverse = new List<Vector2>();
            _canchess = _logic.JustifyCanChess((byte)point.x, (byte)point.y, ref reverse, ChessType.Blue);
            ChangeChess(reverse, ChessType.Blue);
            // The turn goes back to the player (Yellow) if it has a legal cell or all 64 cells are
            // full. Otherwise nowType stays 1 and DOAIChess runs AIChess again.
            if (_logic.FindSpaceList(_logic.ChessInfo, ChessType.Yellow).Count > 0||_logic.CountChess()==m_Grid*m_Grid)
            {
                nowType = 0;
            }
        }
        else
        {
            nowType = 0;
            Debug.Log("无路可走");
        }
        _GameStart = true;
        // The game ends when a colour has no pieces, the board is full, or the AI found no move
        // and the player has none either.
        if (_logic.ChessIsOver() || (!has && !_logic.Cango(ChessType.Yellow)))
        {
            nowType = 0;
            _GameStart = false;
            // getBlackCout counts blackchesslist, where the logic keeps Yellow pieces; equal
            // counts give a draw.
            var result = _logic.getBlackCout()>_logic.getWhiteCout()?"黑棋胜": _logic.getBlackCout() < _logic.getWhiteCout()?"白棋胜":"双方平局";
            Result.gameObject.SetActive(true);
            Result.GetComponent<UILabel>().text = result + ",是否重新开局";
            Debug.Log("游戏结束，黑棋："+ _logic.getBlackCout()+ " 白棋："+ _logic.getWhiteCout()+" "+ result);
        }
    }
}
