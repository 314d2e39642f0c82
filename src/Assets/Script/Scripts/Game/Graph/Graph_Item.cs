using UnityEngine;

public class Graph_Item : MonoBehaviour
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
    public int GetItemValue()
    {
        return ItemValue;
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
            lable.color = new Color(1 - lable.color.r, 1 - lable.color.g, 1 - lable.color.b);
        }
        sprite.color = new Color(1 - sprite.color.r, 1 - sprite.color.g, 1 - sprite.color.b);
    }

    void Update () {
		
	}
}
