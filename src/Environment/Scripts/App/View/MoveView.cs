/*
 * Builds a MoveMenue under this object and binds every menu item to a click handler chosen by the
 * item's parent group. Each handler first checks a permission key, made from a fixed prefix plus
 * the item index, against the current user's menu permissions. It then clears the "Canvas" child
 * and either fades in an intro prefab or spawns a pooled canvas prefab with a configured component
 * attached. _tiptype is set just before each InstanceTipView call on that same canvas.
 */
using UnityEngine;
using Globe;

public class MoveView : BaseView
{
    // Use this for initialization
    void Start()
    {
        // The menu must be created and initialised before InitMenueView and BindEntryFunction run,
        // because binding reads menue.ParentList.
        menue = new MoveMenue();
        menue.Init(transform);
        InitMenueView();
        BindEntryFunction();
    }

    void BindEntryFunction()
    {
        // i is the parent group and j the child within it, and the switch on i picks the handler.
        // Group 0 binds the train handler, 1 single, 2 double and 3 space frequency. Group 4 gets
        // SetInfo with a null handler, and groups numbered above 4 get no SetInfo call at all.
        for (int i = 0; i < menue.ParentList.Count; i++)
        {
            for (int j = 0; j < menue.ParentList[i].ChildList.Count; j++)
            {
                switch (i)
                {
                    case 0:
                        menue.ParentList[i].ChildList[j].trans.GetComponent<ChooseMenueItem>().SetInfo(menue.ParentList[i].ChildList[j], OnClickTrainMenue);
                        break;
                    case 1:
                        menue.ParentList[i].ChildList[j].trans.GetComponent<ChooseMenueItem>().SetInfo(menue.ParentList[i].ChildList[j], OnClickSingleMenue);
                        break;
                    case 2:
                        menue.ParentList[i].ChildList[j].trans.GetComponent<ChooseMenueItem>().SetInfo(menue.ParentList[i].ChildList[j], OnClickDoubleMenue);
                        break;
                    case 3:
                        menue.ParentList[i].ChildList[j].trans.GetComponent<ChooseMenueItem>().SetInfo(menue.ParentList[i].ChildList[j], OnClickSpaceFrequencyMenue);
                        break;
                    case 4:
                        menue.ParentList[i].ChildList[j].trans.GetComponent<ChooseMenueItem>().SetInfo(menue.ParentList[i].ChildList[j], null);
                        break;
                }
            }
        }
    }

    void OnClickTrainMenue(int index)
    {
        // Index 0 skips the check. For any higher index the key is the prefix plus the decimal
        // index, so index 3 checks "TjxlSb3". A missing key shows the notice and returns before
        // the canvas is touched, leaving the current content in place.
        if (index > 0)
        {
            string ck2 = "TjxlSb" + index;
            if (!Constans._userinfo._MenuPermissions.Contains(ck2))
            {
                MessageDlg.ShowMessage(Constans.ErrorPermissionsNotice);
                return;
            }
        }
        // Existing children are destroyed before new content is added, so only one page is shown
        // under Canvas at a time.
        GameObject go = transform.Find("Canvas").gameObject;
        NGUITools.DestroyChildren(go.transform);
        if (index != 0)
        {
            _tiptype = TipType.tj;
            InstanceTipView(go);
            // The prefab comes from the "CanvasPool" pool and becomes a child of Canvas.
            // TrainCanvas is added at runtime, and fullcanvas is assigned before Init and
            // SetCanvas(index) are called.
            GameObject obj = NGUITools.AddChild(go, (PathologicalGames.PoolManager.Pools["CanvasPool"].prefabs["TrainCanvas"]).gameObject);
            TrainCanvas canvas = obj.AddComponent<TrainCanvas>();
            canvas.fullcanvas = transform.Find("FullScreenCanvas").GetComponent<FullScreenCanvas>();
            canvas.Init();
            canvas.SetCanvas(index);
        }
        else
        {
            GameObject obj = NGUITools.AddChild(go, (PathologicalGames.PoolManager.Pools["CanvasPool"].prefabs["TrainIntrouceItem"]).gameObject);
            // The intro starts fully transparent and TweenAlpha raises its alpha to 1 over 0.3
            // seconds.
            obj.GetComponent<UIWidget>().alpha = 0;
            TweenAlpha.Begin(obj, 0.3f, 1, 0);
        }
    }

    void OnClickSingleMenue(int index)
    {
        if (index > 0)
        {
            // Same check as the train handler but with the "YqydxlDsb" prefix, so index 2 checks
            // "YqydxlDsb2".
            string ck2 = "YqydxlDsb" + index;
            if (!Constans._userinfo._MenuPermissions.Contains(ck2))
            {
                MessageDlg.ShowMessage(Constans.ErrorPermissionsNotice);
                return;
            }
        }
        GameObject go = transform.Find("Canvas").gameObject;
        NGUITools.DestroyChildren(go.transform);
        // Index 0 shows the TrainIntrouceItem_move intro. Other indexes reuse the TrainCanvas
        // prefab but attach MoveCanvas instead.
        if (index == 0)
        {
            GameObject obj = NGUITools.AddChild(go, (PathologicalGames.PoolManager.Pools["CanvasPool"].prefabs["TrainIntrouceItem_move"]).gameObject);
            obj.GetComponent<UIWidget>().alpha = 0;
            TweenAlpha.Begin(obj, 0.3f, 1, 0);
        }
        else
        {
            _tiptype = TipType.move;
            InstanceTipView(go);
            GameObject obj = NGUITools.AddChild(go, (PathologicalGames.PoolManager.Pools["CanvasPool"].prefabs["TrainCanvas"]).gameObject);
            MoveCanvas canvas = obj.AddComponent<MoveCanvas>();
            // Container and SettingItem are looked up inside the new instance. If the prefab lacks
            // SettingItem, Find returns null and the GetComponent call throws.
            canvas.Container = obj.transform.Find("Container");
            canvas.settingitem = obj.transform.Find("SettingItem").GetComponent<SettingItem>();
            canvas.fullcanvas = transform.Find("FullScreenCanvas").GetComponent<FullScreenCanvas>();
            canvas.SetSingleMoveCanvas(index);
        }
    }

    void OnClickDoubleMenue(int index)
    {
        if (index > 0)
        {
            // Mirrors the single handler except for the "YqydxlSsb" prefix and the
            // SetDoubleMoveCanvas call.
            string ck2 = "YqydxlSsb" + index;
            if (!Constans._userinfo._MenuPermissions.Contains(ck2))
            {
                MessageDlg.ShowMessage(Constans.ErrorPermissionsNotice);
                return;
            }
        }
        GameObject go = transform.Find("Canvas").gameObject;
        NGUITools.DestroyChildren(go.transform);
        if (index == 0)
        {
            GameObject obj = NGUITools.AddChild(go, (PathologicalGames.PoolManager.Pools["CanvasPool"].prefabs["TrainIntrouceItem_move"]).gameObject);
            obj.GetComponent<UIWidget>().alpha = 0;
            TweenAlpha.Begin(obj, 0.3f, 1, 0);
        }
        else
        {
            _tiptype = TipType.move;
            InstanceTipView(go);
            GameObject obj = NGUITools.AddChild(go, (PathologicalGames.PoolManager.Pools["CanvasPool"].prefabs["TrainCanvas"]).gameObject);
            MoveCanvas canvas = obj.AddComponent<MoveCanvas>();
            canvas.Container = obj.transform.Find("Container");
            canvas.settingitem = obj.transform.Find("SettingItem").GetComponent<SettingItem>();
            canvas.fullcanvas = transform.Find("FullScreenCanvas").GetComponent<FullScreenCanvas>();
            canvas.SetDoubleMoveCanvas(index);
        }
    }

    void OnClickSpaceFrequencyMenue(int index)
    {
        GameObject go = transform.Find("Canvas").gameObject;
        // Index 0 skips the permission check, clears the canvas, sets the tip and calls
        // ClickTipBtn(null). Any other index checks the single key "CtrsxlCtrsxl6" whatever the
        // index is, and always configures canvas 6.
        if (index == 0)
        {
            NGUITools.DestroyChildren(go.transform);
            _tiptype = TipType.pl;
            InstanceTipView(go);
            ClickTipBtn(null);
        }
        else
        {
            string ck2 = "CtrsxlCtrsxl" + 6;
            if (!Constans._userinfo._MenuPermissions.Contains(ck2))
            {
                MessageDlg.ShowMessage(Constans.ErrorPermissionsNotice);
                return;
            }
            // Clearing happens only after the check passes, so on denial the previous content
            // stays visible.
            NGUITools.DestroyChildren(go.transform);
            _tiptype = TipType.pl;
            InstanceTipView(go);
            GameObject obj = NGUITools.AddChild(go, (PathologicalGames.PoolManager.Pools["CanvasPool"].prefabs["WeakCanvas"]).gameObject);
            WeakCanvas canvas = obj.AddComponent<WeakCanvas>();
            // When invoked, the callback re-runs this handler with the same captured index, which
            // clears Canvas and builds a fresh WeakCanvas.
            canvas.RestCallback = () => { OnClickSpaceFrequencyMenue(index); };
            canvas.Init();
            canvas.SetCanvas(6);
        }
    }

    void Update()
    {

    }
}
