/*
 * Sets up one clickable grid square: it sizes the square and colours it with one of two shades. It
 * draws the Graph sprite at half size, rotated by the given angle, or hides it, and remembers the
 * index for GetItemIndex.
 */
using UnityEngine;

/// <summary>
/// 精细视力训练2 的格子：棋盘底色上画一个转了角度的 C 字标
/// </summary>
public class WeakFindItem : MonoBehaviour
{
    private static readonly Color[] colorarry = new Color[] { Color.white, new Color(0.85f, 0.85f, 0.85f) };

    private int _index;

    public void SetFindItem(int width, bool visible, int colorIndex, int index, int rotation, UIEventListener.VoidDelegate onClick)
    {
        _index = index;
        UISprite bg = GetComponent<UISprite>();
        bg.SetDimensions(width, width);
        // colorIndex must be 0 or 1.
        bg.color = colorarry[colorIndex];
        Transform graph = transform.Find("Graph");
        graph.GetComponent<UISprite>().SetDimensions(width / 2, width / 2);
        graph.localRotation = Quaternion.Euler(new Vector3(0, 0, rotation));
        graph.gameObject.SetActive(visible);
        NGUITools.AddWidgetCollider(gameObject);
        // Assigning onClick replaces any earlier handler, so repeated setup leaves only one.
        UIEventListener.Get(gameObject).onClick = onClick;
    }

    public int GetItemIndex()
    {
        return _index;
    }
}
