/*
 * Amblyopia menu with one fine-vision group, holding a tips child followed by five numbered
 * exercises in ChildList order, and then the back entry.
 */
using UnityEngine;
//弱视训练菜单
public class WeakMenue : BaseMenu
{

    public WeakMenue():base(){}
    #region 构建菜单
    public override void InitList(Transform trans)
    {
        MenuChooseItemInfo info = new MenuChooseItemInfo("精细训练");

        MenuChooseItemInfo item = new MenuChooseItemInfo("训练提示");
        info.AddChild(item);

        item = new MenuChooseItemInfo("精细视力训练1");
        info.AddChild(item);

        item = new MenuChooseItemInfo("精细视力训练2");
        info.AddChild(item);

        item = new MenuChooseItemInfo("精细视力训练3");
        info.AddChild(item);

        item = new MenuChooseItemInfo("精细视力训练4");
        info.AddChild(item);

        item = new MenuChooseItemInfo("精细视力训练5");
        info.AddChild(item);

        ParentList.Add(info);

        info = new MenuChooseItemInfo("返回上一层");
        ParentList.Add(info);
    }
    #endregion
}
