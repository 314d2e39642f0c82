/*
 * Game menu with five top-level entries and no submenus; the last entry is the back entry. The
 * empty ParentClickOverCallBack override leaves a button's sprite and label color unchanged when
 * its animation ends, unlike BaseMenu.
 */
using UnityEngine;

/// <summary>
/// 菜单设置 
/// </summary>
public class GameMenue : BaseMenu
{
    public GameMenue() : base() {}
    #region 构建游戏菜单
    /// <summary>
    /// 构建菜单
    /// </summary>
    /// <param name="trans"></param>
    public override void InitList(Transform trans)
    {
        MenuChooseItemInfo info = new MenuChooseItemInfo("观察训练");
        ParentList.Add(info);

        info = new MenuChooseItemInfo("记忆训练");
        ParentList.Add(info);

        info = new MenuChooseItemInfo("数字训练");
        ParentList.Add(info);

        info = new MenuChooseItemInfo("博弈训练");
        ParentList.Add(info);

        info = new MenuChooseItemInfo("返回上一层");
        ParentList.Add(info);
    }
    #endregion

    #region 重载显示设置
    /// <summary>
    /// 重载方法
    /// </summary>
    /// <param name="trans"></param>
    /// <param name="tweentarget"></param>
    public override void ParentClickOverCallBack(Transform trans, GameObject tweentarget)
    {
    }
    #endregion

}
