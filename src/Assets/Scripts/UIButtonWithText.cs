/*
 * Extends UIButton so its label turns pressedColor while pressed and returns to the colour it had
 * at Awake; if unassigned, the label is found in the children.
 */
using UnityEngine;

/// <summary>
/// 带文字的按钮：按下时文字跟着变色
/// </summary>
public class UIButtonWithText : UIButton
{
    public UILabel label;
    public Color pressedColor = new Color(0.019607844f, 0.9098039f, 0.9098039f);

    private Color _normalColor;

    void Awake()
    {
        if (label == null)
            label = GetComponentInChildren<UILabel>();
        if (label != null)
            _normalColor = label.color;
    }

    void OnPress(bool isPressed)
    {
        // When disabled the colour stays unchanged.
        if (label != null && enabled)
            label.color = isPressed ? pressedColor : _normalColor;
    }
}
