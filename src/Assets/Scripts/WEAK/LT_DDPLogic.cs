/*
 * Runs a match-three board kept as a flat array of tile types, read row by row, where 0 means
 * empty and HasMove expects kinds 1 to 3. Init must come first: it keeps the caller's array,
 * counts the starting tiles for progress and maps the child LT_DDPItem views by index. OnClickItem
 * either selects a tile, or, for a neighbour of the selection, swaps the two and clears runs found
 * by the config's FindHSame and FindVSame. It then calls success when no tile remains, or failed
 * when HasMove finds no move left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 立体视2 对对碰：先点一个图案，再点它上下左右相邻的格子交换（相邻是空格就移过去）；交换后同一行或同一列有三个及以上
/// 相同图案连在一起就消掉，两个图案交换后消不掉就换回来。全部消完为成功，再也连不成三个的为失败。
/// </summary>
public class LT_DDPLogic : MonoBehaviour
{
    public delegate void OnResult();

    private LT_DDP_Config _config;
    private int[] _cells;
    private int _total;
    private OnResult _success;
    private OnResult _failed;
    private Action<bool> _onclick;
    private readonly Dictionary<int, LT_DDPItem> _items = new Dictionary<int, LT_DDPItem>();
    private int _chosen = -1;

    public void Init(LT_DDP_Config config, int[] cells, OnResult success, OnResult failed, Action<bool> onclick)
    {
        _config = config;
        // The array is kept by reference, so the caller sees every change.
        _cells = cells;
        _success = success;
        _failed = failed;
        _onclick = onclick;
        _total = 0;
        // _total is the starting tile count and the base for GetProgress.
        for (int i = 0; i < cells.Length; i++)
        {
            if (cells[i] != 0)
                _total++;
        }
        _items.Clear();
        foreach (LT_DDPItem item in GetComponentsInChildren<LT_DDPItem>())
            _items[item.Index] = item;
        _chosen = -1;
    }

    public void OnClickItem(GameObject obj)
    {
        LT_DDPItem item = obj.GetComponent<LT_DDPItem>();
        if (item == null)
            return;
        int index = item.Index;
        // A click that is not next to the selection reselects: a tile becomes selected, and an
        // empty cell clears the selection.
        if (_chosen < 0 || !IsNeighbour(_chosen, index))
        {
            Choose(_cells[index] != 0 ? index : -1);
            return;
        }
        int from = _chosen;
        Choose(-1);
        Swap(from, index);
        // Both ends are checked; a cell in runs of both directions appears twice, which only sets
        // it to 0 again.
        List<int> matched = Matches(from);
        matched.AddRange(Matches(index));
        bool right = matched.Count > 0;
        if (right)
        {
            foreach (int i in matched)
                SetCell(i, 0);
        }
        else if (_cells[from] != 0 && _cells[index] != 0)
        {
            Swap(from, index);
        }
        if (_onclick != null)
            _onclick(right);

        if (Remain() == 0)
        {
            if (_success != null)
                _success();
        }
        else if (!HasMove())
        {
            if (_failed != null)
                _failed();
        }
    }

    /// <summary>
    /// 已消掉的比例
    /// </summary>
    public float GetProgress()
    {
        // E.g. 12 starting tiles with 3 left gives 1 − 3/12 = 0.75; a board with no starting tiles
        // stays at 0.
        return _total > 0 ? 1f - (float)Remain() / _total : 0f;
    }

    private void Choose(int index)
    {
        if (_chosen >= 0)
            _items[_chosen].GetComponent<UISprite>().color = Color.white;
        _chosen = index;
        if (_chosen >= 0)
            _items[_chosen].GetComponent<UISprite>().color = new Color(1f, 1f, 0.5f);
    }

    private bool IsNeighbour(int a, int b)
    {
        int w = _config.Horizontal_Numbers;
        // The same-row test stops wrapping: with width 5, cells 4 and 5 differ by 1 but lie in
        // rows 0 and 1, so they are not neighbours; a difference of w is the cell directly above
        // or below.
        return (a / w == b / w && Mathf.Abs(a - b) == 1) || Mathf.Abs(a - b) == w;
    }

    private void SetCell(int index, int type)
    {
        _cells[index] = type;
        // Every index touched needs an LT_DDPItem child with that Index, or the dictionary lookup
        // throws.
        _items[index].Type = type;
    }

    private void Swap(int a, int b)
    {
        int t = _cells[a];
        SetCell(a, _cells[b]);
        SetCell(b, t);
    }

    /// <summary>
    /// index 所在行、列里与它连在一起的相同图案（三个及以上）
    /// </summary>
    private List<int> Matches(int index)
    {
        List<int> result = new List<int>();
        if (_cells[index] == 0)
            return result;
        // Runs shorter than three are ignored, and an empty cell never matches.
        List<int> h = _config.FindHSame(index, _cells);
        List<int> v = _config.FindVSame(index, _cells);
        if (h.Count >= 3)
            result.AddRange(h);
        if (v.Count >= 3)
            result.AddRange(v);
        return result;
    }

    private int Remain()
    {
        int n = 0;
        for (int i = 0; i < _cells.Length; i++)
        {
            if (_cells[i] != 0)
                n++;
        }
        return n;
    }

    /// <summary>
    /// 是否还能消掉图案：有空格时同一图案还剩三个及以上就能移到一起，否则看有没有一次交换能消掉
    /// </summary>
    private bool HasMove()
    {
        int[] count = new int[4];
        foreach (int c in _cells)
            count[c]++;
        // Any empty cell plus three tiles of one kind counts as a move left, without trying any
        // swaps.
        if (count[0] > 0 && (count[1] >= 3 || count[2] >= 3 || count[3] >= 3))
            return true;
        int w = _config.Horizontal_Numbers;
        for (int a = 0; a < _cells.Length; a++)
        {
            // Only the right and down neighbours are tried, which covers every adjacent pair once;
            // IsNeighbour drops a right step that wraps into the next row.
            foreach (int b in new int[] { a + 1, a + w })
            {
                // Equal types are skipped; pairs that include an empty cell are still tried.
                if (b >= _cells.Length || !IsNeighbour(a, b) || _cells[a] == _cells[b])
                    continue;
                // The array is swapped directly, not through SetCell, so the items' shown types
                // stay unchanged; both cells are restored before any return.
                int ta = _cells[a], tb = _cells[b];
                _cells[a] = tb;
                _cells[b] = ta;
                bool found = Matches(a).Count > 0 || Matches(b).Count > 0;
                _cells[a] = ta;
                _cells[b] = tb;
                if (found)
                    return true;
            }
        }
        return false;
    }
}
