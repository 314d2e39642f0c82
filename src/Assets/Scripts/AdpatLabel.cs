/*
 * Keeps a centred label's left edge fixed while the label's width follows its text. Start records
 * the left edge, and LateUpdate acts only when the text has changed: it resizes the label and
 * moves its centre.
 */
using UnityEngine;

/// <summary>
/// 文字自适应：标签按文字长短改变宽度时，保持左边缘位置不动
/// </summary>
public class AdpatLabel : MonoBehaviour
{
    private UILabel _label;
    private float _left;
    private string _text;

    void Start()
    {
        _label = GetComponent<UILabel>();
        // Left edge assuming a centred pivot: x 0 with width 200 gives -100.
        _left = transform.localPosition.x - _label.width * 0.5f;
        _text = _label.text;
    }

    void LateUpdate()
    {
        // Skips the frame unless the text has changed since the last adjustment.
        if (_label == null || _label.text == _text)
            return;
        _text = _label.text;
        _label.overflowMethod = UILabel.Overflow.ResizeFreely;
        // ProcessText recomputes the width now, so the position below uses the new width.
        _label.ProcessText();
        Vector3 pos = transform.localPosition;
        // Centre = left + width / 2; with left -100 and a new width of 300, the label moves to x
        // 50.
        transform.localPosition = new Vector3(_left + _label.width * 0.5f, pos.y, pos.z);
    }
}
