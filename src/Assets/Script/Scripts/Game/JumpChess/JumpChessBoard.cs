/*
 * Runs the on-screen draughts game: JumpChessLogic holds the board state, JumpChessAI picks the
 * computer's moves, and this component turns clicks into moves and redraws pieces. CreateTex must
 * run first; it wires the board and restart clicks and calls StartGame, which resets the logic and
 * lays out the 24 piece objects. A click either selects a yellow piece or moves the selected one,
 * and MoveChess applies moves through the logic and redraws the pieces they touch. When the
 * player's turn ends, AIChess runs as a coroutine on the supplied MonoBehaviour, and _playerTurn
 * blocks clicks until AIChess hands the turn back.
 */
using System.Collections;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// 英国跳棋棋盘：玩家执黄棋先走，点自己的棋子再点要去的格子；有吃子时必须吃，吃子后还能吃就接着点下一格；
/// 走到对方底线成王。玩家走完后电脑（JumpChessAI）执蓝棋走；轮到的一方无子或无路可走时对方胜。
/// </summary>
public class JumpChessBoard : MonoBehaviour
{
    /// <summary>
    /// Side of one board cell in local units; the 8x8 board is centred on this transform.
    /// </summary>
    const float CellSize = 100f;

    JumpChessLogic _logic = new JumpChessLogic();
    JumpChessAI _ai = new JumpChessAI();
    /// <summary>
    /// One object per piece id, indexed like _logic._ChessArry; the objects are created once and
    /// reused across restarts.
    /// </summary>
    GameObject[] _chessObj = new GameObject[24];
    MonoBehaviour _mono;
    Transform _select;
    UILabel _result;
    /// <summary>
    /// Selected cell, or (-1, -1) when nothing is selected; x is the column and y is the row.
    /// </summary>
    Vector2 _chosen = new Vector2(-1, -1);
    bool _jumping;      //连跳中，只能用这颗子接着吃
    /// <summary>
    /// False while the computer moves and after a game ends, so board clicks are ignored until
    /// StartGame runs.
    /// </summary>
    bool _playerTurn;

    public void CreateTex(MonoBehaviour mono)
    {
        // Kept because AIChess is started on this host rather than on this component.
        _mono = mono;
        _select = transform.Find("Select");
        _result = transform.parent.Find("result").GetComponent<UILabel>();
        UIEventListener.Get(gameObject).onClick = OnClickBoard;
        UIEventListener.Get(_result.transform.Find("ReStart").gameObject).onClick = delegate (GameObject obj) { StartGame(); };
        StartGame();
    }

    void StartGame()
    {
        _logic.Init();
        for (int i = 0; i < _chessObj.Length; i++)
        {
            // Pieces are instantiated only on the first game; later restarts reposition the
            // existing objects.
            if (_chessObj[i] == null)
                _chessObj[i] = NGUITools.AddChild(gameObject, PoolManager.Pools["GamePool"].prefabs["JumpChessChessItem"].gameObject);
            ShowChess(i);
        }
        _result.gameObject.SetActive(false);
        Choose(new Vector2(-1, -1));
        _jumping = false;
        _playerTurn = true;
    }

    Vector3 CellPos(int x, int y)
    {
        // Maps column x and row y to the cell centre, with row 0 at the top: (0, 0) gives (-350,
        // 350) and (7, 7) gives (350, -350).
        return new Vector3((x - 3.5f) * CellSize, (3.5f - y) * CellSize, 0);
    }

    /// <summary>
    /// 按编码摆放一个棋子，被吃掉的隐藏
    /// </summary>
    void ShowChess(int id)
    {
        // Piece code: 0 means captured; otherwise the low 6 bits hold the square index and
        // CrownBit marks a king.
        int code = _logic._ChessArry[id];
        _chessObj[id].SetActive(code != 0);
        if (code == 0)
            return;
        // The square index is y * 8 + x, so code 19 gives x 3 and y 2.
        int x = (code & 0x3F) % 8, y = (code & 0x3F) / 8;
        ChessType type = _logic.GetChessType(y, x);
        bool crown = (code & JumpChessLogic.CrownBit) != 0;
        _chessObj[id].transform.localPosition = CellPos(x, y);
        // The sprite name is the ChessType name, with _crown appended for kings.
        _chessObj[id].GetComponent<UISprite>().spriteName = type + (crown ? "_crown" : "");
        _chessObj[id].GetComponent<JumpChessChessItem>().SetChessInfo(crown ? JumpChessIdentify.crown : JumpChessIdentify.normal, type, new Vector2(x, y), id);
    }

    void Choose(Vector2 cell)
    {
        _chosen = cell;
        // The highlight hides when x is negative, which is how (-1, -1) clears the selection.
        _select.gameObject.SetActive(cell.x >= 0);
        if (cell.x >= 0)
            _select.localPosition = CellPos((int)cell.x, (int)cell.y);
    }

    void OnClickBoard(GameObject obj)
    {
        if (!_playerTurn)
            return;
        // Converts the click to board-local coordinates and inverts CellPos: local x -350 gives
        // -3.5 + 4 = 0.5, which floors to column 0.
        Vector3 p = transform.InverseTransformPoint(UICamera.mainCamera.ScreenToWorldPoint(Input.mousePosition));
        int x = Mathf.FloorToInt(p.x / CellSize + 4), y = Mathf.FloorToInt(4 - p.y / CellSize);
        if (x < 0 || x > 7 || y < 0 || y > 7)
            return;
        // Computed before the branches: while any yellow capture exists, plain moves are refused
        // and only pieces that can capture may be selected.
        bool musteat = _logic.HasEat(ChessType.Yellow);
        // Clicking one of the player's own pieces reselects, except during a multi-jump, when the
        // jumping piece stays locked.
        if (!_jumping && _logic._ChessBoardArry[y, x] != 0 && _logic.GetChessType(y, x) == ChessType.Yellow)
        {
            //有吃子时只能选能吃子的棋子
            if (!musteat || _logic.GetCanEeatPoint(x, y).Count > 0)
                Choose(new Vector2(x, y));
            return;
        }
        if (_chosen.x < 0)
            return;
        // Moves are compared as offsets from the selected cell, because the logic's move lists
        // hold offsets rather than target cells.
        Vector2 step = new Vector2(x, y) - _chosen;
        bool eat = _logic.GetCanEeatPoint((int)_chosen.x, (int)_chosen.y).Contains(step);
        if (!eat && (musteat || !_logic.GetCanGoPoint((int)_chosen.x, (int)_chosen.y).Contains(step)))
            return;
        // A true result means the moved piece can capture again, so the turn stays with the player
        // and that piece stays selected.
        if (MoveChess(_chosen, new Vector2(x, y)))
        {
            _jumping = true;
            Choose(new Vector2(x, y));
            return;
        }
        // Otherwise the turn ends: the selection clears and the computer moves after its delay.
        _jumping = false;
        Choose(new Vector2(-1, -1));
        _playerTurn = false;
        _mono.StartCoroutine(AIChess());
    }

    /// <summary>
    /// 走一步，返回这颗子是否还要接着吃（吃子后还能吃，刚成王的除外）
    /// </summary>
    bool MoveChess(Vector2 from, Vector2 to)
    {
        int id = _logic.GetChessid((int)from.y, (int)from.x);
        // Only a capture moves more than one column, so the distance decides whether a piece lies
        // in between.
        bool eat = Mathf.Abs(to.x - from.x) > 1;
        // The jumped piece's id is read before ChangeInfo updates the board; for example, the
        // midpoint of (2, 5) and (4, 3) is (3, 4).
        int eaten = eat ? _logic.GetChessid((int)(from.y + to.y) / 2, (int)(from.x + to.x) / 2) : -1;
        _logic.ChangeInfo(from, to);
        // Crown state is read after the move, so a piece crowned on this move ends the chain.
        bool crown = _logic.isCrown((int)to.x, (int)to.y);
        ShowChess(id);
        if (eaten >= 0)
            ShowChess(eaten);
        // The chain continues only after a capture, by an uncrowned piece that still has a capture
        // from its new square.
        return eat && !crown && _logic.GetCanEeatPoint((int)to.x, (int)to.y).Count > 0;
    }

    IEnumerator AIChess()
    {
        yield return new WaitForSeconds(0.5f);
        // If blue has no legal move, it loses; this is checked before asking the AI for a move.
        if (!_logic.CanGo(ChessType.Blue))
        {
            GameOver("你赢了");
            yield break;
        }
        // The AI receives the current board arrays and searches for blue, then reports the target
        // cell and the id of the piece to move.
        _ai.Import(_logic._ChessBoardArry, _logic._ChessArry);
        _ai.AIMoveChess(ChessType.Blue, 0);
        Vector2 target = _ai.GetTargetChess();
        int code = _logic._ChessArry[_ai.GetMovePointID()];
        // The piece's current cell is decoded from its code the same way ShowChess does it.
        Vector2 from = new Vector2((code & 0x3F) % 8, (code & 0x3F) / 8);
        //连跳时同电脑算棋一样，取第一个能吃的格子
        while (MoveChess(from, target))
        {
            yield return new WaitForSeconds(0.3f);
            from = target;
            // Each extra jump takes the first capture offset listed for the landing cell.
            target = from + _logic.GetCanEeatPoint((int)from.x, (int)from.y)[0];
        }
        // After the computer's move, yellow with no legal move loses; _playerTurn stays false, so
        // the board stays locked until restart.
        if (!_logic.CanGo(ChessType.Yellow))
        {
            GameOver("电脑赢了");
            yield break;
        }
        _playerTurn = true;
    }

    void GameOver(string winner)
    {
        _result.text = winner + ",是否重新开局";
        _result.gameObject.SetActive(true);
    }
}
