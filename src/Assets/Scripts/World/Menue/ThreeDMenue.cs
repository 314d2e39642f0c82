/*
 * 3D training menu with five ParentList entries: a notes group with one child, the
 * simultaneous-vision, fusion and stereo groups with 9, 2 and 3 numbered children, and the back
 * entry.
 */
using UnityEngine;
//三维立体训练菜单
public class ThreeDMenue : BaseMenu
{

    public ThreeDMenue() : base() { }
    #region 构建菜单
    public override void InitList(Transform trans)
    {
        //开始上菜单数据
        MenuChooseItemInfo info = new MenuChooseItemInfo("训练须知");
        //开始上子菜单数据
        MenuChooseItemInfo item = new MenuChooseItemInfo("训练说明");
        info.AddChild(item);

        ParentList.Add(info);


        //同时视训练
        info = new MenuChooseItemInfo("三级视功能-同时视");

        // Children are numbered in insertion order, which is also their ChildList order.
        item = new MenuChooseItemInfo("同时视1");
        info.AddChild(item);

        item = new MenuChooseItemInfo("同时视2");
        info.AddChild(item);

        item = new MenuChooseItemInfo("同时视3");
        info.AddChild(item);

        item = new MenuChooseItemInfo("同时视4");
        info.AddChild(item);

        item = new MenuChooseItemInfo("同时视5");
        info.AddChild(item);

        item = new MenuChooseItemInfo("同时视6");
        info.AddChild(item);

        item = new MenuChooseItemInfo("同时视7");
        info.AddChild(item);

        item = new MenuChooseItemInfo("同时视8");
        info.AddChild(item);

        item = new MenuChooseItemInfo("同时视9");
        info.AddChild(item);

        ParentList.Add(info);


        //融合视训练
        info = new MenuChooseItemInfo("三级视功能-融合视");

        item = new MenuChooseItemInfo("融合视1");
        info.AddChild(item);

        item = new MenuChooseItemInfo("融合视2");
        info.AddChild(item);

        ParentList.Add(info);


        //立体视训练
        info = new MenuChooseItemInfo("三级视功能-立体视");

        item = new MenuChooseItemInfo("立体视1");
        info.AddChild(item);

        item = new MenuChooseItemInfo("立体视2");
        info.AddChild(item);

        item = new MenuChooseItemInfo("立体视3");
        info.AddChild(item);

        ParentList.Add(info);

        info = new MenuChooseItemInfo("返回上一层");
        ParentList.Add(info);
    }
    #endregion

}
