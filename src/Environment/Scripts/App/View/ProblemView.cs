/*
 * Builds a ProblemMenue and binds OnClickMenue to the children of the first parent group. A click
 * checks a permission key made from "SgkpzsZswd" plus the index plus one. It then replaces the
 * contents of ProblemCanvas/Container with an intro prefab that fades in from transparent.
 */
using UnityEngine;

public class ProblemView : BaseView
{
    void Start()
    {
        menue = new ProblemMenue();
        menue.Init(transform);
        InitMenueView();
        BindEntryFunction();
    }

    void BindEntryFunction()
    {
        for (int i = 0; i < menue.ParentList.Count; i++)
        {
            for (int j = 0; j < menue.ParentList[i].ChildList.Count; j++)
            {
                // Only group 0 is bound, so children of other groups get no SetInfo call here.
                if (i == 0)
                    menue.ParentList[i].ChildList[j].trans.GetComponent<ChooseMenueItem>().SetInfo(menue.ParentList[i].ChildList[j], OnClickMenue);
            }
        }
    }

    void Update()
    {

    }

    public override void OnClickMenue(int index)
    {
        if (index >= 0)
        {
            // The key is one-based, so index 0 checks "SgkpzsZswd1". A negative index skips the
            // check.
            int tempindex = index + 1;
            string ck2 = "SgkpzsZswd" + tempindex;
            if (!Globe.Constans._userinfo._MenuPermissions.Contains(ck2))
            {
                MessageDlg.ShowMessage(Globe.Constans.ErrorPermissionsNotice);
                return;
            }
        }
        GameObject go = transform.Find("ProblemCanvas/Container").gameObject;
        NGUITools.DestroyChildren(go.transform);
        // Only indexes 0 and 1 add content. Any other permitted index leaves the container empty
        // after clearing.
        if (index == 0)
        {
            GameObject obj = NGUITools.AddChild(go, (PathologicalGames.PoolManager.Pools["CanvasPool"].prefabs["TrainIntrouceItem_problem"]).gameObject);
            obj.GetComponent<UIWidget>().alpha = 0;
            TweenAlpha.Begin(obj, 0.3f, 1, 0);
        }
        else if (index == 1)
        {
            GameObject obj = NGUITools.AddChild(go, (PathologicalGames.PoolManager.Pools["CanvasPool"].prefabs["TrainIntrouceItem_eyetrainproblem"]).gameObject);
            obj.GetComponent<UIWidget>().alpha = 0;
            TweenAlpha.Begin(obj, 0.3f, 1, 0);
        }
    }
}
