/*
 * Sizes and colours one number cell, shows or hides its number on the Label child and adds a
 * collider; GetNumber returns the number even while it is hidden.
 */
using UnityEngine;

/// <summary>
/// 精细视力训练1 的数字格（六边形）
/// </summary>
public class WeakNumberItem : MonoBehaviour
{
    //两种格子底色
    private static readonly Color[] colorarry = new Color[] { new Color(0.85f, 0.93f, 1f), new Color(1f, 0.9f, 0.7f) };

    private int _number;

    public void SetNumberItem(int width, int labelSize, int colorIndex, int number, bool showText)
    {
        _number = number;
        UISprite sprite = GetComponent<UISprite>();
        sprite.SetDimensions(width, width);
        // The modulo lets any non-negative colorIndex pick one of the two colours, e.g. 3 gives
        // the second.
        sprite.color = colorarry[colorIndex % colorarry.Length];
        UILabel label = transform.Find("Label").GetComponent<UILabel>();
        label.fontSize = labelSize;
        label.text = showText ? number.ToString() : string.Empty;
        NGUITools.AddWidgetCollider(gameObject);
    }

    public int GetNumber()
    {
        return _number;
    }
}
