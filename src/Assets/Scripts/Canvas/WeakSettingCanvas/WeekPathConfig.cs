/*
 * Holds one round of the rainbow-path training. SetConfig picks the grid size and colour count for
 * a difficulty and scales the cell size to the screen. GoStep builds a random path by depth-first
 * search with backtracking. IsNextIndex and the record list then check and track the user's
 * clicks. Cells are indexed row by row as row * EdgeNum + col, so 0 is the top-left start and
 * EdgeNum * EdgeNum - 1 is the bottom-right goal.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 精细视力训练4（彩虹路径）的规则：从左上角到右下角随机生成一条路径，路径上按答案顺序循环涂色；
/// 用户从起点开始，每次点相邻且颜色为下一个颜色的格子，点到右下角即完成
/// </summary>
public class WeekPathConfig : BaseConfig
{
    //各难度的每行格数、颜色数
    private static readonly int[] EdgeNums = new int[] { 5, 6, 7 };
    /// <summary>
    /// Both arrays are read with the same clamped level, so they must keep the same length.
    /// </summary>
    private static readonly int[] LevelNums = new int[] { 3, 4, 5 };

    public int nowLevel;
    public int EdgeNum = 5;
    public int LevelNum = 3;
    public int ItemWidth = 100;
    public int ItemSpace = 110;
    public int nowindex = -1;
    public int nowvalue;
    public List<int> pathlist = new List<int>();

    private int[] _answer = new int[0];
    private readonly List<WeakPathItem> records = new List<WeakPathItem>();

    public void SetConfig(int level)
    {
        nowLevel = Mathf.Clamp(level, 0, EdgeNums.Length - 1);
        EdgeNum = EdgeNums[nowLevel];
        LevelNum = LevelNums[nowLevel];
        // The cells share 600 reference pixels, scaled by Screen.width / 1920; level 1 on a
        // 1920-wide screen gives 600 / 6 = 100, and ItemSpace adds 20 for 120.
        ItemWidth = Mathf.RoundToInt(600f / EdgeNum * Screen.width / 1920f);
        ItemSpace = ItemWidth + Mathf.RoundToInt(20f * Screen.width / 1920f);
        Clear();
    }

    public override void Clear()
    {
        pathlist.Clear();
        records.Clear();
        nowindex = -1;
        nowvalue = 0;
    }

    public void SetAnswer(int[] answer)
    {
        _answer = answer;
    }

    /// <summary>
    /// 从 (row, col) 随机走到右下角，走过的格子在 grid 里记 1，路径按顺序记进 pathlist
    /// </summary>
    public bool GoStep(int row, int col, int[] grid)
    {
        // grid must hold EdgeNum * EdgeNum entries, 0 for free cells; this cell is marked before
        // recursing so deeper steps cannot revisit it.
        int index = row * EdgeNum + col;
        grid[index] = 1;
        pathlist.Add(index);
        if (index == EdgeNum * EdgeNum - 1)
            return true;
        // 0 to 3 mean up, down, left and right; removing each pick tries every direction at most
        // once, in random order.
        List<int> dirs = new List<int> { 0, 1, 2, 3 };
        while (dirs.Count > 0)
        {
            int d = dirs[Random.Range(0, dirs.Count)];
            dirs.Remove(d);
            int r = row + (d == 0 ? -1 : d == 1 ? 1 : 0);
            int c = col + (d == 2 ? -1 : d == 3 ? 1 : 0);
            // Steps off the board or onto a cell already on the path are skipped, so the path
            // never crosses itself.
            if (r < 0 || c < 0 || r >= EdgeNum || c >= EdgeNum || grid[r * EdgeNum + c] != 0)
                continue;
            if (GoStep(r, c, grid))
                return true;
        }
        // Dead end: unmark and pop this cell so the caller tries its next direction; on success
        // pathlist holds exactly the path from start to goal.
        grid[index] = 0;
        pathlist.RemoveAt(pathlist.Count - 1);
        return false;
    }

    /// <summary>
    /// 是否是下一格：还没选时必须是起点，之后必须与当前格上下左右相邻；颜色必须是答案里的下一个颜色
    /// </summary>
    public bool IsNextIndex(int index, int value)
    {
        // The colour must match the answer entry at nowvalue, the caller's position in the colour
        // sequence.
        if (_answer.Length == 0 || value != _answer[nowvalue])
            return false;
        if (nowindex < 0)
            return index == 0;
        // Adjacency is Manhattan distance 1; with EdgeNum 5, index 7 (row 1, col 2) next to
        // nowindex 2 (row 0, col 2) passes, diagonals give 2.
        int r = index / EdgeNum, c = index % EdgeNum, nr = nowindex / EdgeNum, nc = nowindex % EdgeNum;
        return Mathf.Abs(r - nr) + Mathf.Abs(c - nc) == 1;
    }

    public void AddRecord(WeakPathItem item)
    {
        records.Add(item);
    }

    public WeakPathItem GetLastRecord()
    {
        return records.Count > 0 ? records[records.Count - 1] : null;
    }

    /// <summary>
    /// 撤销最后一格，返回撤销后的当前格（没有了为 -1）
    /// </summary>
    public int RemoveLastRecord()
    {
        records.RemoveAt(records.Count - 1);
        // The index returned is that of the item now last, read through GetItemIndex.
        return records.Count > 0 ? records[records.Count - 1].GetItemIndex() : -1;
    }

    /// <summary>
    /// 完成进度：已连的格数占生成路径长度的比例
    /// </summary>
    public float GetPathProgress()
    {
        // 6 clicks on a 12-cell path gives 0.5; the result is capped at 1 and is 0 before a path
        // exists.
        return pathlist.Count > 0 ? Mathf.Min(1f, (float)records.Count / pathlist.Count) : 0f;
    }
}
