/*
 * Builds the 3D module's menu at Start and then attaches a handler to every child item of the
 * first four parent groups, chosen by group index: 0 intro, 1 TS, 2 RH and 3 LT. Other groups get
 * no handler. The TS, LT and RH handlers follow one pattern. For a child index of zero or more,
 * they require a permission string in the user's menu permissions and otherwise show a notice and
 * stop. They then add a "3DCanvas" prefab under FullCanvas, attach the matching canvas component,
 * call Init and SetCanvas(index), set _tiptype and add a fading-in tip button. The intro handler
 * instead adds an item under Canvas.
 */
using System;
using UnityEngine;

/// <summary>
/// 三级菜单训练视图（3D 模块）。
/// 菜单由 ThreeDMenue 生成，子菜单入口打开 TS / LT / RH 子画布，
/// 进入带序号的子项前先校验菜单权限。
/// </summary>
public class ThreeDTrainView : BaseView
{
    public ThreeDTrainView()
    {
    }

	// Use this for initialization
	void Start ()
    {
        // ThreeDMenue must be initialized before InitMenueView and BindEntryFunction, because the
        // binding reads menue.ParentList.
        menue = new ThreeDMenue();
        menue.Init(transform);
        InitMenueView();
        BindEntryFunction();
    }

    /// <summary>给菜单项绑定入口。</summary>
    private void BindEntryFunction()
    {
        for (int i = 0; i < menue.ParentList.Count; i++)
        {
            for (int j = 0; j < menue.ParentList[i].ChildList.Count; j++)
            {
                // The group order is 1 TS, 2 RH and 3 LT, so RH comes before LT here.
                switch (i)
                {
                    case 0://介绍
                        // SetInfo receives the item's data and the callback. Each callback takes
                        // an int index, and the handlers below treat -1 as a title click.
                        menue.ParentList[i].ChildList[j].trans.GetComponent<ChooseMenueItem>().SetInfo(menue.ParentList[i].ChildList[j], OnInitIntroduce);
                        break;
                    case 1:
                        menue.ParentList[i].ChildList[j].trans.GetComponent<ChooseMenueItem>().SetInfo(menue.ParentList[i].ChildList[j], OnClickTSMenue);
                        break;
                    case 2:
                        menue.ParentList[i].ChildList[j].trans.GetComponent<ChooseMenueItem>().SetInfo(menue.ParentList[i].ChildList[j], OnClickRHMenue);
                        break;
                    case 3:
                        menue.ParentList[i].ChildList[j].trans.GetComponent<ChooseMenueItem>().SetInfo(menue.ParentList[i].ChildList[j], OnClickLTMenue);
                        break;
                    default:
                        break;
                }
            }
        }
    }

    private void OnInitIntroduce(int index)
    {
        // The index is not used here. Each click adds another intro item under Canvas, which
        // starts transparent and fades in over 0.3s.
        GameObject fullcanvas = transform.Find("Canvas").gameObject;
        GameObject go = NGUITools.AddChild(fullcanvas, PathologicalGames.PoolManager.Pools["CanvasPool"].prefabs["TrainIntrouceItem_threeD"].gameObject);
        go.GetComponent<UIWidget>().alpha = 0;
        TweenAlpha.Begin(go, 0.3f, 1);
        go.GetComponent<UIAnchor>().enabled = true;
    }

    /// <summary>打开 TS 子菜单画布。</summary>
    /// <param name="index">-1:点标题；&gt;=0:子项下标（需要权限 SjsgnxlTss{index+1}）</param>
    private void OnClickTSMenue(int index)
    {
        if (index >= 0)
        {
            // For example, index 0 requires "SjsgnxlTss1" and index 2 requires "SjsgnxlTss3". A
            // title click (-1) skips the check.
            string permissionName = "SjsgnxlTss" + (index + 1);
            if (!Globe.Constans._userinfo._MenuPermissions.Contains(permissionName))
            {
                MessageDlg.ShowMessage(Globe.Constans.ErrorPermissionsNotice);
                return;
            }
        }
        GameObject fullcanvas = transform.Find("FullCanvas").gameObject;
        GameObject subcanvas = NGUITools.AddChild(fullcanvas, PathologicalGames.PoolManager.Pools["CanvasPool"].prefabs["3DCanvas"].gameObject);
        ThreeD_TS_Canvas canvas = subcanvas.AddComponent<ThreeD_TS_Canvas>();
        canvas.Init();
        // The tip type is offset from ts1 by the index, so index 2 gives ts1 + 2. TS sets this and
        // adds the tip button before SetCanvas, while LT and RH call SetCanvas first.
        _tiptype = Globe.TipType.ts1 + index;

        InstanceTipView(subcanvas);
        canvas.SetCanvas(index);
    }

    /// <summary>打开 LT 子菜单画布。</summary>
    /// <param name="index">-1:点标题；&gt;=0:子项下标（需要权限 SjsgnxlLts{index+1}）</param>
    private void OnClickLTMenue(int index)
    {
        if (index >= 0)
        {
            string permissionName = "SjsgnxlLts" + (index + 1);
            if (!Globe.Constans._userinfo._MenuPermissions.Contains(permissionName))
            {
                MessageDlg.ShowMessage(Globe.Constans.ErrorPermissionsNotice);
                return;
            }
        }
        GameObject fullcanvas = transform.Find("FullCanvas").gameObject;
        GameObject subcanvas = NGUITools.AddChild(fullcanvas, PathologicalGames.PoolManager.Pools["CanvasPool"].prefabs["3DCanvas"].gameObject);
        ThreeD_LT_Canvas canvas = subcanvas.AddComponent<ThreeD_LT_Canvas>();
        canvas.Init();
        canvas.SetCanvas(index);
        _tiptype = Globe.TipType.lt1 + index;

        InstanceTipView(subcanvas);
    }

    /// <summary>打开 RH 子菜单画布。</summary>
    /// <param name="index">-1:点标题；&gt;=0:子项下标（需要权限 SjsgnxlRhs{index+1}）</param>
    private void OnClickRHMenue(int index)
    {
        if (index >= 0)
        {
            string permissionName = "SjsgnxlRhs" + (index + 1);
            if (!Globe.Constans._userinfo._MenuPermissions.Contains(permissionName))
            {
                MessageDlg.ShowMessage(Globe.Constans.ErrorPermissionsNotice);
                return;
            }
        }

        GameObject fullcanvas = transform.Find("FullCanvas").gameObject;
        GameObject subcanvas = NGUITools.AddChild(fullcanvas, PathologicalGames.PoolManager.Pools["CanvasPool"].prefabs["3DCanvas"].gameObject);
        ThreeD_RH_Canvas canvas = subcanvas.AddComponent<ThreeD_RH_Canvas>();
        canvas.Init();
        canvas.SetCanvas(index);
        _tiptype = Globe.TipType.rh1 + index;

        InstanceTipView(subcanvas);
    }

    /// <summary>在子画布上实例化提示按钮并淡入。</summary>
    public override void InstanceTipView(GameObject canvas)
    {
        // The tip button comes from the Graph_Group1 pool. Its clicks go to ClickTipBtn, and its
        // sprite fades in from alpha 0 over 0.3s.
        GameObject go = NGUITools.AddChild(canvas, PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["Tipbtn_item"].gameObject);
        go.GetComponent<UISprite>().spriteName = "guaidBtn2";
        UIEventListener.Get(go).onClick = ClickTipBtn;
        go.GetComponent<UISprite>().alpha = 0;
        TweenAlpha.Begin(go, 0.3f, 1f);
    }

	// Update is called once per frame
	void Update ()
    {

    }
}
