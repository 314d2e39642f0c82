/*
 * Stacks the active children top to bottom at x 0, each below the previous one's height plus
 * spacing. Setting repositionNow makes the next Update do it.
 */
using UnityEngine;

/// <summary>
/// 设置面板的竖排网格：子项按各自的高度从上往下依次排开，GridHeight 是排完后的总高度
/// </summary>
public class UIRelativeGrid : MonoBehaviour
{
    public int spacing = 10;
    public int defaultHeight = 60;     //子项没有控件时的高度
    public bool repositionNow;
    public int GridHeight;

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    public void Reposition()
    {
        int y = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf)
                continue;
            UIWidget widget = child.GetComponent<UIWidget>();
            int height = widget != null ? widget.height : defaultHeight;
            child.localPosition = new Vector3(0f, -y, child.localPosition.z);
            // Spacing follows every child, the last included: two 60-high children with spacing 10
            // give positions 0 and -70 and GridHeight 140.
            y += height + spacing;
        }
        GridHeight = y;
    }
}
