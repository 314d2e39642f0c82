/*
 * Drives the main menu view: Start looks up the menu buttons by scene path on two swipeable pages
 * and wires them to handlers, and sets up the arrows and the two page-indicator dots. Each menu
 * handler checks a permission code in the logged-in user's menu permissions, and the training
 * entries also require a selected trainee, before switching the main view through SceneManage.
 * User management instead opens a code-built UserManageView as a top-level panel. A trainee-name
 * label is cloned under the top bar's user-name label, filled in from the selected user, or from a
 * list request when only an id is known, and moved under that label every frame.
 */
using UnityEngine;
using System.Collections;
using RalneNex;

public class ChooseView : BaseView {

    /// <summary>
    /// These public fields are overwritten in Start from fixed child paths, so any values set in
    /// the editor are replaced.
    /// </summary>
    public UIButton DisTrainBtn;
    public UIButton MoveTrainBtn;
    public UIButton WeakTrainBtn;
    public UIButton ThreeDTrainBtn;
    public UIButton EyeInfoBtn;
    public UIButton GameBtn;
    public UIButton ControlGuidBtn;

    /// <summary>
    /// Indicator container whose children "dot1" and "dot2" mark the current page.
    /// </summary>
    private Transform _Jindu;

    /// <summary>
    /// 顶栏左侧受训者姓名标签（标题下方的小字）。
    /// </summary>
    private UILabel _traineeNameLabel;

    /// <summary>
    /// 顶栏左侧「欢迎X」标签，作为受训者标签的定位参考。
    /// </summary>
    private UILabel _userNameLabel;

    // Use this for initialization
    void Start () {
        // Transform.Find returns null when the path is missing, so any renamed node throws here
        // and the rest of Start does not run.
        MoveTrainBtn = transform.Find("grid/PageOne/grid/MoveTrainBtn").GetComponent<UIButtonWithText>();
        MoveTrainBtn.onClick.Add(new EventDelegate(ClickMoveTrain));

        WeakTrainBtn = transform.Find("grid/PageOne/grid/WeakTrainBtn").GetComponent<UIButtonWithText>();
        WeakTrainBtn.onClick.Add(new EventDelegate(ClickWeakTrain));

        ThreeDTrainBtn = transform.Find("grid/PageOne/grid/ThreeDTrainBtn").GetComponent<UIButtonWithText>();
        ThreeDTrainBtn.onClick.Add(new EventDelegate(ClickThreeDTrain));

        GameBtn = transform.Find("grid/PageOne/grid/GameBtn").GetComponent<UIButtonWithText>();
        // This button opens user management, not a game.
        GameBtn.onClick.Add(new EventDelegate(ClickUserManage));

        EyeInfoBtn = transform.Find("grid/PageOne/grid/EyeInfoBtn").GetComponent<UIButtonWithText>();
        EyeInfoBtn.onClick.Add(new EventDelegate(ClickEyeInfoTrain));

        DisTrainBtn = transform.Find("grid/PageOne/grid/DisTrainBtn").GetComponent<UIButtonWithText>();
        DisTrainBtn.onClick.Add(new EventDelegate(ClickDisTrain));

        ControlGuidBtn = transform.Find("grid/PageTwo/grid/ControlGuidBtn").GetComponent<UIButtonWithText>();
        ControlGuidBtn.onClick.Add(new EventDelegate(ClickControlGuid));

        // The arrow on page one moves to page two and the arrow on page two moves back.
        UIEventListener.Get(transform.Find("grid/PageOne/arrow").gameObject).onClick = OnRightArrow;
        UIEventListener.Get(transform.Find("grid/PageTwo/arrow").gameObject).onClick = OnLeftArrow;

        transform.Find("grid").GetComponent<UICenterOnChild>().SetUpdateDotCallBack(UpdateJindu);

        _Jindu = transform.Find("jindu");

        // InitTraineeName reads TopBg and returns early if it is still null.
        InitTopView();
        InitTraineeName();
    }

    /// <summary>
    /// On the first activation OnEnable runs before Start, while the label is still null; later
    /// re-activations refresh the name.
    /// </summary>
    void OnEnable()
    {
        if (_traineeNameLabel != null)
            RefreshTraineeName();
    }

    /// <summary>
    /// 每帧把受训者标签贴在顶栏「欢迎X」正下方（本地坐标）。
    /// </summary>
    void LateUpdate()
    {
        if (_traineeNameLabel == null || _userNameLabel == null)
            return;

        // Falls back to size 14 when the font size is 0. Example: user label at (100, 50), width
        // 80, size 20 puts the trainee label at (60, 24); with a centred user label, x = 60 is its
        // left edge.
        int labelFont = _userNameLabel.fontSize > 0 ? _userNameLabel.fontSize : 14;
        Vector3 userPos = _userNameLabel.transform.localPosition;
        Vector3 newPos = new Vector3(
            userPos.x - _userNameLabel.width * 0.5f,
            userPos.y - (labelFont + 6),
            _traineeNameLabel.transform.localPosition.z);
        _traineeNameLabel.transform.localPosition = newPos;
    }

    void InitTraineeName()
    {
        if (TopBg == null)
            return;

        Transform leftGroup = TopBg.Find("LeftGroup");
        if (leftGroup == null)
            return;

        Transform userTr = leftGroup.Find("UserName");
        if (userTr == null)
            return;

        _userNameLabel = userTr.GetComponent<UILabel>();

        Transform traineeTr = leftGroup.Find("TraineeName");
        if (traineeTr != null)
        {
            _traineeNameLabel = traineeTr.GetComponent<UILabel>();
        }
        else
        {
            // Clones the user-name label into the same group, so the trainee label gets the same
            // font and styling.
            GameObject traineeObj = NGUITools.AddChild(leftGroup.gameObject, userTr.gameObject);
            traineeObj.name = "TraineeName";

            // The copied anchor would otherwise keep repositioning the clone; it is removed along
            // with AdpatLabel so the position set here and in LateUpdate is used.
            UIAnchor anchor = traineeObj.GetComponent<UIAnchor>();
            if (anchor != null)
                Object.Destroy(anchor);

            AdpatLabel adapt = traineeObj.GetComponent<AdpatLabel>();
            if (adapt != null)
                Object.Destroy(adapt);

            UILabel userLabel = userTr.GetComponent<UILabel>();
            _traineeNameLabel = traineeObj.GetComponent<UILabel>();

            if (_traineeNameLabel != null && userLabel != null)
            {
                _traineeNameLabel.pivot = UIWidget.Pivot.Left;
                _traineeNameLabel.alignment = NGUIText.Alignment.Left;
                // One level higher so it is drawn above the user-name label it was copied from.
                _traineeNameLabel.depth = userLabel.depth + 1;
                _traineeNameLabel.fontSize = userLabel.fontSize;

                float x = userTr.localPosition.x - userLabel.width * 0.5f;
                float y = userTr.localPosition.y - (userLabel.fontSize + 6);
                traineeObj.transform.localPosition = new Vector3(x, y, 0f);
            }
        }

        RefreshTraineeName();
    }

    /// <summary>
    /// Three cases: a loaded selected user shows the name, no selected id shows "not selected", and
    /// an id without a loaded user shows an empty name while the list is requested.
    /// </summary>
    void RefreshTraineeName()
    {
        if (_traineeNameLabel == null)
            return;

        TrainUser selected = UserManager.SelectedUser;
        if (selected != null)
        {
            _traineeNameLabel.text = "当前受训者：" + selected.name;
            return;
        }

        if (string.IsNullOrEmpty(UserManager.SelectedUserId))
        {
            _traineeNameLabel.text = "当前受训者：未选择";
            return;
        }

        _traineeNameLabel.text = "当前受训者：";
        StartCoroutine(FetchTraineeName());
    }

    IEnumerator FetchTraineeName()
    {
        // Replaces the cached user list with the response; the name is shown only if
        // ValidateSelection returns true for the stored selection, otherwise "not selected".
        yield return StartCoroutine(TrainUserApi.FetchList(string.Empty,
            delegate(System.Collections.Generic.List<TrainUser> list)
            {
                UserManager.ReplaceAll(list);
                TrainUser selected = UserManager.ValidateSelection() ? UserManager.SelectedUser : null;
                // The request can finish after this view's label has been destroyed, so the text
                // is only set while it still exists.
                if (_traineeNameLabel == null)
                    return;
                _traineeNameLabel.text = selected != null ? "当前受训者：" + selected.name : "当前受训者：未选择";
            },
            delegate(string err)
            {
                // A failed request shows an "unconfirmed (network error)" message instead of
                // leaving the name blank.
                if (_traineeNameLabel != null)
                    _traineeNameLabel.text = "当前受训者：未确认（网络异常）";
            }));
    }

    /// <summary>
    /// The control guide needs only the "Xlzd" permission, with no trainee check.
    /// </summary>
    void ClickControlGuid()
    {
        if (Globe.Constans._userinfo._MenuPermissions.Contains("Xlzd"))
        {
            SceneManage.instance().SetMainView(Globe.SceneType.GuaidView);
        }
        else
        {
          MessageDlg.ShowMessage(Globe.Constans.ErrorPermissionsNotice);
        }
        
    }

    void OnRightArrow(GameObject obj)
    {
        // Assumes at least two UICenterOnClick components under this view in hierarchy order;
        // index 1 is page two. The dots are updated directly as well.
        transform.GetComponentsInChildren<UICenterOnClick>()[1].OnClick();
        UpdateJindu(1);
    }

    void OnLeftArrow(GameObject obj)
    {
        transform.GetComponentsInChildren<UICenterOnClick>()[0].OnClick();
        UpdateJindu(0);
    }

    /// <summary>
    /// Permission is checked first; the trainee check runs only for users allowed to open this
    /// training.
    /// </summary>
    void ClickDisTrain()
    {
        if (Globe.Constans._userinfo._MenuPermissions.Contains("Tjxl"))
        {
            if (!CheckTraineeSelected())
                return;

            SceneManage.instance().SetMainView(Globe.SceneType.TrainView);
        }
        else
        {
           MessageDlg.ShowMessage(Globe.Constans.ErrorPermissionsNotice);
        }
       
    }

    /// <summary>
    /// 进入训练前强制校验：必须已选中受训者。
    /// 否则这次训练数据无法上传。
    /// </summary>
    bool CheckTraineeSelected()
    {
        if (TrainCollect.HasSelectedUser)
            return true;

        MessageDlg.ShowMessage("请先在【管理】中选中受训者，再进入训练。\n未选择受训者时，本次训练数据无法上传。");
        return false;
    }

    void ClickMoveTrain()
    {
        if (Globe.Constans._userinfo._MenuPermissions.Contains("Yqydxl"))
        {
            if (!CheckTraineeSelected())
                return;

            SceneManage.instance().SetMainView(Globe.SceneType.MoveView);
        }
        else
        {
            MessageDlg.ShowMessage(Globe.Constans.ErrorPermissionsNotice);
        }
        
    }

    void ClickWeakTrain()
    {
        if (Globe.Constans._userinfo._MenuPermissions.Contains("Ctrsxl"))
        {
            if (!CheckTraineeSelected())
                return;

            SceneManage.instance().SetMainView(Globe.SceneType.WeakView);
        }
        else
        {
            MessageDlg.ShowMessage(Globe.Constans.ErrorPermissionsNotice);
        }
        
    }

    void ClickThreeDTrain()
    {
        if (Globe.Constans._userinfo._MenuPermissions.Contains("Sjsgnxl"))
        {
            if (!CheckTraineeSelected())
                return;

            SceneManage.instance().SetMainView(Globe.SceneType.Train3DView);
        }
        else
        {
           MessageDlg.ShowMessage(Globe.Constans.ErrorPermissionsNotice);
        }
        
    }

    /// <summary>
    /// The problem view needs only the "Sgkpzs" permission, with no trainee check.
    /// </summary>
    void ClickEyeInfoTrain()
    {
        if (Globe.Constans._userinfo._MenuPermissions.Contains("Sgkpzs"))
        {
            SceneManage.instance().SetMainView(Globe.SceneType.ProblemView);
        }
        else
        {
            MessageDlg.ShowMessage(Globe.Constans.ErrorPermissionsNotice);
        }
    }
    void ClickUserManage()
    {
        // A null opener makes it a top-level panel that hides the current view and slides in;
        // closing it re-activates that view.
        RalneNex.CodePanel.Open<RalneNex.UserManageView>(null);
    }

    /// <summary>
    /// Example: nowIndex 1 makes dot2 white and dot1 blue (64, 101, 168); any index other than 0 or
    /// 1 leaves both dots blue.
    /// </summary>
    void UpdateJindu(int nowIndex)
    {
        for (int index = 0; index < 2; index++)
        {
            if (index == nowIndex)
            {
                _Jindu.Find("dot" + (index + 1)).GetComponent<UISprite>().color = Color.white;
            }
            else
            {
                _Jindu.Find("dot" + (index + 1)).GetComponent<UISprite>().color = new Color(64f / 255, 101f / 255, 168f / 255);
            }
        }
    }

	void Update () {

	}
    
}
