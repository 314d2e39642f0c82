/*
 * Q&A menu with one group holding two quiz children, followed by the back entry.
 */
using UnityEngine;
//问答训练菜单
public class ProblemMenue : BaseMenu
{
    public ProblemMenue():base() { }
    #region 构建菜单
    public override void InitList(Transform trans)
    {
        //基础知识回答
        MenuChooseItemInfo info = new MenuChooseItemInfo("知识问答");
        // Adding the group before its children works because ParentList holds a reference to the
        // same object.
        ParentList.Add(info);

        MenuChooseItemInfo item = new MenuChooseItemInfo("基础知识问答");
        info.AddChild(item);

        item = new MenuChooseItemInfo("视功能训练问答");
        info.AddChild(item);


        //返回上一层
        info = new MenuChooseItemInfo("返回上一层");
        ParentList.Add(info);
    }
    #endregion
}
