/*
 * Same two entries as the guide menu, about and back, with no submenus.
 */
using UnityEngine;
//训练指南菜单（暂时没有）
public class TrainMenue : BaseMenu
{

    public TrainMenue():base(){}
    #region 构建菜单
    public override void InitList(Transform trans)
    {
        MenuChooseItemInfo info = new MenuChooseItemInfo("关于");
        ParentList.Add(info);
        info = new MenuChooseItemInfo("返回上一层");
        ParentList.Add(info);
    }
    #endregion
}
