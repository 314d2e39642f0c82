/*
 * Base for the menus. Init clears ParentList, finds MenueView/Table and lets the subclass fill
 * ParentList through InitList; clearing first keeps a repeated Init from duplicating entries.
 * ParentClickOverCallBack shows a parent button as selected (sprite btns, highlight label color)
 * while tweentarget is active, and as normal otherwise. InitParentObj returns every parent button
 * to normal, so each entry's trans must already be assigned.
 */
using UnityEngine;
using System.Collections.Generic;

//菜单基类
public class BaseMenu
{

    public Transform Table;

    public List<MenuChooseItemInfo> ParentList = new List<MenuChooseItemInfo>();

    public BaseMenu() { }

    #region 初始化菜单列表
    /// <summary>
    /// 初始化菜单列表
    /// </summary>
    public void Init(Transform transform)
    {
        ParentList.Clear();
        Table = transform.Find("MenueView/Table");
        InitList(transform);
    }

    public virtual void InitList(Transform trans) { }
    #endregion

    #region 菜单按钮的动画播放结束回调
    /// <summary>
    /// 动画播放完回调
    /// </summary>
    /// <param name="trans"></param>
    /// <param name="tweentarget"></param>
    public virtual void ParentClickOverCallBack(Transform trans, GameObject tweentarget)
    {
        trans.GetComponent<UISprite>().spriteName = tweentarget.activeSelf ? "btns" : "btn";
        trans.Find("Label").GetComponent<UILabel>().color = tweentarget.activeSelf ? new Color(0.019607844f, 0.9098039f, 0.9098039f) : Color.white;

    }
    #endregion

    #region 菜单按钮初始化
    /// <summary>
    /// 初始化菜单
    /// </summary>
    public void InitParentObj()
    {

        for (int i = 0; i < ParentList.Count; i++)
        {
            int index = ParentList[i].trans.GetSiblingIndex();
            Debug.Log("nowindex:"+ index);
            ParentList[i].trans.GetComponent<UISprite>().spriteName = "btn";
            ParentList[i].trans.Find("Label").GetComponent<UILabel>().color = Color.white;
        }
    }
    #endregion

}
