/*
 * Plays peg solitaire on a 7×7 cross-shaped board: chessInfo holds the game state and
 * ChessTransArry the matching UI pieces, both indexed [row, column]. Start runs it on its own by
 * calling CreateTex with null settings, which wires the buttons and shows the start screen;
 * OnStart and OnReplay then rebuild the board through InitChess. A click on a peg selects it, and
 * a click on an empty hole two cells away in a straight line, with a peg between, performs the
 * jump. After each jump JustifuCanGo decides whether any move remains, and when none does the
 * result label reports the count from CoutNum.
 */
using PathologicalGames;
using UnityEngine;

public class GameChJumpChessConfig : MonoBehaviour
{
    private Transform _Parent;
    private MonoBehaviour _Mono;
    private GameSettingItem _gamesetttingitem;
    Transform _ChooseChess;
    /// <summary>
    /// Cell codes: 2 is outside the cross and gets no piece, 1 is a peg, 0 is an empty hole.
    /// </summary>
    byte[,] chessInfo;
    /// <summary>
    /// Pieces outlive InitChess calls, so a replay reuses them instead of adding new children to
    /// Board.
    /// </summary>
    Transform[,] ChessTransArry = new Transform[7, 7];
    Transform MainTrans;
    Transform StartTrans;
    UILabel lastchess;
    Transform replaybtn;
    Transform backbtn;
    bool canTouch;
    void Start()
    {
        CreateTex(transform, null, null);
    }
    public void CreateTex(Transform parent, GameSettingItem gamesettingItem, MonoBehaviour mono)
    {
        MainTrans = parent.Find("main");
        StartTrans = parent.Find("start");
        BindButton(null);
        _Parent = parent;
        _gamesetttingitem = gamesettingItem;
        _Mono = mono;
        lastchess = MainTrans.Find("lastchess").GetComponent<UILabel>();
        // 0 shows the start screen and 1 the board; ChangeScene keeps exactly one of the two
        // active.
        ChangeScene(0);
    }

    private void ChangeScene(int t)
    {
        Transform[] arry = new Transform[] { StartTrans, MainTrans };
        arry[0].gameObject.SetActive(0 == t);
        arry[1].gameObject.SetActive(1 == t);
    }


    void SetLastChessNum(int num)
    {
        lastchess.text = "还剩" + num.ToString() + "颗棋子";
    }
    void OnBack(GameObject obj)
    {
        ChangeScene(0);
    }
    void OnStart(GameObject obj)
    {
        InitChess();
        ChangeScene(1);
    }
    void OnReplay(GameObject obj)
    {
        InitChess();
    }
    void BindButton(GameObject obj)
    {
        UIEventListener.Get(MainTrans.Find("back").gameObject).onClick = OnBack;
        UIEventListener.Get(MainTrans.Find("replay").gameObject).onClick = OnReplay;
        UIEventListener.Get(StartTrans.Find("startBtn").gameObject).onClick = OnStart;
        UIEventListener.Get(MainTrans.Find("result/ReStart").gameObject).onClick = OnReplay;
    }

    private void InitChess()
    {
        // Cross layout with 33 playable cells, all pegs except the empty centre.
        chessInfo = new byte[,] {
        {2,2,1,1,1,2,2},
        {2,2,1,1,1,2,2},
        {1,1,1,1,1,1,1},
        {1,1,1,0,1,1,1},
        {1,1,1,1,1,1,1},
        {2,2,1,1,1,2,2},
        {2,2,1,1,1,2,2} };
        // Layout scales by screen width: at 1920 wide the pieces are 70 units across on a 90-unit
        // pitch from (-269, 274), so the last column sits at x = -269 + 6 × 90 = 271.
        Vector2 startpos = new Vector2(-269f, 274f) * (Screen.width / 1920f);
        Debug.Log(chessInfo.GetLength(1));
        int width = (int)(90f * Screen.width / 1920f);
        int size = (int)(70f * Screen.width / 1920f);

        for (int i = 0; i < chessInfo.GetLength(0); i++)
        {
            // Both loops use GetLength(0), which relies on the board being square.
            for (int j = 0; j < chessInfo.GetLength(0); j++)
            {

                if (chessInfo[i, j] != 2)//绘制棋子
                {
                    Transform chess = null;
                    if (ChessTransArry[i, j] == null)
                    {
                        chess = NGUITools.AddChild(MainTrans.Find("Board").gameObject, PathologicalGames.PoolManager.Pools["GamePool"].prefabs["ChjumpChessItem"].gameObject).transform;
                        ChessTransArry[i, j] = chess;
                    }
                    else
                    {
                        chess = ChessTransArry[i, j];
                    }

                    chess.localPosition = new Vector3(startpos.x + width * j, startpos.y - width * i);
                    chess.GetComponent<BoxCollider>().size = new Vector3(size, size, 0);
                    chess.GetComponent<UIWidget>().width = size;
                    chess.Find("bg").GetComponent<UIWidget>().width = size;
                    chess.Find("dot").gameObject.SetActive(false);
                    // The bg child is the visible peg; holes keep their piece with bg hidden so
                    // they can still be clicked as jump targets.
                    chess.Find("bg").gameObject.SetActive(chessInfo[i, j] != 0);
                    chess.GetComponent<ChjumpChessItem>().chesstype = chessInfo[i, j];
                    // Row-major index, row × 7 + column; ClickChess, DisableChess and EnableChess
                    // decode it with / 7 and % 7.
                    chess.GetComponent<ChjumpChessItem>().chessindex = i * chessInfo.GetLength(0) + j;
                    UIEventListener.Get(chess.gameObject).onClick = ClickChess;
                }
            }
        }
        MainTrans.Find("result").gameObject.SetActive(false);
        // Board's children minus the one empty hole gives 33 − 1 = 32 at the start, so Board must
        // hold only these pieces.
        SetLastChessNum(MainTrans.Find("Board").childCount - 1);
        canTouch = true;
        _ChooseChess = null;
    }

    void ClickChess(GameObject obj)
    {
        if (!canTouch) return;
        ChjumpChessItem chess = obj.GetComponent<ChjumpChessItem>();

        // Clicking another peg moves the selection dot; a peg stays selected until a jump succeeds
        // or another peg is chosen.
        if (chess.chesstype == 1)
        {
            if (_ChooseChess != null)
            {
                _ChooseChess.transform.Find("dot").gameObject.SetActive(false);
            }
            obj.transform.Find("dot").gameObject.SetActive(true);
            _ChooseChess = obj.transform;
        }
        if (chess.chesstype == 0 && _ChooseChess != null)
        {
            Vector2Int[] dictArry = new Vector2Int[] {
                new Vector2Int (1,0),
                new Vector2Int (0,1),
                new Vector2Int (-1,0),
                new Vector2Int (0,-1),
                };

            int chessIndex = _ChooseChess.GetComponent<ChjumpChessItem>().chessindex;
            int aimchessIndex = chess.chessindex;
            // Decoded as x = column and y = row, the reverse of chessInfo's [row, column] order,
            // hence the [y, x] lookups below.
            Vector2Int chesspos = new Vector2Int(chessIndex % 7, chessIndex / 7);
            Vector2Int aimpos = new Vector2Int(aimchessIndex % 7, aimchessIndex / 7);
            // 选择方向
            for (int i = 0; i < 4; i++)
            {
                Vector2Int middlepos = new Vector2Int((chesspos.x + dictArry[i].x), (chesspos.y + dictArry[i].y));
                Vector2Int aimSpace = new Vector2Int((chesspos.x + dictArry[i].x * 2), (chesspos.y + dictArry[i].y * 2));
                // The jump is legal when both cells are on the grid, the middle holds a peg and
                // the landing cell is the clicked hole, which chesstype 0 already shows is empty.
                // At the start, the peg at index 10 (x 3, y 1) can jump down over index 17 into
                // the centre hole, index 24.
                if (aimSpace.x < chessInfo.GetLength(0) && aimSpace.x >= 0 && aimSpace.y < chessInfo.GetLength(0) && aimSpace.y >= 0
                     && middlepos.x < chessInfo.GetLength(0) && middlepos.x >= 0 && middlepos.y < chessInfo.GetLength(0) && middlepos.y >= 0
                    && chessInfo[middlepos.y, middlepos.x] == 1 && aimSpace.x == aimpos.x && aimSpace.y == aimpos.y)
                {
                    // The middle cell is the average of start and landing, as they lie two cells
                    // apart on one axis.
                    Vector2Int middle = new Vector2Int((chesspos.x + aimpos.x) / 2, (chesspos.y + aimpos.y) / 2);
                    DisableChess(ChessTransArry[middle.y, middle.x]);
                    DisableChess(_ChooseChess);
                    EnableChess(obj.transform);
                    _ChooseChess.transform.Find("dot").gameObject.SetActive(false);
                    _ChooseChess = null;
                    // Touch stays enabled only while some jump remains.
                    canTouch = JustifuCanGo();
                    int num = CoutNum();
                    if (!canTouch)
                    {
                        // One peg left counts as a win; any more is a loss.
                        string endmg = num > 1 ? "很遗憾,最终还剩下" + num + "颗棋子,继续努力!" : "太厉害了，你成功完成了游戏！";
                        MainTrans.Find("result").GetComponent<UILabel>().text = endmg;
                        MainTrans.Find("result").gameObject.SetActive(true);
                    }
                }
            }
        }
    }
    // 统计还剩多少个
    int CoutNum()
    {
        int num = 0;
        for (int i = 0; i < chessInfo.GetLength(0); i++)
        {
            for (int j = 0; j < chessInfo.GetLength(0); j++)
            {
                if (chessInfo[i, j] == 1)
                {
                    num++;
                }
            }
        }
        // Also refreshes the label on every call.
        SetLastChessNum(num);
        return num;
    }
    private void DisableChess(Transform trans)
    {

        // DisableChess and EnableChess keep the piece's chesstype, its bg visibility and chessInfo
        // in step; if one drifted, clicks and JustifuCanGo would see different boards.
        ChjumpChessItem item = trans.GetComponent<ChjumpChessItem>();
        item.chesstype = 0;
        trans.Find("bg").gameObject.SetActive(false);
        chessInfo[item.chessindex / 7, item.chessindex % 7] = 0;
    }
    private void EnableChess(Transform trans)
    {
        ChjumpChessItem item = trans.GetComponent<ChjumpChessItem>();
        item.chesstype = 1;
        trans.Find("bg").gameObject.SetActive(true);
        chessInfo[item.chessindex / 7, item.chessindex % 7] = 1;
    }

    /// <summary>
    /// Scans every peg for a direction with a peg next to it and an empty hole beyond, and returns
    /// on the first one found. Cells coded 2 fail the == 0 test, so jumps off the cross are never
    /// counted.
    /// </summary>
    bool JustifuCanGo()
    {
        int num = 0;
        Vector2Int[] dictArry = new Vector2Int[] {
        new Vector2Int (1,0),
        new Vector2Int (0,1),
        new Vector2Int (-1,0),
        new Vector2Int (0,-1),
        };
        for (int i = 0; i < chessInfo.GetLength(0); i++)
        {
            for (int j = 0; j < chessInfo.GetLength(0); j++)
            {
                if (chessInfo[i, j] == 1)
                {
                    for (int k = 0; k < 4; k++)
                    {

                        Vector2Int middlepos = new Vector2Int((j + dictArry[k].x), (i + dictArry[k].y));
                        Vector2Int aimSpace = new Vector2Int((j + dictArry[k].x * 2), (i + dictArry[k].y * 2));
                        if (aimSpace.x < chessInfo.GetLength(0) && aimSpace.x >= 0 && aimSpace.y < chessInfo.GetLength(0) && aimSpace.y >= 0
                      && middlepos.x < chessInfo.GetLength(0) && middlepos.x >= 0 && middlepos.y < chessInfo.GetLength(0) && middlepos.y >= 0
                     && chessInfo[middlepos.y, middlepos.x] == 1 && chessInfo[aimSpace.y, aimSpace.x] == 0)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

}
