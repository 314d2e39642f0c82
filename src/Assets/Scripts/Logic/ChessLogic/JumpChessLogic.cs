/*
 * Holds an English-draughts board as packed integer codes, kept both on the 8×8 board and in the
 * per-piece array indexed by piece number. Init lays out the opening. GetCanEeatPoint and
 * GetCanGoPoint return relative jump and step offsets for one square. ChangeInfo applies a move
 * and removes a jumped piece, and the caller then runs isCrown on the destination. HasEat and
 * CanGo scan the board for one colour's forced captures and for any legal move. ChangeInfo and
 * isCrown write the same code to both views.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 英国跳棋的棋盘规则（8×8，只走深色格）。
/// 棋子编码：0~5 位为格子下标 y*8+x，6~10 位为棋子序号（_ChessArry 的下标），第 11 位为王，12~13 位为颜色。
/// 蓝棋（电脑，序号 0~11）在上方往下走，黄棋（玩家，序号 12~23）在下方往上走，走到对方底线成王，王可以前后走。
/// </summary>
public class JumpChessLogic
{
    /// <summary>
    /// Bit 11 of a code, set once a piece reaches the far row.
    /// </summary>
    public const int CrownBit = 0x800;

    /// <summary>
    /// 棋盘 [行 y, 列 x]，0 为空，否则为棋子编码
    /// </summary>
    public int[,] _ChessBoardArry = new int[8, 8];

    /// <summary>
    /// 24 个棋子的编码，0~11 蓝棋，12~23 黄棋，被吃掉的为 0
    /// </summary>
    public int[] _ChessArry = new int[24];

    /// <summary>
    /// 摆好开局：蓝棋占上面三行，黄棋占下面三行
    /// </summary>
    public void Init()
    {
        _ChessBoardArry = new int[8, 8];
        _ChessArry = new int[24];
        int blue = 0, yellow = 12;
        for (int y = 0; y < 8; y++)
        {
            for (int x = 0; x < 8; x++)
            {
                // Even x + y are light squares and rows 3 and 4 stay empty, leaving 4 dark squares
                // in each of rows 0–2 and 5–7: 12 pieces per side.
                if ((x + y) % 2 == 0 || (y > 2 && y < 5))
                    continue;
                ChessType type = y < 3 ? ChessType.Blue : ChessType.Yellow;
                int id = type == ChessType.Blue ? blue++ : yellow++;
                // First blue piece, y 0, x 1, id 0: 2 << 12 | 1 = 8193; first yellow, y 5, x 0, id
                // 12: 4096 | 768 | 40 = 4904.
                int code = ((int)type << 12) | (id << 6) | (y * 8 + x);
                _ChessBoardArry[y, x] = code;
                _ChessArry[id] = code;
            }
        }
    }

    public int GetChessid(int row, int col)
    {
        // Five bits from bit 6, which covers ids 0 to 23.
        return (_ChessBoardArry[row, col] >> 6) & 0x1F;
    }

    public ChessType GetChessType(int row, int col)
    {
        // Two bits from bit 12; an empty square reads 0, which is ChessType.none.
        return (ChessType)((_ChessBoardArry[row, col] >> 12) & 3);
    }

    /// <summary>
    /// 刚走到 (x,y) 的普通子到了对方底线就成王，返回这一步是否成王（王再走不算）
    /// </summary>
    public bool isCrown(int x, int y)
    {
        int code = _ChessBoardArry[y, x];
        // Only an uncrowned piece landing on the opponent's back row is crowned: row 7 for blue,
        // row 0 for yellow.
        if (code == 0 || (code & CrownBit) != 0 || y != (GetChessType(y, x) == ChessType.Blue ? 7 : 0))
            return false;
        _ChessBoardArry[y, x] = _ChessArry[GetChessid(y, x)] = code | CrownBit;
        return true;
    }

    bool OnBoard(int x, int y)
    {
        return x >= 0 && x < 8 && y >= 0 && y < 8;
    }

    /// <summary>
    /// 棋子能走的斜方向：普通子只能往前，王四个方向
    /// </summary>
    List<Vector2> Directions(int x, int y)
    {
        List<Vector2> list = new List<Vector2>();
        // Forward is +y for blue, which starts at the top, and -y for yellow.
        int forward = GetChessType(y, x) == ChessType.Blue ? 1 : -1;
        list.Add(new Vector2(-1, forward));
        list.Add(new Vector2(1, forward));
        if ((_ChessBoardArry[y, x] & CrownBit) != 0)
        {
            list.Add(new Vector2(-1, -forward));
            list.Add(new Vector2(1, -forward));
        }
        return list;
    }

    /// <summary>
    /// (x,y) 上的棋子能吃子的跳法（相对偏移 ±2）
    /// </summary>
    public List<Vector2> GetCanEeatPoint(int x, int y)
    {
        List<Vector2> result = new List<Vector2>();
        if (_ChessBoardArry[y, x] == 0)
            return result;
        // 3 minus the type swaps Blue (2) and Yellow (1).
        ChessType enemy = (ChessType)(3 - (int)GetChessType(y, x));
        foreach (Vector2 d in Directions(x, y))
        {
            // (mx, my) is the square jumped over and (tx, ty) the landing square; only the landing
            // needs a bounds check, since the middle lies between it and the piece.
            int mx = x + (int)d.x, my = y + (int)d.y, tx = x + 2 * (int)d.x, ty = y + 2 * (int)d.y;
            if (OnBoard(tx, ty) && _ChessBoardArry[my, mx] != 0 && GetChessType(my, mx) == enemy && _ChessBoardArry[ty, tx] == 0)
                result.Add(d * 2);
        }
        return result;
    }

    /// <summary>
    /// (x,y) 上的棋子不吃子时能走的格子（相对偏移 ±1）
    /// </summary>
    public List<Vector2> GetCanGoPoint(int x, int y)
    {
        List<Vector2> result = new List<Vector2>();
        if (_ChessBoardArry[y, x] == 0)
            return result;
        foreach (Vector2 d in Directions(x, y))
        {
            int tx = x + (int)d.x, ty = y + (int)d.y;
            if (OnBoard(tx, ty) && _ChessBoardArry[ty, tx] == 0)
                result.Add(d);
        }
        return result;
    }

    /// <summary>
    /// 改写棋盘 [row,col] 上棋子编码里的位置
    /// </summary>
    public void ChangeChessPos(int row, int col, int newX, int newY)
    {
        // Clears the low 6 position bits and writes the new index, keeping id, crown and colour.
        _ChessBoardArry[row, col] = (_ChessBoardArry[row, col] & ~0x3F) | (newY * 8 + newX);
    }

    /// <summary>
    /// 走一步：移动棋子，跳过的敌子拿掉（成王由 isCrown 做）
    /// </summary>
    public void ChangeInfo(Vector2 from, Vector2 to)
    {
        int fx = (int)from.x, fy = (int)from.y, tx = (int)to.x, ty = (int)to.y;
        int id = GetChessid(fy, fx);
        // The position is rewritten while the piece is still at from, so the code moved to the
        // target already carries its new square.
        ChangeChessPos(fy, fx, tx, ty);
        int code = _ChessBoardArry[fy, fx];
        _ChessBoardArry[fy, fx] = 0;
        _ChessBoardArry[ty, tx] = code;
        _ChessArry[id] = code;
        // A two-column move is a jump. The jumped square is the midpoint, e.g. (2,5) to (4,3)
        // removes (3,4), and its id is read before the square is cleared.
        if (Mathf.Abs(tx - fx) == 2)
        {
            int mx = (fx + tx) / 2, my = (fy + ty) / 2;
            _ChessArry[GetChessid(my, mx)] = 0;
            _ChessBoardArry[my, mx] = 0;
        }
    }

    /// <summary>
    /// 某种颜色有没有棋子能吃子（有就必须吃）
    /// </summary>
    public bool HasEat(ChessType type)
    {
        for (int y = 0; y < 8; y++)
            for (int x = 0; x < 8; x++)
                if (_ChessBoardArry[y, x] != 0 && GetChessType(y, x) == type && GetCanEeatPoint(x, y).Count > 0)
                    return true;
        return false;
    }

    /// <summary>
    /// 某种颜色还能不能走
    /// </summary>
    public bool CanGo(ChessType type)
    {
        for (int y = 0; y < 8; y++)
            for (int x = 0; x < 8; x++)
                if (_ChessBoardArry[y, x] != 0 && GetChessType(y, x) == type && (GetCanEeatPoint(x, y).Count > 0 || GetCanGoPoint(x, y).Count > 0))
                    return true;
        return false;
    }
}
