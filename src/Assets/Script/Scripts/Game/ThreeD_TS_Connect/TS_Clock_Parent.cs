/*
 * Shows a clock face for a time-reading task and checks the typed answer through a callback. Init
 * must be called before the other methods, because it looks up the input and result sprite and
 * wires the confirm button. SetArrowAngel sets the hands for a new question and clears the
 * previous answer.
 */
using System;
using UnityEngine;

/// <summary>
/// 同时视5 的钟表：显示指针，输入“时:分”后点确定判断对错
/// </summary>
public class TS_Clock_Parent : MonoBehaviour
{
    private Func<string, bool> _onensure;
    private UIInput _input;
    private UISprite _result;

    public void Init(Func<string, bool> onensure)
    {
        _onensure = onensure;
        _input = transform.Find("Input").GetComponent<UIInput>();
        _result = transform.Find("result").GetComponent<UISprite>();
        UIEventListener.Get(transform.Find("EnsureBtn").gameObject).onClick = OnClickEnsure;
    }

    /// <summary>
    /// 指针角度（从 x 轴逆时针的度数）
    /// </summary>
    public void SetArrowAngel(int hourAngle, int minuteAngle)
    {
        // Rotations are about z, in degrees, taken directly from the given angles.
        transform.Find("clock/shizhen").localEulerAngles = new Vector3(0, 0, hourAngle);
        transform.Find("clock/fenzhen").localEulerAngles = new Vector3(0, 0, minuteAngle);
        _input.value = string.Empty;
        // Hides the previous result icon until the next confirm.
        _result.alpha = 0;
    }

    void OnClickEnsure(GameObject obj)
    {
        if (_onensure == null)
            return;
        // The callback judges the raw input text; this class does no parsing.
        bool right = _onensure(_input.value);
        _result.spriteName = right ? "icon_ok" : "icon_error";
        _result.alpha = 1;
    }
}
