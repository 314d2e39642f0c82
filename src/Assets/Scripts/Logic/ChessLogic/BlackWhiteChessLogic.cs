/*
 * Keeps the board state for the flip-the-line game and runs a shallow search for the AI move.
 * ChessInfo holds each cell as 0 for empty or a ChessType value, and two coordinate lists hold
 * each colour's cells: Blue in whitechesslist, Yellow in blackchesslist. The piece counts and the
 * game-over test read only the lists, and FindSpaceList starts from them, so AddChess and the
 * ChangeColor methods update array and lists together. AITurnChess searches a copy of ChessInfo,
 * but the search changes the shared lists and undoes each trial move with BackColor. The other
 * colour is found as 3 - type throughout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 黑白棋
/// </summary>
public class BlackWhiteChessLogic
{
    /// <summary>
    /// 保存白色棋子的列表
    /// </summary>
    private List<Vector2> whitechesslist = new List<Vector2>();
    /// <summary>
    /// 保存黑色棋子的列表
    /// </summary>
    private List<Vector2> blackchesslist = new List<Vector2>();
    /// <summary>
    /// 当前能下棋的点
    /// </summary>
    private Vector2 _bestPoint = new Vector2(-1, -1);

    /// <summary>
    /// Score for placing on a cell, indexed [x, y]; corners hold the largest value and the four
    /// centre cells 0.
    /// </summary>
    int[,] g_Weight = new int[,] {  {16777216, 1, 1048576, 1048576, 1048576, 1048576, 1, 16777216},
                                    {       1, 1,   65536,      16 ,      16,   65536, 1,        1 },
                                    {1048576,   65536,4096,    256 ,     256,    4096,65536,1048576 },
                                    {1048576,   16,  256,      0  ,     0  ,    256,  16,  1048576 },
                                    {1048576,   16,  256,      0  ,     0  ,    256,  16,  1048576 },
                                    {1048576,   65536,4096,    256,      256,   4096,  65536,1048576},
                                    {       1,       1,   65536,      16  ,    16  , 65536,    1    ,1},
                                    {16777216,      1,1048576 , 1048576 ,1048576,1048576,       1,16777216}   };

    /// <summary>
    /// 0表示无棋子，1表示白色棋子，2表示黑色棋子
    /// </summary>
    public byte[,] ChessInfo = new byte[8, 8];

    /// <summary>
    /// 八个方向，上下左右左上右下以及另个斜方向
    /// </summary>
    private Vector2[] direct = new Vector2[] { new Vector2(1, 0),
                                               new Vector2(-1, 0),
                                               new Vector2(0, 1),
                                               new Vector2(0, -1),
                                               new Vector2(1, 1),
                                               new Vector2(1, -1),
                                               new Vector2(-1, 1),
                                               new Vector2(-1, -1)};

    public int getBlackCout()
    {
        return blackchesslist.Count;
    }
    public int getWhiteCout()
    {
        return whitechesslist.Count;
    }

    public int CountChess()
    {
        return whitechesslist.Count + blackchesslist.Count;
    }

    /// <summary>
    /// 判断棋局是否结束
    /// </summary>
    /// <returns>true结束   flase不结束</returns>
    public bool ChessIsOver()
    {
        return whitechesslist.Count == 0 || blackchesslist.Count == 0 || (whitechesslist.Count + blackchesslist.Count) == 64;
    }

    /// <summary>
    /// 只改变棋子颜色
    /// </summary>
    public void ChangeColor(int x, int y, ChessType ct)
    {
        // Writes ChessInfo and moves the coordinate from the other colour's list into ct's list.
        // Remove drops the first equal entry and does nothing if there is none.
        byte type = (byte)ct;
        List<Vector2> curlist = ct == ChessType.Yellow ? whitechesslist : blackchesslist;//判断是哪条链的子
        List<Vector2> resulist = ct == ChessType.Yellow ? blackchesslist : whitechesslist;//另个链
        ChessInfo[x, y] = type;
        curlist.Remove(new Vector2(x, y));
        resulist.Add(new Vector2(x, y));
    }

    /// <summary>
    /// Same flip on any board array, used by the search on its copy; the colour lists are still the
    /// shared ones, so each call has to be undone.
    /// </summary>
    void ChangeColor(byte[,] info, int x, int y, ChessType ct)
    {
        byte type = (byte)ct;
        List<Vector2> curlist = ct == ChessType.Yellow ? whitechesslist : blackchesslist;//判断是哪条链的子
        List<Vector2> resulist = ct == ChessType.Yellow ? blackchesslist : whitechesslist;//另个链
        info[x, y] = type;
        curlist.Remove(new Vector2(x, y));
        resulist.Add(new Vector2(x, y));
    }

    /// <summary>
    /// 改变颜色列表颜色
    /// </summary>
    void ChangeListColor(byte[,] info, int x, int y, List<Vector2> recerselist, ChessType ct)
    {
        // Applies a trial move: each listed cell flips to ct, then (x, y) gets ct and is appended
        // to ct's list.
        for (int j = 0; j < recerselist.Count; j++)
        {
            ChangeColor(info, (int)recerselist[j].x, (int)recerselist[j].y, ct);
        }
        info[x, y] = (byte)ct;
        List<Vector2> thislist = ct == ChessType.Yellow ? blackchesslist : whitechesslist;//判断是哪条链的子
        thislist.Add(new Vector2(x, y));
    }

    /// <summary>
    /// 计算反转的棋子链
    /// </summary>
    private List<Vector2> GetReverseChessList(byte[,] info, int x, int y, ChessType ct)
    {
        // In each of the eight directions, walks over consecutive opponent cells and keeps the run
        // only if the next cell is ct's own. Example: ct at (2,3), opponent at (3,3), own at (4,3)
        // keeps (3,3); a run ending at the edge or an empty cell is dropped.
        byte type = (byte)ct;

        List<Vector2> result = new List<Vector2>();

        for (int i = 0; i < 8; i++)
        {
            //循环查看八个方向
            Vector2 tmpvec = new Vector2(x, y);
            List<Vector2> tmparry = new List<Vector2>();
            while (((tmpvec + direct[i]).x >= 0 && (tmpvec + direct[i]).x < 8 && (tmpvec + direct[i]).y >= 0 && (tmpvec + direct[i]).y < 8) && info[(int)((tmpvec + direct[i]).x), (int)((tmpvec + direct[i]).y)] == (3 - type))
            {
                //有敌子则搜索该链
                tmparry.Add((tmpvec += direct[i]));
            }
            //循环结束后，若该方向尾部不为空且为黑棋子则把该链的子改变颜色到白棋子
            if ((tmpvec + direct[i]).x >= 0 && (tmpvec + direct[i]).x < 8 && (tmpvec + direct[i]).y >= 0 && (tmpvec + direct[i]).y < 8 && info[(int)((tmpvec + direct[i]).x), (int)((tmpvec + direct[i]).y)] == type)
                result.AddRange(tmparry);
        }
        return result;
    }

    /// <summary>
    /// 改变链的颜色，以及清除下的子，保存原样
    /// </summary>
    /// <param name="x">x</param>
    /// <param name="y">y</param>
    /// <param name="ct">棋子颜色</param>
    private void BackColor(byte[,] info, int x, int y, List<Vector2> relist, ChessType ct)
    {
        // Undoes ChangeListColor. List membership comes back, but flipped coordinates are appended
        // to the end of their list, which changes the order FindSpaceList visits pieces in.
        byte type = (byte)ct;
        //清除子
        info[x, y] = 0;
        List<Vector2> curlist = ct == ChessType.Yellow ? blackchesslist : whitechesslist;//判断是哪条链的子
        curlist.Remove(new Vector2(x, y));
        //全部恢复原来颜色
        for (int j = 0; j < relist.Count; j++)
        {
            ChangeColor(info, (int)relist[j].x, (int)relist[j].y, (ChessType)(3 - type));
        }
    }
    /// <summary>
    /// 从上往下，从左往右加入棋盘
    /// </summary>
    public void AddChess(int x, int y, ChessType ct)
    {
        // Overwrites the cell without checking it; callers test for emptiness first.
        ChessInfo[x, y] = (byte)ct;
        if (ct == ChessType.Blue)
        {
            //黑棋加入黑链
            whitechesslist.Add(new Vector2(x, y));
        }
        else
        {
            //反之加入白链
            blackchesslist.Add(new Vector2(x, y));
        }
    }

    public void Init()
    {
        ChessInfo = new byte[8, 8];
        whitechesslist.Clear();
        blackchesslist.Clear();
    }

    /// <summary>
    /// 获取当前这个坐标能否下子，并返回反转的链列表
    /// </summary>
    /// <param name="indexX">下标x</param>
    /// <param name="indexY">下标y</param>
    /// <param name="ReverseChessList">损失颜色的子链列表</param>
    /// <param name="chesstype">棋子颜色</param>
    /// <returns>可否下子</returns>
    public bool JustifyCanChess(int indexX, int indexY, ref List<Vector2> ReverseChessList, ChessType chesstype)
    {
        // Reads ChessInfo directly. Each direction gathers opponent cells until an empty cell or
        // the edge, which drops them, or an own cell, which keeps them if any came before. Results
        // are appended to ReverseChessList, so callers pass a new empty list. The start cell
        // itself is not tested.
        byte type = (byte)chesstype;
        bool cangochess = false;
        for (int i = 0; i < 8; i++)
        {
            //循环查看八个方向
            List<Vector2> ret = new List<Vector2>();
            Vector2 tmpvec = new Vector2(indexX, indexY);
            while (((tmpvec + direct[i]).x >= 0 && (tmpvec + direct[i]).x < 8 && (tmpvec + direct[i]).y >= 0 && (tmpvec + direct[i]).y < 8))
            {
                tmpvec = tmpvec + direct[i];
                if (ChessInfo[(int)tmpvec.x, (int)tmpvec.y] == 0) break;
                if (ChessInfo[(int)tmpvec.x, (int)tmpvec.y] == (3 - type))
                {
                    ret.Add(new Vector2((int)tmpvec.x, (int)tmpvec.y));
                }
                else
                {
                    if (ret.Count > 0)
                    {
                        //反转的子加入
                        ReverseChessList.AddRange(ret);
                        ret.Clear();
                        cangochess = true;
                    }
                    break;
                }
            }
        }
        return cangochess;
    }

    /// <summary>
    /// AI下棋，每个位置都进行计权，然后比较，保存权值最高的位置，优化递归
    /// </summary>
    /// <returns>AI能下的最优的坐标</returns>
    public Vector2 AITurnChess()
    {
        // The clone keeps ChessInfo untouched; _bestPoint stays (-1, -1) when Blue has no legal
        // cell, which the board treats as no move.
        var info = (byte[,])ChessInfo.Clone();

        _bestPoint = new Vector2(-1, -1);
        CountWhereCanChess(info, ChessType.Blue, 0);
        return _bestPoint;
    }

    public bool Cango(ChessType chesstype)
    {
        return FindSpaceList(ChessInfo, chesstype).Count > 0;
    }

    /// <summary>
    /// 获取能下的空链列表
    /// </summary>
    /// <param name="chesstype"></param>
    /// <returns></returns>
    public List<Vector2> FindSpaceList(byte[,] info, ChessType chesstype)
    {
        // Starts from the mover's own pieces (Yellow's in blackchesslist, Blue's in
        // whitechesslist). It steps over a run of opponent cells and records the empty cell just
        // past it. Example: Yellow at (3,3), Blue at (4,3) and empty (5,3) gives (5,3). chesscopy
        // marks found cells by y * 8 + x, so each cell is listed once, in order of first
        // discovery.
        byte type = (byte)chesstype;
        //选出对方链，查找每个棋子八个方向的空点是否已经在查找链里，没有则加入查找链
        List<Vector2> list = chesstype == ChessType.Yellow ? blackchesslist : whitechesslist;
        List<Vector2> findlist = new List<Vector2>();//所有可下棋点
        byte[] chesscopy = new byte[64];
        for (int i = 0; i < list.Count; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                Vector2 currenttmp = new Vector2(list[i].x, list[i].y);//当前循环的点
                bool hasspace = false;
                while ((currenttmp + direct[j]).x >= 0 && (currenttmp + direct[j]).x < 8 && (currenttmp + direct[j]).y >= 0 && (currenttmp + direct[j]).y < 8 && (info[(int)((currenttmp + direct[j]).x), (int)((currenttmp + direct[j]).y)] == (3 - type)))
                {
                    //有敌子则搜索该链
                    currenttmp = currenttmp + direct[j];
                    hasspace = true;
                }
                if (hasspace)
                {
                    //到达链尾部
                    if ((currenttmp + direct[j]).x >= 0 && (currenttmp + direct[j]).x < 8 && (currenttmp + direct[j]).y >= 0 && (currenttmp + direct[j]).y < 8 && (info[(int)((currenttmp + direct[j]).x), (int)((currenttmp + direct[j]).y)] == 0))
                    {
                        //尾部为空
                        //查找是否已经在list里
                        currenttmp = currenttmp + direct[j];
                        int tmp = (int)currenttmp.y * 8 + (int)currenttmp.x;
                        if (chesscopy[tmp] == 0)
                        {
                            //没有查询过的空点，加入list，并加入copy
                            findlist.Add(currenttmp);
                            chesscopy[tmp] = 1;
                        }
                    }
                }
            }
        }
        return findlist;
    }

    /// <summary>
    /// 计算所有可下棋点的得分，并返回最大得分
    /// </summary>
    /// <param name="chesstype">颜色类型</param>
    /// <param name="index">递归次数</param>
    /// <returns>当前深度下得分最大的点的得分</returns>
    private int CountWhereCanChess(byte[,] info, ChessType chesstype, int index)
    {
        // At index 0 (Blue) and 1 (the reply), each legal cell is played on info and scored as its
        // weight minus the other side's best score at index + 1, then undone. At index 2 only the
        // largest raw weight is returned. With no legal cell a side scores -33554432, so leaving
        // the opponent no reply adds 33554432. Example: a corner worth 16777216 whose best reply
        // scores 65536 gives 16711680.
        List<Vector2> findlist = FindSpaceList(info, chesstype);
        byte type = (byte)chesstype;
        int currentMaxValue = -33554432;
        int i = 0;
        foreach (var Item in findlist)
        {
            if (index < 2)
            {
                List<Vector2> revlist = GetReverseChessList(info, (int)Item.x, (int)Item.y, chesstype);
                ChangeListColor(info, (int)Item.x, (int)Item.y, revlist, chesstype);
                int findvalue = g_Weight[(int)Item.x, (int)Item.y] - CountWhereCanChess(info, (ChessType)(3 - type), index + 1);

                if (index == 0)
                {
                    // >= means that among equal scores the cell found last wins.
                    if (findvalue >= currentMaxValue)
                    {
                        currentMaxValue = findvalue;
                        _bestPoint = Item;
                    }
                }
                else currentMaxValue = Mathf.Max(findvalue, currentMaxValue);
                // Must run before the next candidate, since every candidate was found on the
                // unchanged board and the lists are shared.
                BackColor(info, (int)Item.x, (int)Item.y, revlist, chesstype);
            }
            else
            {
                currentMaxValue = Mathf.Max(g_Weight[(int)Item.x, (int)Item.y], currentMaxValue);
            }
        }
        return currentMaxValue;
    }
}
