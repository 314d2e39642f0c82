/*
 * Drives one numbered cell of a path grid. SetWeakPathItem sizes the cell, shows its value and
 * wires the click handler. InstanceLine draws a black bar to a neighbouring cell as a sibling
 * object, and ClearLine removes it. ChangeWeakPathColor inverts the sprite and label colours, so
 * calling it twice restores them.
 */
using UnityEngine;

public class WeakPathItem : MonoBehaviour
{
    private Globe.Game_Type gametype;
    private int ItemIndex;
    private int ItemValue;
    public bool isChoosed = false;
    private UILabel lable;
    private Color[] colorarry2 = new Color[] { Color.blue, Color.white };
    void Start () {
       
    }
    public void SetItem(Globe.Graph_Rotation RotationAngle,float scale)
    {
        UISprite mSprite = transform.GetComponent<UISprite>();
        mSprite.width = (int)(mSprite.width * scale);
        transform.localRotation = Quaternion.Euler(0, 0, Globe.Constans.RotationArry[(int)RotationAngle]);
        mSprite.depth = 13;
    }

    public int GetItemId()
    {
        return ItemIndex;
    }
    public int GetItemIndex()
    {
        return ItemIndex;
    }
    public int GetItemValue()
    {
        return ItemValue;
    }

    private GameObject line;

    /// <summary>
    /// 画一条连到下一格的线（edgeNum 为每行格数：序号差 1 为横线，差 edgeNum 为竖线）
    /// </summary>
    public void InstanceLine(WeakPathItem next, int edgeNum)
    {
        // Only one line per cell is kept, so any earlier one is destroyed first.
        ClearLine();
        // With edgeNum 4, cells 5 and 9 differ by 4 and get a vertical bar. Cells 5 and 6 get a
        // horizontal one.
        bool vertical = Mathf.Abs(next.GetItemIndex() - ItemIndex) == edgeNum;
        Vector3 delta = next.transform.localPosition - transform.localPosition;
        // Created under the parent so its local position shares the cells' coordinate space.
        line = NGUITools.AddChild(transform.parent.gameObject);
        line.name = "line";
        UISprite sp = line.AddComponent<UISprite>();
        sp.color = Color.black;
        // Depth 12 is below the 13 that SetItem gives cell sprites, so the bar draws behind the
        // cells.
        sp.depth = 12;
        // The bar is 6 units thick and as long as the gap between cell centres, e.g. cells 80
        // apart on x give an 80 by 6 bar.
        sp.SetDimensions(vertical ? 6 : Mathf.RoundToInt(Mathf.Abs(delta.x)), vertical ? Mathf.RoundToInt(Mathf.Abs(delta.y)) : 6);
        // Centred halfway between the two cells.
        line.transform.localPosition = transform.localPosition + delta * 0.5f;
    }

    /// <summary>
    /// 去掉连到下一格的线
    /// </summary>
    public void ClearLine()
    {
        if (line != null)
            Destroy(line);
        // Cleared even though Destroy is deferred to the end of the frame, so a later call does
        // not touch the dying object.
        line = null;
    }

    public void SetWeakPathItem(int width, int index, int value  ,UIEventListener.VoidDelegate OnClick)
    {
        transform.GetComponent<UISprite>().width = width;
        lable = transform.GetComponentInChildren<UILabel>();
        lable.text = value.ToString();
        this.ItemIndex = index;
        this.ItemValue = value;
        UIEventListener.Get(this.gameObject).onClick = OnClick;
        
    }

    public void ChangeWeakPathColor()
    {
        UISprite sprite = transform.GetComponent<UISprite>();
        lable = transform.GetComponentInChildren<UILabel>();

        if (lable != null)
        {
            // The three-argument Color sets alpha to 1, so any transparency on the label or sprite
            // is replaced.
            lable.color = new Color(1 - lable.color.r, 1 - lable.color.g, 1 - lable.color.b);
        }
        sprite.color = new Color(1 - sprite.color.r, 1 - sprite.color.g, 1 - sprite.color.b);
    }

    void Update () {
		
	}
}
