/*
 * Movement-training menu with four groups, each opened by a 训练提示 child, followed by the back
 * entry. ParentList therefore holds five entries, with 8, 4, 4 and 2 children. Each child is a new
 * object, so reusing the item variable never aliases entries.
 */
using UnityEngine;
//移动训练菜单
public class MoveMenue : BaseMenu
{

    public MoveMenue() : base() { }

    #region 构建菜单
    public override void InitList(Transform trans)
    {
        //移动菜单调节训练栏目添加
        MenuChooseItemInfo info = new MenuChooseItemInfo("调节训练");
        MenuChooseItemInfo item = new MenuChooseItemInfo("训练提示");
        // AddChild only appends to ChildList; it leaves the child's BaseInfo unset.
        info.AddChild(item);

        item = new MenuChooseItemInfo("标准近交叉视标");
        info.AddChild(item);

        item = new MenuChooseItemInfo("E字标");
        info.AddChild(item);

        item = new MenuChooseItemInfo("C字标");
        info.AddChild(item);

        item = new MenuChooseItemInfo("数字标");
        info.AddChild(item);


        item = new MenuChooseItemInfo("文字标");
        info.AddChild(item);

        item = new MenuChooseItemInfo("图形视力表");
        info.AddChild(item);

        item = new MenuChooseItemInfo("散光盘");
        info.AddChild(item);

        // The group is added after its children; order does not matter because ParentList holds
        // the same object.
        ParentList.Add( info);


        //单视标运动
        info = new MenuChooseItemInfo("单视标运动");
        item = new MenuChooseItemInfo("训练提示");
        info.AddChild(item);

        item = new MenuChooseItemInfo("反差光点");
        info.AddChild(item);

        item = new MenuChooseItemInfo("数字");
        info.AddChild(item);

        item = new MenuChooseItemInfo("特殊图形");
        info.AddChild(item);

        ParentList.Add(info);


        //双视标运动
        info = new MenuChooseItemInfo("双视标运动");
        item = new MenuChooseItemInfo("训练提示");
        info.AddChild(item);

        item = new MenuChooseItemInfo("E字标");
        info.AddChild(item);

        item = new MenuChooseItemInfo("字符标");
        info.AddChild(item);

        item = new MenuChooseItemInfo("汉字标");
        info.AddChild(item);

        ParentList.Add(info);


        //空间频率刺激
        info = new MenuChooseItemInfo("空间频率刺激");
        item = new MenuChooseItemInfo("训练提示"); 
        info.AddChild(item);


        // A child may repeat its group's name; the two are distinct objects.
        item = new MenuChooseItemInfo("空间频率刺激");
        info.AddChild(item);

        ParentList.Add( info);



        //返回上一层
        info = new MenuChooseItemInfo("返回上一层");
        ParentList.Add(info);
    }
    #endregion
}
