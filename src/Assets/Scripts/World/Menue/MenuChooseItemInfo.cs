using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 菜单信息类
/// </summary>
public class MenuChooseItemInfo
{
    #region 公共变量
    /// <summary>
    /// 菜单回调
    /// </summary>
    public UIEventListener.VoidDelegate OnChooseListen;

    /// <summary>
    /// 菜单的显示文字
    /// </summary>
    public string ButtonName = string.Empty;

    /// <summary>
    /// 菜单的变换控制
    /// </summary>
    public Transform trans;

    /// <summary>
    /// 菜单的子菜单信息
    /// </summary>
    public List<MenuChooseItemInfo> ChildList = new List<MenuChooseItemInfo>();

    /// <summary>
    /// 子菜单的菜单信息
    /// </summary>
    public MenuChooseItemInfo BaseInfo;

    /// <summary>
    /// No constructor sets id, trans or BaseInfo; they stay 0 or null until assigned.
    /// </summary>
    public int id;
    #endregion

    #region 构造方法
    public MenuChooseItemInfo(string Name, UIEventListener.VoidDelegate listen)
    {
        this.ButtonName = Name;
        this.OnChooseListen = listen;
    }

    public MenuChooseItemInfo(string Name)
    {
        this.ButtonName = Name;
    }
    #endregion

    #region 添加二级菜单
    /// <summary>
    /// 添加二级菜单
    /// </summary>
    /// <param name="info"></param>
    public void AddChild(MenuChooseItemInfo info)
    {
        // Only appends. The child's BaseInfo is not set here, so ChooseMenueItem skips child
        // highlighting unless it is assigned elsewhere.
        this.ChildList.Add(info);
    }
    #endregion
}
