/*
 * Searches moves for a checkers-style game on top of JumpChessLogic, using private copies of its
 * arrays taken by Import. A piece is an int whose low six bits hold its square index, with x =
 * index % 8 and y = index / 8, and _ChessBoardArry is indexed [y, x]. AIMoveChess plays each move
 * to a fixed depth and undoes it, and at the top level records the best moves as TargetChessJump
 * entries. Calls go in order: Import, AIMoveChess with depth 0, GetTargetChess to pick a tied best
 * move at random, then GetMovePointID.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
/// <summary>
/// One candidate top-level move: npoint is the start square, tpoint the landing square and Value
/// its search score; the constructor takes the start before the landing.
/// </summary>
public class TargetChessJump
{
    public int Value;
    public Vector2 tpoint;
    public Vector2 npoint;

    public TargetChessJump(int v, Vector2 np , Vector2 tp)
    {
        Value = v;
        tpoint = tp;
        npoint = np;
    }

    public string ToString()
    {
        return "value:"+Value.ToString()+"npoint:"+npoint.ToString()+"tpoint:"+tpoint.ToString();
    }
}
public class JumpChessAI : JumpChessLogic
{
    public Vector2 TargetPoint;
    private Vector2 ThisPoint;

    /// <summary>
    /// Clones both arrays so the search can change them without touching the caller's, and drops
    /// earlier candidates.
    /// </summary>
    public void Import(int[,] boardinfo, int[] chessinfo)
    {
        _ChessBoardArry = (int[,])boardinfo.Clone();
        _ChessArry = (int[])chessinfo.Clone();
        TargetPoint = new Vector2(-1, -1);
        ThisPoint = new Vector2(-1, -1);
        targetchesslist.Clear();
    }

    /// <summary>
    /// Valid only after GetTargetChess has set targetchess; looks the piece up by its start square,
    /// row first.
    /// </summary>
    public int GetMovePointID()
    {
        return GetChessid((int)targetchess.npoint.y, (int)targetchess.npoint.x);
    }

    /// <summary>
    /// Best depth-0 score; AIMoveChess has a local of the same name and writes this field through
    /// this.
    /// </summary>
    private int currentMaxValue;

    private TargetChessJump targetchess;

    public List<TargetChessJump> targetchesslist = new List<TargetChessJump>();

    private void LogChess()
    {
        Debug.Log("currentMaxValue "+currentMaxValue);
        for (int i = 0; i < targetchesslist.Count; i++)
        {
            Debug.Log(targetchesslist[i].ToString());
        }
    }

    public Vector2 GetTargetChess()
    {
        LogChess();
        // Entries added before a better score was found keep their lower values and are filtered
        // out here. The list must hold at least one entry, so AIMoveChess at depth 0 must have
        // found a move; the int Random.Range excludes its upper bound.
        List<int> findlist = new List<int>();
        for (int i = 0; i < targetchesslist.Count; i++)
        {
            if (targetchesslist[i].Value==currentMaxValue)
            {
                findlist.Add(i);
            }
        }
        targetchess = targetchesslist[findlist[Random.Range(0, findlist.Count)]];
        Debug.Log("choosechess:" + targetchess.ToString());
        return targetchess.tpoint;
    }

    public Dictionary<int,List<Vector2>> GetCanEateChessList(ChessType type)
    {
        Dictionary<int, List<Vector2>> dict = new Dictionary<int, List<Vector2>> ();
        // Reads i from 0 to Length / 2 - 1, offset by 0 for Blue and 12 otherwise, and skips
        // entries of 0. Keys are full piece values, and AIMoveChess adds the listed vectors to the
        // piece's square. Example: low six bits of 19 give x = 3, y = 2.
        for (int i = 0; i < _ChessArry.Length / 2; i++)
        {
            int index = (type == ChessType.Blue) ? 0 : 12;

            if (_ChessArry[i + index] == 0)
            {
                continue;
            }
            int x = (_ChessArry[i + index]&0x3F)%8;
            int y = (_ChessArry[i + index] & 0x3F) / 8;

            var list = GetCanEeatPoint(x, y);
            if(list.Count>0)
            {
                dict.Add(_ChessArry[i + index], list);
            }
        }
        return dict;
    }
    /// <summary>
    /// Same scan as GetCanEateChessList, using GetCanGoPoint for plain moves.
    /// </summary>
    public Dictionary<int, List<Vector2>> GetCanGoChessList(ChessType type)
    {
        Dictionary<int, List<Vector2>> dict = new Dictionary<int, List<Vector2>>();
        for (int i = 0; i < _ChessArry.Length / 2; i++)
        {
            int index = (type == ChessType.Blue) ? 0 : 12;

            if (_ChessArry[i + index] == 0)
            {
                continue;
            }

            int x = (_ChessArry[i + index] & 0x3F) % 8;
            int y = (_ChessArry[i + index] & 0x3F) / 8;

            var list = GetCanGoPoint(x, y);
            if (list.Count > 0)
            {
                dict.Add(_ChessArry[i + index], list);
            }
        }
        return dict;
    }

    public void DebugChessInfo(string tip)
    {
        Debug.Log(tip);
        string content = string.Empty;
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                content = content + GetChessType(i,j) + " ";
            }
            content = content + "\n";
        }
        Debug.Log(content);
    }

    public void DebugChessArryInfo()
    {
        byte[,] boardinfo = new byte[8,8];
        for (int i = 0; i < _ChessArry.Length; i++)
        {
            int x = (_ChessArry[i] & 0x3F) % 8;
            int y = (_ChessArry[i] & 0x3F) / 8;
            boardinfo[y,x] = (byte)GetChessType(y,x);
        }
        string content = string.Empty;
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                content = content + boardinfo[i,j] + " ";
            }
            content = content + "\n";
        }
        Debug.Log(content);
    }

    public void RestCrown(int I , int J)
    {
        // Keeps only the bits in 0x37FF: bit 0x800 and all bits above 0x3FFF are cleared, and the
        // low square bits stay.
        _ChessBoardArry[I, J] &= 0x37FF;
    }

    public void ResetInfo(Vector2 oldPoint,Vector2 newPoint,bool iscrown = false)
    {
        // The id is taken at the old square before anything there changes.
        int oldchessindex = GetChessid((int)oldPoint.y, (int)oldPoint.x);
        ChangeChessPos((int)oldPoint.y, (int)oldPoint.x, (int)newPoint.x, (int)newPoint.y);
        if (iscrown)
        {
            RestCrown((int)oldPoint.y, (int)oldPoint.x);
        }
        // _ChessArry gets the value after the optional crown reset; the value then moves to the
        // new square and the old square becomes 0.
        _ChessArry[oldchessindex] = _ChessBoardArry[(int)oldPoint.y, (int)oldPoint.x];
        _ChessBoardArry[(int)newPoint.y, (int)newPoint.x] = _ChessBoardArry[(int)oldPoint.y, (int)oldPoint.x];
        _ChessBoardArry[(int)oldPoint.y, (int)oldPoint.x] = 0;
    }

    public int AIMoveChess(ChessType type, int depth)
    {
        // Depth counts plies, so depths 0 to 5 are played; a side with no move also scores 0.
        if (depth >= 6)
        {
            return 0;
        }

        int ctype = (int)type;

        //1.先找出可以吃棋子的步骤
        Dictionary<int, List<Vector2>> dict = GetCanEateChessList(type);
        if (dict.Count == 0)
        {
            //2.如果没有可以吃的子，则找出可以移动的棋子
            dict = GetCanGoChessList(type);
        }
        if (dict.Count == 0)
        {
            //3.出现无路可走
            return 0;
        }

        // Even depths belong to the side that started and take the maximum, odd depths the
        // opponent and take the minimum. factor makes odd-depth gains negative: capturing one
        // crowned piece is 2 at depth 0 and -2 at depth 1, plus the deeper result.
        int currentMaxValue = depth % 2 == 0 ? -9999 : 9999;//自己的回合，选择能获得最多的
        int factor = 1;
        if (depth % 2 == 1)
        {
            factor = -1;
        }
        //3.根据深度判断要不要进行递归
        for (int i = 0; i < dict.Count; i++)
        {
            var kv = dict.ElementAt(i);
            int key = kv.Key;
            var arry = kv.Value;
            Vector2Int oldvec = new Vector2Int((key & 0x3F) % 8, (key & 0x3F) / 8);
            for (int arryindex = 0; arryindex < arry.Count; arryindex++)
            {
                Vector2Int Oldcurpoint = oldvec;
                Vector2 currentpoint = oldvec + arry[arryindex];
                int value = 0;
                List<int> chessinfo = new List<int>();

                // A move spanning more than one column is a jump, and the jumped piece sits at the
                // midpoint: (2,5) to (4,3) captures (3,4).
                if (Mathf.Abs(Oldcurpoint.x - (int)currentpoint.x) > 1)
                {
                    //可吃
                    List<Vector2> childchess = new List<Vector2>();
                    do
                    {
                        // Each captured piece adds 1, plus 1 if isCrown holds for it before
                        // ChangeInfo moves the jumper. A chain follows only the first continuation
                        // GetCanEeatPoint returns.
                        value++;
                        Vector2Int mid = new Vector2Int((Oldcurpoint.x + (int)currentpoint.x) / 2, (Oldcurpoint.y + (int)currentpoint.y) / 2);
                        chessinfo.Add(_ChessBoardArry[mid.y, mid.x]);//记录删除的棋子
                                                                     //1.把目的点修改，没有删除点，删除点不用置空，吃子过程中保留原样，最后统一置空
                        if (isCrown(mid.x, mid.y))
                        {
                            value++;
                        }
                        ChangeInfo(Oldcurpoint, currentpoint);

                        Oldcurpoint = new Vector2Int((int)currentpoint.x, (int)currentpoint.y);
                        childchess = GetCanEeatPoint(Oldcurpoint.x, Oldcurpoint.y);
                        if (childchess.Count > 0)
                        {
                            currentpoint = Oldcurpoint + childchess[0];
                        }
                    }
                    while (childchess.Count > 0);
                    // Landing where isCrown holds adds 2, and the same flag makes ResetInfo clear
                    // the crown bit on undo.
                    bool crown = isCrown((int)currentpoint.x, (int)currentpoint.y);
                    if (crown)
                    {
                        value+=2;
                    }
                    value = factor * value + AIMoveChess((ChessType)(3 - ctype), depth + 1);

                    // The mover returns to its start square first; then each captured value is
                    // written back to its own square in both arrays, found from its stored square
                    // index.
                    ResetInfo(currentpoint , oldvec , crown);

                    foreach (var item in chessinfo)
                    {
                        _ChessBoardArry[(item & 0x3F) / 8, (item & 0x3F) % 8] = item;
                        int chessid = GetChessid((item & 0x3F) / 8, (item & 0x3F) % 8);
                        _ChessArry[chessid] = item;
                    }                  
                }
                else
                {
                    //不可吃
                    ChangeInfo(Oldcurpoint, currentpoint);//1.更新棋子和棋盘
                    bool crown = isCrown((int)currentpoint.x, (int)currentpoint.y);
                    if (crown)
                    {
                        value += 2;
                        if (depth == 0)
                        {
                            Debug.Log("iscrown " + value);
                        }
                    }
                    value = factor*value + AIMoveChess((ChessType)(3 - ctype), depth + 1);
                    
                    ResetInfo(currentpoint, oldvec, crown);
                }

                // Only depth 0 records candidates: a better score sets TargetPoint, ThisPoint and
                // the field and appends an entry, and an equal score appends another.
                if (depth % 2 == 0)
                {
                    if (value > currentMaxValue)
                    {
                        if (depth == 0)
                        {
                            TargetPoint = oldvec + arry[arryindex];
                            ThisPoint = oldvec;
                            this.currentMaxValue = value;
                            targetchesslist.Add(new TargetChessJump(value, oldvec,TargetPoint));
                        }
                        currentMaxValue = value;

                    }
                    else if(value == currentMaxValue)
                    {
                        if (depth == 0)
                        {
                            targetchesslist.Add(new TargetChessJump(value, oldvec, oldvec + arry[arryindex]));
                        }
                    }
                }
                else
                {
                    if (value < currentMaxValue)
                    {
                        currentMaxValue = value;
                    }
                }
            }
        }
        return currentMaxValue;
    }
}
