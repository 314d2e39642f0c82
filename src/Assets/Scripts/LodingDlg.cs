/*
 * Keeps one static dialog instance, set by the constructor and by Awake, and the static Show and
 * Close work through it. Show sets the text, callback and countdown and activates the object.
 * Update counts down while active; at zero it closes and then runs the callback. Show does nothing
 * until an instance exists.
 */
using UnityEngine;

/// <summary>
/// 加载提示框：显示提示文字，超时后自动关闭
/// </summary>
public class LodingDlg : MonoBehaviour
{
    public UILabel Lab_Message;

    public delegate void OnTimeOutHandler();

    private static LodingDlg LodingDialog;

    private OnTimeOutHandler _ontimeout;
    private float _lefttime;

    public LodingDlg()
    {
        LodingDialog = this;
    }

    void Awake()
    {
        LodingDialog = this;
        NGUITools.SetActive(gameObject, false);
    }

    /// <summary>
    /// 显示加载框
    /// </summary>
    /// <param name="strMsg">提示文字</param>
    /// <param name="timeout">超时回调（可为空）</param>
    /// <param name="time">超时秒数</param>
    public static void Show(string strMsg, OnTimeOutHandler timeout, float time)
    {
        if (LodingDialog == null)
            return;
        LodingDialog.Lab_Message.text = strMsg;
        LodingDialog._ontimeout = timeout;
        LodingDialog._lefttime = time;
        NGUITools.SetActive(LodingDialog.gameObject, true);
    }

    /// <summary>
    /// 关闭加载框（未显示时什么也不做）
    /// </summary>
    public static void Close()
    {
        if (LodingDialog == null || !NGUITools.GetActive(LodingDialog.gameObject))
            return;
        // Clearing the callback means a Close before the countdown ends drops it, so the timeout
        // runs only on expiry.
        LodingDialog._ontimeout = null;
        NGUITools.SetActive(LodingDialog.gameObject, false);
    }

    void Update()
    {
        _lefttime -= Time.deltaTime;
        if (_lefttime <= 0)
        {
            // Copied first because Close clears _ontimeout; the callback runs after the dialog is
            // hidden, so it may call Show again.
            OnTimeOutHandler timeout = _ontimeout;
            Close();
            if (timeout != null)
                timeout();
        }
    }
}
