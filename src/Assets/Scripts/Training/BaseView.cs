/*
 * Base MonoBehaviour for training screens: it builds the pooled menu, wires the top bar buttons,
 * shows the user name, creates a fading tip button and inserts a change-password label next to the
 * quit button at runtime. InitMenueView builds the menu and then calls InitTopView. InitTopView
 * binds the buttons and starts a coroutine that waits until the quit button's anchor is missing or
 * disabled, giving up after about half a second, and only then adds the password label. Subclasses
 * override Init, Close, OnClickMenue and InstanceTipView.
 */
using System;
using System.Collections;
using Globe;
using UnityEngine;

public class BaseView : MonoBehaviour
{
    public BaseMenu menue;
    public Transform TopBg;
    public TipType _tiptype;

    public void InitTopView()
    {
        // The path is relative to this view; if it is missing, no top bar handlers or password
        // button are set up.
        TopBg = transform.Find("static/topbg");
        if (TopBg != null)
        {
            UIEventListener.Get(TopBg.Find("RightGroup/MinBtn").gameObject).onClick = new UIEventListener.VoidDelegate(ClickMin);
            UIEventListener.Get(TopBg.Find("RightGroup/CloseBtn").gameObject).onClick = new UIEventListener.VoidDelegate(ClickCloseApplication);
            UIEventListener.Get(TopBg.Find("LeftGroup/QuitBtn").gameObject).onClick = new UIEventListener.VoidDelegate(ClickBackToMain);

       
            UILabel UserName= TopBg.Find("LeftGroup/UserName").GetComponent<UILabel>();
            if(UserName!=null)
            {
                UserName.text = Constans._userinfo._name;
            }

            // The password label is added later because its position is computed from the quit
            // button's local position, which an active UIAnchor may still be changing.
            StartCoroutine(AddEditPasswordBtnWhenReady());
        }
    }

    private IEnumerator AddEditPasswordBtnWhenReady()
    {
        float wait = 0f;
        // wait accumulates frame time, so the loop ends after roughly 0.5 seconds even if the
        // anchor stays enabled, and the label is added anyway.
        while (wait < 0.5f)
        {
            Transform leftGroup = TopBg != null ? TopBg.Find("LeftGroup") : null;
            Transform quit = leftGroup != null ? leftGroup.Find("QuitBtn") : null;
            UIAnchor anchor = quit != null ? quit.GetComponent<UIAnchor>() : null;
            if (quit != null && (anchor == null || !anchor.enabled))
            {
                break;
            }
            wait += Time.deltaTime;
            yield return null;
        }
        AddEditPasswordBtn();
    }

    private void AddEditPasswordBtn()
    {
        if (TopBg == null) return;
        // The label is only added for a logged-in user with a non-empty token.
        if (!Constans.isloged) return;
        if (Constans._userinfo == null || string.IsNullOrEmpty(Constans._userinfo._autoken)) return;

        Transform leftGroup = TopBg.Find("LeftGroup");
        if (leftGroup == null) return;
        // This check stops a second label from being added if InitTopView runs again on the same
        // view.
        if (leftGroup.Find("EditPwdBtn") != null) return;

        Transform quit = leftGroup.Find("QuitBtn");
        if (quit == null) return;

        UILabel quitLabel = quit.GetComponent<UILabel>();
        if (quitLabel == null) return;

        // These fallbacks apply when the label has no measured size yet; for example, with
        // fontSize 0 and width 0 they give a font size of 14 and a width of 28.
        int fontSize = quitLabel.fontSize > 0 ? quitLabel.fontSize : 14;
        float quitWidth = quitLabel.width > 1f ? quitLabel.width : fontSize * 2f;
        float quitHeight = quitLabel.height > 1f ? quitLabel.height : fontSize;
        float gap = 12f;

        GameObject btn = new GameObject("EditPwdBtn");
        btn.layer = quit.gameObject.layer;
        btn.transform.parent = leftGroup;
        btn.transform.localRotation = Quaternion.identity;
        btn.transform.localScale = Vector3.one;

        UILabel btnLabel = btn.AddComponent<UILabel>();
        btnLabel.ambigiousFont = quitLabel.ambigiousFont;
        btnLabel.fontSize = fontSize;
        btnLabel.color = quitLabel.color;
        btnLabel.pivot = UIWidget.Pivot.Center;
        btnLabel.alignment = NGUIText.Alignment.Center;
        btnLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
        btnLabel.multiLine = false;
        btnLabel.depth = quitLabel.depth;
        btnLabel.text = "修改密码";
        // ProcessText updates the label's size from the new text under ResizeFreely, so its width
        // can be used for layout below.
        btnLabel.ProcessText();

        float btnWidth = btnLabel.width > 1f ? btnLabel.width : fontSize * 4f;
        float btnHeight = Mathf.Max(quitHeight, fontSize + 2f);

        UIAnchor quitAnchor = quit.GetComponent<UIAnchor>();
        if (quitAnchor != null)
        {
            // The anchor is applied once more and then disabled, so it cannot move the quit button
            // back after the shift below.
            quitAnchor.Update();
            quitAnchor.enabled = false;
        }

        Vector3 quitPos = quit.localPosition;
        float shift = btnWidth + gap;
        quit.localPosition = new Vector3(quitPos.x + shift, quitPos.y, quitPos.z);

        // Example: quit at x=100 with width 40, label width 60 and gap 12 gives a shift of 72, so
        // quit moves to 172 and btnX = 172 - 20 - 12 - 30 = 110; the label's right edge at 140
        // then sits 12 to the left of quit's left edge at 152.
        float btnX = quitPos.x + shift - quitWidth * 0.5f - gap - btnWidth * 0.5f;
        btn.transform.localPosition = new Vector3(btnX, quitPos.y, quitPos.z);

        NGUITools.AddWidgetCollider(btn);
        BoxCollider collider = btn.GetComponent<BoxCollider>();
        if (collider != null)
        {
            // The collider is 10 units larger than the label on each axis, which makes the short
            // label easier to click.
            collider.size = new Vector3(btnWidth + 10f, btnHeight + 10f, 0f);
        }

        UIEventListener.Get(btn).onClick = new UIEventListener.VoidDelegate(OnClickEditPassword);
    }

    private void OnClickEditPassword(GameObject obj)
    {
        RalneNex.EditPasswordDialog.Show();
    }



    private static MessageDlg.OnEnterHandler il;
    public void ClickCloseApplication(GameObject obj)
    {
        // Application.Quit runs only if the user confirms the dialog.
        MessageDlg.ShowMessage("是否退出训练程序?", null, Application.Quit);
    }

    public void ClickMin(GameObject obj)
    {

    }

    public void ClickBackToMain(GameObject obj)
    {
        // 退出训练端 → 清空受训者列表缓存
        RalneNex.UserManager.ClearCache();
        // The cache is cleared before the scene switch, and isloged=false also makes
        // AddEditPasswordBtn skip the label the next time a view loads.
        SceneManage.instance().SetMainView(SceneType.LoginView);
        Constans.isloged = false;
    }



    public void InitMenueView()
    {
        for (int i = 0; i < menue.ParentList.Count; i++)
        {
            GameObject ParentBtn = NGUITools.AddChild(menue.Table.gameObject, PathologicalGames.PoolManager.Pools["MenuePool"].prefabs["MenuItem"].gameObject);
            ParentBtn.transform.Find("Label").GetComponent<UILabel>().text = menue.ParentList[i].ButtonName;
            ParentBtn.GetComponent<UIPlayTween>().SetTweenFinished(menue.ParentClickOverCallBack);
     
            // Each menu entry keeps its created button transform, and children keep a link back to
            // their parent, so the menu can be reached from the data later.
            menue.ParentList[i].trans = ParentBtn.transform;

            GameObject ChildGroup = ParentBtn.transform.Find("Tween").gameObject;
            if (i == menue.ParentList.Count - 1)
            {
                // Only the last parent entry gets a click handler, and that handler goes back to
                // the previous view.
                UIEventListener.Get(menue.ParentList[i].trans.gameObject).onClick = new UIEventListener.VoidDelegate(BackOn);
            }

            for (int j = 0; j < menue.ParentList[i].ChildList.Count; j++)
            {
                GameObject child = NGUITools.AddChild(ChildGroup, PathologicalGames.PoolManager.Pools["MenuePool"].prefabs["MenuChooseItem"].gameObject);
                menue.ParentList[i].ChildList[j].trans = child.transform;
                menue.ParentList[i].ChildList[j].BaseInfo = menue.ParentList[i];
                // A child's id is its index within its parent's ChildList.
                menue.ParentList[i].ChildList[j].id = j;
            }
            // Child groups start hidden.
            ChildGroup.SetActive(false);
        }
        InitTopView();
    }

    public void BackOn(GameObject obj)
    {
        SceneManage.instance().BackLastView();
    }

    public virtual void OnClickMenue(int index)
    {
    }

    public virtual void Init()
    {

    }

    public virtual void Close()
    {

    }
    public virtual void InstanceTipView(GameObject canvas)
    {
        GameObject TipButton = NGUITools.AddChild(canvas, PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["Tipbtn_item"].gameObject);
        UIEventListener.Get(TipButton).onClick = new UIEventListener.VoidDelegate(ClickTipBtn);
        // The button starts fully transparent and fades to full opacity over 0.3 seconds.
        TipButton.GetComponent<UISprite>().alpha = 0f;
        TweenAlpha.Begin(TipButton, 0.3f, 1f);
    }

    public void ClickTipBtn(GameObject obj)
    {
        // 提示框实例未注册时，在场景中查找一次；仍找不到则记录警告。
        TrainText trainText = TrainText._instance;
        if (trainText == null)
        {
            // If the tip box has no registered instance, the scene is searched once; this runs on
            // each click for as long as no instance exists.
            trainText = UnityEngine.Object.FindObjectOfType<TrainText>();
        }
        if (trainText == null)
        {
            Debug.LogWarning("[Tip] 场景里找不到提示框(TrainText)，无法显示: " + _tiptype);
            return;
        }
        trainText.ShowText(_tiptype);
    }


    public void InitUI(TopType type)
    {
        // The view is reset to its parent's origin before the top bar is added.
        transform.localPosition = Vector3.zero;
        switch (type)
        {
            case TopType.None:
                break;
            case TopType.OnlyMin:
            case TopType.WithName:

                // OnlyMin and WithName both add the topbg prefab and use its bg child, which is
                // anchored to this view's static child.
                Transform topbg = NGUITools.AddChild(this.gameObject, PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["topbg"].gameObject).transform.Find("bg");

                Transform staticRoot = transform.Find("static");
                topbg.GetComponent<UIAnchor>().container = staticRoot.gameObject;
                topbg.GetComponent<UIAnchor>().enabled = true;
                // The left group, which holds the name and quit button, is shown only for
                // WithName; OnlyMin hides it.
                topbg.transform.Find("LeftGroup").gameObject.SetActive(type == TopType.WithName);
                break;
        }
    }
}
