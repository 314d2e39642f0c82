/*
 * Builds a training menu and fills its Canvas child with content for the item clicked. Start
 * creates a WeakMenue, initialises its view and wires click handlers. OnClickMenue checks the
 * user's permission for every item except the first, clears the canvas and adds a tip view. It
 * then adds either a fading intro item or a WeakCanvas set up for that index.
 */
using System;
using UnityEngine;
using PathologicalGames;

public class WeakView : BaseView {
    public static WeakView _instance;
    public WeakView()
    {
        _instance = this;
    }
    // Use this for initialization
    void Start () {
        menue = new WeakMenue();
        menue.Init(this.transform);
        InitMenueView();
        BindEntryFunction();

    }
    void BindEntryFunction()
    {
        for (int j = 0; j < menue.ParentList.Count; j++)
        {
            for (int k = 0; k < menue.ParentList[j].ChildList.Count; k++)
            {
                // Binds click handlers only for the children of the first parent group.
                if (j == 0)
                    menue.ParentList[j].ChildList[k].trans.GetComponent<ChooseMenueItem>().SetInfo(menue.ParentList[j].ChildList[k], new ChooseMenueItem.onmenueclick(OnClickMenue));
            }
        }
    }

    public override void OnClickMenue(int index)
    {
        if (index > 0)
        {
            // Builds the permission name by appending the index, so index 3 checks
            // "CtrsxlCtrsxl3".
            string p_tran = "CtrsxlCtrsxl" + index;
            if (!Globe.Constans._userinfo._MenuPermissions.Contains(p_tran))
            {
                MessageDlg.ShowMessage(Globe.Constans.ErrorPermissionsNotice);
                return;
            }
        }
        GameObject canvaspanel = this.transform.Find("Canvas").gameObject;
        NGUITools.DestroyChildren(canvaspanel.transform);

        _tiptype = Globe.TipType.tr;
        // The tip view is created while _tiptype is still tr; the reassignment below happens
        // afterwards.
        InstanceTipView(canvaspanel);
        if (index == 0)
        {
            GameObject obj = NGUITools.AddChild(canvaspanel, PathologicalGames.PoolManager.Pools["CanvasPool"].prefabs["TrainIntrouceItem_weak"].gameObject);
            // Starts the intro at alpha 0 so that the tween fades it in to 1 over 0.3 seconds.
            obj.GetComponent<UIWidget>().alpha = 0.0f;
            TweenAlpha.Begin(obj, 0.3f, 1.0f, 0.0f);
        }
        else
        {
            // Index 6 uses tip type bl, and every other non-zero index uses at.
            _tiptype = (index == 6) ? Globe.TipType.bl : Globe.TipType.at;
            GameObject obj = NGUITools.AddChild(canvaspanel, PathologicalGames.PoolManager.Pools["CanvasPool"].prefabs["WeakCanvas"].gameObject);
            WeakCanvas cav = obj.AddComponent<WeakCanvas>();
            cav.Init();
            cav.SetCanvas(index);
        }
    }
    // Update is called once per frame
    void Update () {
	
	}
}
