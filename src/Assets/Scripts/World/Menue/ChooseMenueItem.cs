/*
 * Binds one menu button to its MenuChooseItemInfo. SetInfo stores the info and callback and writes
 * the label. Start registers OnClickMenu, which passes info.id to the callback and, for an item
 * with a BaseInfo, highlights the clicked sibling's label and arrow while whitening the others.
 */
using UnityEngine;

/// <summary>
/// 选择菜单控制类
/// </summary>
public class ChooseMenueItem : MonoBehaviour
{

    #region 委托
    public delegate void onmenueclick(int index);
    #endregion

    #region 私有变量
    private MenuChooseItemInfo info;
    private onmenueclick menueclick;
    #endregion


    #region 设置信息
    public void SetInfo(MenuChooseItemInfo Info, onmenueclick click)
    {
        info = Info;
        menueclick = click;
        transform.Find("Label").GetComponent<UILabel>().text = Info.ButtonName;
    }
    #endregion

    #region 按下按钮事件
    //按下按钮事件
    public void OnClickMenu(GameObject obj)
    {
        if( menueclick != null)
        {
            menueclick(info.id);
        }
        if (info.BaseInfo != null)
        {
            //子菜单切换按钮选中状态的颜色
            for (int i = 0; i < info.BaseInfo.ChildList.Count; i++)
            {
                // Sibling i is highlighted when i equals the clicked object's sibling index, so
                // ChildList order must match the order of the buttons under their parent.
                int index = obj.transform.GetSiblingIndex();
                info.BaseInfo.ChildList[i].trans.Find("Label").GetComponent<UILabel>().color = (i == index) ? new Color(0.019607844f, 0.9098039f, 0.9098039f) : Color.white;
                info.BaseInfo.ChildList[i].trans.Find("arrow").GetComponent<UISprite>().color = (i == index) ? new Color(0.019607844f, 0.9098039f, 0.9098039f) : Color.white;
            }
        }
    }
    #endregion

    void Start()
    {
        //设置点击事件
        UIEventListener.Get(this.gameObject).onClick = OnClickMenu;
    }

    void Update()
    {
    }
}
