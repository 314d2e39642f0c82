/*
 * Scales a widget's size once, on Awake, by the screen width relative to 1920 pixels: on a
 * 960-wide screen, a 400x200 widget becomes 200x100.
 */
using UnityEngine;

/// <summary>
/// 控件自适应：按屏幕宽度（以 1920 为基准）缩放控件的宽高
/// </summary>
public class AdpatWidget : MonoBehaviour
{
    public void Awake()
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget == null)
            return;
        float fac = Screen.width / 1920f;
        widget.SetDimensions(Mathf.RoundToInt(widget.width * fac), Mathf.RoundToInt(widget.height * fac));
    }
}
