/*
 * Guide menu with two top-level entries, about and back, and no submenus; it keeps BaseMenu's
 * button highlighting.
 */
using UnityEngine;

/// <summary>
/// 指南菜单
/// </summary>
public class GuaidMenue :BaseMenu
{
    public GuaidMenue() : base() { }
    #region 构建指南菜单
    /// <summary>
    /// 构建菜单
    /// </summary>
    /// <param name="trans"></param>
    public override void InitList(Transform trans)
    {
        MenuChooseItemInfo info = new MenuChooseItemInfo("关于");
        ParentList.Add(info);
        info = new MenuChooseItemInfo("返回上一层");
        ParentList.Add(info);
    }
    #endregion
}
