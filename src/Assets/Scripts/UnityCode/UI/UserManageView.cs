/*
 * Shows a user-management screen: a toolbar for filtering by name and adding users, a scrollable
 * table of users, and a modal form for adding or editing one. LoadList fetches users from
 * TrainUserApi using the current keyword and stores them with UserManager.ReplaceAll. RefreshList
 * then rebuilds every row from UserManager.Query. Each row's buttons select, edit, report on, list
 * history for, or delete that user. The form edits a TrainUser held in _formUser. Saving calls Add
 * or Edit depending on whether the user has an id, and on success closes the form and reloads the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace RalneNex
{
    /// <summary>
    /// 用户管理页：顶部工具栏（筛选 / 新增），下方是带表头的可滚动数据表格。
    /// </summary>
    public class UserManageView : CodePanel
    {
        /// <summary>
        /// Sets both the spacing between table rows and the vertical step between most form fields.
        /// </summary>
        private const float RowH = 76f;        // 用户行高
        /// <summary>
        /// Sets the header height and the common height of the toolbar buttons, gender buttons and
        /// row buttons.
        /// </summary>
        private const float HeaderRowH = 48f;  // 表头高度 / 工具栏按钮统一高度

        private UIInput _searchInput;
        /// <summary>
        /// Holds the name filter sent with every LoadList call, including the reloads after saving
        /// or deleting, so a filter stays in force until reset.
        /// </summary>
        private string _keyword = string.Empty;
        private UILabel _selectedLabel;
        private UILabel _emptyLabel;
        private UIScrollView _scroll;        // 用户列表滚动视图
        private Transform _listContent;
        /// <summary>
        /// Holds the table's left offset and width, computed once in BuildListArea and reused as
        /// the width of each row background.
        /// </summary>
        private float _listX, _listW;

        // 新增 / 修改 表单
        private GameObject _formGo;
        /// <summary>
        /// Holds the user being edited: a fresh UserManager.NewUser() when adding, or u.Clone()
        /// when editing. Gender and birthday are written into it as soon as they are picked, while
        /// the text inputs are read only in SaveForm.
        /// </summary>
        private TrainUser _formUser;
        private UIInput _fName, _fPhone, _fJob, _fEye, _fRemark;
        private UILabel _fBirthdayLab;            // 出生日期选择框内显示的日期文字
        private GenderBtn _maleBtn, _femaleBtn;   // 性别二选按钮

        /// <summary>
        /// LoadList must run after BuildListArea, because RefreshList returns early while
        /// _listContent is still null.
        /// </summary>
        protected override void OnBuild()
        {
            BuildHeader("用户管理", "点击“选中”确定当前受训者，返回后可进行各项训练");
            BuildToolbar();
            BuildListArea();
            LoadList();
        }

        #region 工具栏

        private void BuildToolbar()
        {
            // Puts the toolbar row at y 104, beneath the header that BuildHeader draws.
            float y = 104f;

            // “姓名”标签
            UIFactory.TextVC(_screen, "SearchTip", 30f, y, 70, (int)HeaderRowH, "姓名", 28, UIFactory.TextDim, NGUIText.Alignment.Left, 2);

            // 搜索框
            _searchInput = UIFactory.Inp(_screen, "SearchInput", 96f, y, 260, (int)HeaderRowH, "输入姓名筛选", false, 2);

            // 查询 / 重置 / 新增按钮
            UIFactory.Btn(_screen, "SearchBtn", 372f, y, 100f, HeaderRowH, "查询",
                UIFactory.BtnBlue, Color.white, 26, OnSearch, 2);
            UIFactory.Btn(_screen, "ResetBtn", 484f, y, 100f, HeaderRowH, "重置",
                UIFactory.BtnGray, Color.white, 26, OnReset, 2);
            UIFactory.Btn(_screen, "AddBtn", 610f, y, 150f, HeaderRowH, "新增用户",
                UIFactory.BtnGreen, Color.white, 26, OnAddUser, 2);

            // 当前选中的受训者提示
            _selectedLabel = UIFactory.TextVC(_screen, "SelectedLabel", 976f, y, 560, (int)HeaderRowH, string.Empty, 26, new Color(0.55f, 1f, 0.75f, 1f), NGUIText.Alignment.Left, 2);
            // Shows the selected user straight away from UserManager, before the list has loaded.
            UpdateSelectedLabel();
        }

        private void OnSearch()
        {
            // Takes the keyword at click time; typing in the box without clicking query does not
            // change the filter.
            _keyword = _searchInput != null ? _searchInput.value : string.Empty;
            // 查询走后端接口（按姓名关键字过滤）
            LoadList();
        }

        private void OnReset()
        {
            // Clears both the stored keyword and the visible input, so the next LoadList fetches
            // all users.
            _keyword = string.Empty;
            if (_searchInput != null) { _searchInput.value = string.Empty; }
            // 重置后重新拉取全部用户
            LoadList();
        }

        private void UpdateSelectedLabel()
        {
            TrainUser u = UserManager.SelectedUser;
            if (_selectedLabel != null)
            {
                _selectedLabel.text = u != null ? "当前受训者：" + u.name : "当前未选择受训者";
            }
        }

        #endregion

        #region 列表区

        private void BuildListArea()
        {
            // Leaves a 30-unit margin on each side and caps the width at 1860. For example, _w
            // 1920 gives _listW 1860 and _listX 30, and _w 1280 gives 1220 and 30.
            _listW = Mathf.Min(_w - 60f, 1860f);
            _listX = (_w - _listW) * 0.5f;
            float headY = 172f;

            // ---- 表头 ----
            UIFactory.Img(_screen, "ListHead", _listX, headY, _listW, HeaderRowH,
                new Color(0.10f, 0.17f, 0.28f, 1f), 2);
            // Draws a 2-unit blue rule along the bottom edge of the header bar, one layer above
            // it.
            UIFactory.Img(_screen, "ListHeadLine", _listX, headY + HeaderRowH - 2f, _listW, 2f,
                UIFactory.BtnBlue, 3);
            DrawColumns(_screen, _listX, headY, HeaderRowH,
                "姓名", "性别", "出生日期", "手机号", "职业", "眼部病史",
                new Color(0.8f, 0.9f, 1f, 1f), 4);

            // The body starts 6 units below the header, at 172 + 48 + 6 = 226. A 30-unit bottom
            // margin is left, so _h 1080 gives bodyH 824.
            float bodyY = headY + HeaderRowH + 6f;
            float bodyH = _h - bodyY - 30f;

            // Rows are parented to the returned _listContent, and the scroll view is drawn at
            // _depth + 5.
            _scroll = UIFactory.Scroll(_screen, "UserList", _listX, bodyY, _listW, bodyH, _depth + 5, out _listContent);

            // Places the empty-list message 80 units into the body, overlaying the scroll area. It
            // is blank unless RefreshList finds no users.
            _emptyLabel = UIFactory.TextVC(_screen, "EmptyLabel", _listX, bodyY + 80f, (int)_listW, 60,
                string.Empty, 30, UIFactory.TextDim, NGUIText.Alignment.Center, 2);
        }

        /// <summary>在指定 y 行绘制六个表头/表格单元文字</summary>
        private void DrawColumns(Transform parent, float baseX, float y, float rowH,
            string name, string gender, string birthday, string phone, string job, string eye,
            Color c, int depth)
        {
            // Uses fixed x offsets, so the header and each row share the same layout. The six text
            // columns span x 20 to 990, and the row buttons start at 1000.
            UIFactory.TextVC(parent, "C_Name",     baseX + 20f,  y, 160, (int)rowH, name,     27, c, NGUIText.Alignment.Left, depth);
            UIFactory.TextVC(parent, "C_Gender",   baseX + 190f, y, 70,  (int)rowH, gender,   27, c, NGUIText.Alignment.Left, depth);
            UIFactory.TextVC(parent, "C_Birthday", baseX + 270f, y, 160, (int)rowH, birthday, 27, c, NGUIText.Alignment.Left, depth);
            UIFactory.TextVC(parent, "C_Phone",    baseX + 440f, y, 170, (int)rowH, phone,    27, c, NGUIText.Alignment.Left, depth);
            UIFactory.TextVC(parent, "C_Job",      baseX + 620f, y, 160, (int)rowH, job,      27, c, NGUIText.Alignment.Left, depth);
            UIFactory.TextVC(parent, "C_Eye",      baseX + 790f, y, 200, (int)rowH, eye,      27, c, NGUIText.Alignment.Left, depth);
        }

        #endregion

        #region 数据加载 / 渲染

        private void LoadList()
        {
            // Both the success and the failure callback close this loading dialog.
            LodingDlg.Show("加载中..", null, 20f);

            // 从后端获取用户列表（支持按姓名关键字查询）
            StartCoroutine(TrainUserApi.FetchList(_keyword,
                list =>
                {
                    LodingDlg.Close();
                    // 服务端已按关键字过滤，直接整体覆盖并渲染
                    UserManager.ReplaceAll(list);
                    RefreshList();
                },
                err =>
                {
                    LodingDlg.Close();
                    // On failure, the cached users are cleared so that rows from an earlier load
                    // don't remain under the error toast.
                    UserManager.ReplaceAll(null);
                    RefreshList();
                    Toast("加载失败：" + err);
        }));
        }

        private void RefreshList()
        {
            if (_listContent == null) return;
            // Removes every previous row before rebuilding, so rows are never duplicated.
            NGUITools.DestroyChildren(_listContent);

            // Reads the cache that LoadList just replaced. When the server sent no users, the
            // empty-list prompt appears.
            List<TrainUser> list = UserManager.Query();
            if (_emptyLabel != null)
            {
                _emptyLabel.text = list.Count == 0 ? "暂无用户数据，请点击“新增用户”" : string.Empty;
            }

            for (int i = 0; i < list.Count; i++)
            {
                CreateRow(list[i], i);
            }
            // 列表内容变化后刷新滚动边界
            if (_scroll != null) { _scroll.InvalidateBounds(); _scroll.ResetPosition(); }
            // Refreshes the selected-user text, because replacing the cache can change what
            // UserManager.SelectedUser returns.
            UpdateSelectedLabel();
        }

        /// <summary>创建一行用户（斑马纹 + 内容 + 操作按钮）</summary>
        private void CreateRow(TrainUser u, int index)
        {
            GameObject row = UIFactory.Node(_listContent, "Row" + index);
            // Stacks rows downward by index, so index 0 sits at 0 and index 2 at -152.
            row.transform.localPosition = new Vector3(0f, -index * RowH, 0f);

            bool selected = u.id == UserManager.SelectedUserId;
            // Tints the selected user's row green. Other rows alternate between alpha 0.06 on even
            // indexes and 0.015 on odd ones.
            Color rowBg = selected
                ? new Color(0.16f, 0.50f, 0.36f, 0.55f)
                : (index % 2 == 0 ? new Color(1f, 1f, 1f, 0.06f) : new Color(1f, 1f, 1f, 0.015f));
            UIFactory.Img(row.transform, "bg", 0f, 0f, _listW, RowH, rowBg, 1);
            UIFactory.Img(row.transform, "line", 0f, RowH - 1f, _listW, 1f, new Color(1f, 1f, 1f, 0.20f), 2);

            // 数据单元 + 操作按钮
            DrawColumns(row.transform, 0f, 0f, RowH, u.name, u.GenderText, u.birthday, u.phone, u.job, u.eyeHistory, UIFactory.TextWhite, 3);

            // Centres the 48-high buttons in the 76-high row: (76 - 48) / 2 = 14.
            float by = (RowH - HeaderRowH) * 0.5f;
            UIFactory.Btn(row.transform, "SelectBtn", 1000f, by, 90f, HeaderRowH,
                selected ? "已选" : "选中",
                selected ? UIFactory.BtnGreen : UIFactory.BtnBlue, Color.white, 24,
                delegate { OnSelect(u); }, 3);
            UIFactory.Btn(row.transform, "EditBtn", 1100f, by, 90f, HeaderRowH, "修改",
                UIFactory.BtnOrange, Color.white, 24, delegate { OnEdit(u); }, 3);
            UIFactory.Btn(row.transform, "ReportBtn", 1200f, by, 140f, HeaderRowH, "生成报告",
                UIFactory.BtnBlue, Color.white, 24, delegate { OnGenerateReport(u); }, 3);
            UIFactory.Btn(row.transform, "HistoryBtn", 1350f, by, 140f, HeaderRowH, "历史报告",
                UIFactory.BtnGray, Color.white, 24, delegate { OnHistory(u); }, 3);
            UIFactory.Btn(row.transform, "DeleteBtn", 1500f, by, 90f, HeaderRowH, "删除",
                UIFactory.BtnRed, Color.white, 24, delegate { OnDelete(u); }, 3);
        }

        #endregion

        #region 操作

        private void OnSelect(TrainUser u)
        {
            // Selects by id, then shows the toast and closes the whole panel.
            UserManager.SelectedUserId = u.id;
            UpdateSelectedLabel();
            Toast("已选中受训者：" + u.name + "\n现在可以进行各项训练");
            Close();
        }

        private void OnDelete(TrainUser u)
        {
            // Asks for confirmation first; the delete request is sent only from the confirm
            // delegate.
            MessageDlg.ShowMessage("确定删除用户「" + u.name + "」吗？\n删除后不可恢复。",
                null,
                delegate
            {
                LodingDlg.Show("删除中..", null, 20f);

                // 先调用后端接口删除用户（成功后再刷新）
                StartCoroutine(TrainUserApi.Delete(u,
                    () =>
                    {
                        LodingDlg.Close();
                        // 若删除的是当前选中用户，清空选中
                        if (UserManager.SelectedUserId == u.id) { UserManager.SelectedUserId = string.Empty; }
                        // Clears the selection before reloading, so RefreshList then shows no
                        // selected user for a deleted one.
                        LoadList();
                        Toast("已删除用户：" + u.name);
            },
    err =>
    {
        LodingDlg.Close();
        // On failure, the list is left as it was and not reloaded.
        Toast("删除失败：" + err);
    }));
            });
        }

        private void OnGenerateReport(TrainUser u)
        {
            // Marks the user as selected before opening the report view, but does not refresh this
            // panel's label or rows.
            UserManager.SelectedUserId = u.id;
            ReportCreateView.Open(this, u);
        }

        private void OnHistory(TrainUser u)
        {
            ReportHistoryView.Open(this, u);
        }

        #endregion

        #region 新增 / 修改 表单

        private void OnAddUser() { ShowForm(UserManager.NewUser(), false); }
        /// <summary>
        /// Edits a clone, so cancelling leaves the cached instance untouched.
        /// </summary>
        private void OnEdit(TrainUser u) { ShowForm(u.Clone(), true); }

        /// <summary>
        /// 在独立子面板中挂载遮罩（吸收点击 + 遮背景）后再绘制表单
        /// </summary>
        private void ShowForm(TrainUser user, bool isEdit)
        {
            // Destroys any form already open and clears its widget fields before building a new
            // one.
            HideForm();
            _formUser = user;

            float formW = 940f;
            float formH = 930f;
            // Centres the 940 x 930 dialog; _w 1920 and _h 1080 give x0 490 and y0 75.
            float x0 = (_w - formW) * 0.5f;
            float y0 = (_h - formH) * 0.5f;

            // Builds the form on its own sub-panel at depth 10, with an almost opaque mask
            // underneath. HideContent hides the main content until HideForm calls ShowContent.
            UIPanel panel = SubPanel("UserForm", 10);
            _formGo = panel.gameObject;
            SubMask(panel.transform, new Color(0.02f, 0.04f, 0.08f, 0.98f), 1); // 近乎不透明的遮罩
            HideContent(_formGo);

            Transform formParent = panel.transform;
            UIFactory.Img(formParent, "dlg", x0, y0, formW, formH, new Color(0.07f, 0.12f, 0.20f, 1f), 2);
            UIFactory.Img(formParent, "dlgLine", x0, y0, formW, 2f, UIFactory.CardLine, 3);
            UIFactory.TextVC(formParent, "dlgTitle", x0 + 30f, y0, (int)formW - 60, 70,
                isEdit ? "修改用户" : "新增用户", 32, UIFactory.TextWhite, NGUIText.Alignment.Left, 3);

            float labelX = x0 + 40f;
            float fieldX = x0 + 220f;
            // Makes inputs 940 - 220 - 60 = 660 wide, running from x0 + 220 to x0 + 880.
            int fieldW = (int)(formW - 220f - 60f);
            float ry = y0 + 96f;

            // 姓名（必填）
            UIFactory.TextVC(formParent, "l_name", labelX, ry, 170, 48, "姓名  *", 28, UIFactory.TextWhite, NGUIText.Alignment.Left, 3);
            _fName = UIFactory.Inp(formParent, "i_name", fieldX, ry, fieldW, 48, "必填", false, 3);
            // Assigns the value only when it is non-empty, so blank fields keep showing their
            // placeholder.
            if (!string.IsNullOrEmpty(user.name)) _fName.value = user.name;
            ry += RowH;

            // 性别（必填，二选点选：男 = 1 / 女 = 2）— 选中以绿色高亮，未选中为暗色
            UIFactory.TextVC(formParent, "l_gender", labelX, ry, 170, 48, "性别  *", 28, UIFactory.TextWhite, NGUIText.Alignment.Left, 3);
            _maleBtn = MakeGenderBtn(formParent, "male", fieldX, ry, 170f, HeaderRowH, "男", 1);
            _femaleBtn = MakeGenderBtn(formParent, "female", fieldX + 190f, ry, 170f, HeaderRowH, "女", 2);
            // Treats any gender other than 2, including an unset value on a new user, as 1.
            // SetGender stores it into _formUser, which was assigned just above.
            SetGender(user.gender == 2 ? 2 : 1);
            ry += RowH;

            // 出生日期（必填，点选弹出日期选择器）
            UIFactory.TextVC(formParent, "l_birth", labelX, ry, 170, 48, "出生日期  *", 28, UIFactory.TextWhite, NGUIText.Alignment.Left, 3);
            _fBirthdayLab = MakeDateField(formParent, fieldX, ry, fieldW, 48, 3);
            // Needs both _formUser and _fBirthdayLab set, so it must follow MakeDateField.
            SetBirthText();
            ry += RowH;

            // 手机号（选填）
            UIFactory.TextVC(formParent, "l_phone", labelX, ry, 170, 48, "手机号", 28, UIFactory.TextWhite, NGUIText.Alignment.Left, 3);
            _fPhone = UIFactory.Inp(formParent, "i_phone", fieldX, ry, fieldW, 48, "可选", false, 3);
            if (!string.IsNullOrEmpty(user.phone)) _fPhone.value = user.phone;
            ry += RowH;

            // 职业（选填）
            UIFactory.TextVC(formParent, "l_job", labelX, ry, 170, 48, "职业", 28, UIFactory.TextWhite, NGUIText.Alignment.Left, 3);
            _fJob = UIFactory.Inp(formParent, "i_job", fieldX, ry, fieldW, 48, "可选", false, 3);
            if (!string.IsNullOrEmpty(user.job)) _fJob.value = user.job;
            ry += RowH;

            // 眼部病史（选填，多行）
            UIFactory.TextVC(formParent, "l_eye", labelX, ry, 170, 90, "眼部病史", 28, UIFactory.TextWhite, NGUIText.Alignment.Left, 3);
            _fEye = UIFactory.Inp(formParent, "i_eye", fieldX, ry, fieldW, 90, "可选", true, 3);
            if (!string.IsNullOrEmpty(user.eyeHistory)) _fEye.value = user.eyeHistory;

            // The eye-history field is 90 high, so the step here is 106 rather than RowH.
            ry += 106f;
            // 备注（选填）
            UIFactory.TextVC(formParent, "l_remark", labelX, ry, 170, 48, "备注", 28, UIFactory.TextWhite, NGUIText.Alignment.Left, 3);
            _fRemark = UIFactory.Inp(formParent, "i_remark", fieldX, ry, fieldW, 220, "可选（最多 1000 字）", true, 3);
            if (!string.IsNullOrEmpty(user.remark)) _fRemark.value = user.remark;

            // Puts the save and cancel buttons one RowH above the dialog's bottom edge.
            float btnY = y0 + formH - RowH;
            UIFactory.Btn(formParent, "save", x0 + formW - 380f, btnY, 160f, 56f, "保存",
                UIFactory.BtnGreen, Color.white, 28, SaveForm, 3);
            UIFactory.Btn(formParent, "cancel", x0 + formW - 200f, btnY, 160f, 56f, "取消",
                UIFactory.BtnGray, Color.white, 28, HideForm, 3);
            UIFactory.TextVC(formParent, "tip", x0 + 40f, btnY, 420, 56, "标 * 为必填项", 24, UIFactory.TextDim, NGUIText.Alignment.Left, 3);
        }

        /// <summary>
        /// Groups the three widgets of one gender option, so PaintGender can recolour them
        /// together.
        /// </summary>
        private class GenderBtn
        {
            public UITexture bg;
            public UILabel lab;
            public UITexture mark;
        }

        private GenderBtn MakeGenderBtn(Transform t, string name, float x, float y, float w, float h, string text, int g)
        {
            GenderBtn b = new GenderBtn();
            b.bg = UIFactory.Img(t, name, x, y, w, h, new Color(1f, 1f, 1f, 0.08f), 3);
            // The collider sits on the background, so a click anywhere on the option calls
            // SetGender with that option's value.
            NGUITools.AddWidgetCollider(b.bg.gameObject);
            UIEventListener.Get(b.bg.gameObject).onClick = delegate (GameObject obj) { SetGender(g); };
            // 勾选方块 + 文字
            b.mark = UIFactory.Img(b.bg.transform, "Mark", 16f, (h - 20f) * 0.5f, 20f, 20f, new Color(1f, 1f, 1f, 0.22f), 4);
            int lineH = UIFactory.LineHeight(28);
            b.lab = UIFactory.Text(b.bg.transform, "Label",
                48f, Mathf.Max(0f, (h - lineH) * 0.5f - 2f),
                Mathf.RoundToInt(w - 60f), Mathf.RoundToInt(h), text, 28, UIFactory.TextDim, NGUIText.Alignment.Left, 4);
            return b;
        }

        private void SetGender(int g)
        {
            // Writes the choice straight into the edited user, then repaints both options so
            // exactly one of them is highlighted.
            if (_formUser != null) { _formUser.gender = g; }
            PaintGender(_maleBtn, g == 1);
            PaintGender(_femaleBtn, g == 2);
        }

        private static void PaintGender(GenderBtn b, bool on)
        {
            // Returns quietly on null, because HideForm clears both button references.
            if (b == null) return;
            if (b.bg != null) { b.bg.color = on ? UIFactory.BtnGreen : new Color(1f, 1f, 1f, 0.08f); }
            if (b.lab != null) { b.lab.color = on ? UIFactory.TextWhite : UIFactory.TextDim; }
            if (b.mark != null) { b.mark.color = on ? UIFactory.TextWhite : new Color(1f, 1f, 1f, 0.22f); }
        }

        /// <summary>保存表单（新增 或 修改）</summary>
        private void SaveForm()
        {
            // Does nothing when no form is open.
            if (_formUser == null) return;

            // Trims the name first, so a name of only spaces fails the check.
            string name = _fName != null ? _fName.value.Trim() : string.Empty;
            if (name.Length == 0) { Toast("请输入姓名"); return; }
            // 性别 二选按钮
            if (_formUser.gender != 1 && _formUser.gender != 2)
            {
                Toast("请选择性别"); return;
            }
            string bd = _formUser.birthday != null ? _formUser.birthday.Trim() : string.Empty;
            if (bd.Length == 0)
            {
                Toast("请选择出生日期"); return;
            }
            DateTime parsed;
            // Requires exactly yyyy-MM-dd in the invariant culture, so "1990-05-07" passes and
            // "1990-5-7" fails. The parsed value itself is not used.
            if (!DateTime.TryParseExact(bd, "yyyy-MM-dd", CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out parsed))
            {
                Toast("出生日期不正确，请重新选择"); return;
            }

            // Text fields are copied into _formUser only after every check passes.
            _formUser.name = name;
            _formUser.birthday = bd;
            _formUser.phone = _fPhone != null ? _fPhone.value.Trim() : string.Empty;
            _formUser.job = _fJob != null ? _fJob.value.Trim() : string.Empty;
            _formUser.eyeHistory = _fEye != null ? _fEye.value.Trim() : string.Empty;
            _formUser.remark = _fRemark != null ? _fRemark.value.Trim() : string.Empty;

            // A user without an id is created with Add, and any other user is updated with Edit.
            bool isNew = string.IsNullOrEmpty(_formUser.id);

            LodingDlg.Show("保存中..", null, 20f);

            // 先调用后端接口保存（成功后再刷新）
            System.Collections.IEnumerator req = isNew
                ? TrainUserApi.Add(_formUser, OnSaveOk, OnSaveFail)
                : TrainUserApi.Edit(_formUser, OnSaveOk, OnSaveFail);

            StartCoroutine(req);
        }

        private void OnSaveOk()
        {
            LodingDlg.Close();
            // Closes the form before reloading, so the reload shows the rows behind it.
            HideForm(); LoadList(); Toast("保存成功");
        }

        private void OnSaveFail(string err)
        {
            LodingDlg.Close();
            // Keeps the form open with its values, so saving can be retried.
            Toast("保存失败：" + err);
        }

        private void HideForm()
        {
            // Runs both as the cancel handler and at the start of ShowForm, even when no form is
            // open.
            ShowContent();
            if (_formGo != null)
            {
                Destroy(_formGo);
                _formGo = null;
            }
            // Clearing these references makes the null checks in SetGender, PaintGender,
            // SetBirthText and SaveForm skip their work once the form is gone.
            _formUser = null;
            _fName = null;
            _fPhone = null;
            _fJob = null;
            _fEye = null;
            _fRemark = null;
            _fBirthdayLab = null;
            _maleBtn = null;
            _femaleBtn = null;
        }

        // 出生日期选择框（点选弹出日期选择器）
        private UILabel MakeDateField(Transform t, float x, float y, int w, int h, int depth)
        {
            UITexture it = UIFactory.Field(t, "i_birth", x, y, w, h, depth);
            // Adds a collider so that a click on the field opens the date picker.
            NGUITools.AddWidgetCollider(it.gameObject);
            UIEventListener.Get(it.gameObject).onClick = delegate (GameObject obj) { OpenDateDialog(); };
            int lineH = UIFactory.LineHeight(30);
            return UIFactory.Text(it.transform, "Label",
                14f, Mathf.Max(0f, (h - lineH) * 0.5f - 2f),
                w - 28, h, string.Empty, 30, UIFactory.TextDim, NGUIText.Alignment.Left, depth + 1);
        }

        // 显示已选日期，未选时显示提示文字
        private void SetBirthText()
        {
            if (_fBirthdayLab == null) return;
            string d = _formUser != null ? _formUser.birthday : string.Empty;
            bool has = !string.IsNullOrEmpty(d);
            // Shows the chosen date in white, or a dim prompt when none has been chosen.
            _fBirthdayLab.text = has ? d : "点击选择日期";
            _fBirthdayLab.color = has ? UIFactory.TextWhite : UIFactory.TextDim;
        }

        private void OpenDateDialog()
        {
            // Starts the picker at the current birthday. On confirm, the date is stored and the
            // label refreshed; if the form has closed by then, both null checks skip.
            DatePickerDialog.Open(this, new DatePickerDialog.Payload
            {
                initialDate = _formUser != null ? _formUser.birthday : string.Empty,
                onConfirm = delegate (string date)
                {
                    if (_formUser != null) { _formUser.birthday = date; }
                    SetBirthText();
                }
            });
        }

        #endregion
    }
}
