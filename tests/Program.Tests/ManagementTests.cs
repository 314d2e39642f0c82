/*
 * Drives the trainee list and the password dialog against a server object whose data the tests
 * read and change directly through s.Server.Data. AddTrainee fills the add form and picks only a
 * year in the date picker. Birth2015 computes the date that choice gives, and Cell reads one cell
 * of a list row by column name. The tests cover empty and filtered lists, form checks in the order
 * the dialogs report them, editing, deleting with confirmation, selection across logins, the
 * password rules, and a second login that makes the server refuse this client's signed calls.
 */
using System.Collections.Generic;
using System.Net.Http;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>Trainee management (用户管理) and the password change, against the server stand-in.</summary>
    public class ManagementTests
    {
        /// <summary>
        /// Picks only a year, confirms the picker and leaves gender at the form's default.
        /// </summary>
        static void AddTrainee(Session s, string name, string phone)
        {
            s.Do("click AddBtn");
            s.Do("type i_name " + name);
            s.Do("click i_birth");
            s.Do("click \"@2015 年\"");
            s.Do("click pOk");
            s.Do("type i_phone " + phone);
            s.Do("click save");
        }

        /// <summary>The date the picker gives when only the year 2015 is picked: today's month and day in 2015.</summary>
        static string Birth2015
        {
            get
            {
                System.DateTime t = System.DateTime.Today;
                // The day is clamped to the month's length in that year; for example, day 29 of
                // February becomes 28. The format matches the list's birthday column.
                return new System.DateTime(2015, t.Month, System.Math.Min(t.Day, System.DateTime.DaysInMonth(2015, t.Month))).ToString("yyyy-MM-dd");
            }
        }

        static string Cell(Session s, int row, string column)
        {
            // Rows are named Row0, Row1 and so on under the list content.
            return s.Text("UserList/Clipper/Content/Row" + row + "/" + column);
        }

        [Fact]
        public void ManagementListsTheAccountsTraineesOrSaysItIsEmpty()
        {
            using (Session s = new Session(true))
            {
                s.SelectTrainee("李明");
                s.LogIn();
                s.Do("click GameBtn");
                s.Do("wait 1");
                Assert.Equal("李明", Cell(s, 0, "C_Name"));
                Assert.Equal("男", Cell(s, 0, "C_Gender"));
                Assert.Equal("2015-03-02", Cell(s, 0, "C_Birthday"));
                Assert.Equal("已选", Cell(s, 0, "SelectBtn/Label"));
                Assert.Equal("", s.Text("EmptyLabel"));

                // Status 0 makes the server stop listing the trainee, so the search reload shows
                // the empty label.
                s.Server.Data.Trainees[0].Status = 0;
                s.Do("click SearchBtn");
                Assert.False(s.IsShown("Row0"));
                Assert.Equal("暂无用户数据，请点击“新增用户”", s.Text("EmptyLabel"));
            }
        }

        [Fact]
        public void AddingATraineeChecksTheFormAndReloadsTheList()
        {
            using (Session s = new Session(true))
            {
                s.LogIn();
                s.Do("click GameBtn");
                s.Do("wait 1");
                s.Do("click AddBtn");
                // An empty form fails on the name first. Once a name and a gender are set, the
                // birth date is checked next.
                s.Do("click save");
                Assert.Equal("请输入姓名", s.Text("MessageDlg/Label"));
                s.Do("click EnterBtn");
                s.Do("type i_name 王芳");
                s.Do("click female");
                s.Do("click save");
                Assert.Equal("请选择出生日期", s.Text("MessageDlg/Label"));
                s.Do("click EnterBtn");
                // Cancel throws away the half-filled form, including the female choice. This is
                // why the saved trainee below has the default gender.
                s.Do("click cancel");

                AddTrainee(s, "王芳", "13800000000");
                Assert.Equal("保存成功", s.Text("MessageDlg/Label"));
                s.Do("click EnterBtn");
                Assert.Equal("王芳", Cell(s, 0, "C_Name"));
                Assert.Equal(Birth2015, Cell(s, 0, "C_Birthday"));
                Assert.Equal("13800000000", Cell(s, 0, "C_Phone"));
                Assert.Equal("男", s.Server.Data.Trainees[0].Sex);
            }
        }

        [Fact]
        public void FilterByNameAndResetShowsAllAgain()
        {
            using (Session s = new Session(true))
            {
                s.LogIn();
                s.Do("click GameBtn");
                s.Do("wait 1");
                AddTrainee(s, "王芳", "1");
                s.Do("click EnterBtn");
                AddTrainee(s, "李明", "2");
                s.Do("click EnterBtn");
                s.Do("type SearchInput 李");
                // The partial name matches one trainee only; Reset clears the input and brings the
                // second row back.
                s.Do("click SearchBtn");
                Assert.Equal("李明", Cell(s, 0, "C_Name"));
                Assert.False(s.IsShown("Row1"));
                s.Do("click ResetBtn");
                Assert.Equal("", s.Shown("SearchInput").GetComponent<UIInput>().value);
                Assert.True(s.IsShown("Row1"));
            }
        }

        [Fact]
        public void EditingATraineeShowsTheChangeInTheList()
        {
            using (Session s = new Session(true))
            {
                s.SelectTrainee("李明");
                s.LogIn();
                s.Do("click GameBtn");
                s.Do("wait 1");
                s.Do("click Row0/EditBtn");
                Assert.Equal("修改用户", s.Text("dlgTitle"));
                Assert.Equal("李明", s.Shown("i_name").GetComponent<UIInput>().value);
                s.Do("type i_name 李明明");
                s.Do("type i_job 学生");
                s.Do("click save");
                s.Do("click EnterBtn");
                Assert.Equal("李明明", Cell(s, 0, "C_Name"));
                Assert.Equal("学生", Cell(s, 0, "C_Job"));
            }
        }

        [Fact]
        public void DeletingTheSelectedTraineeAfterConfirmingClearsTheSelection()
        {
            using (Session s = new Session(true))
            {
                s.SelectTrainee("李明");
                s.LogIn();
                s.Do("click GameBtn");
                s.Do("wait 1");
                s.Do("click Row0/DeleteBtn");
                // StartsWith is used because the confirmation text goes on after the name.
                Assert.StartsWith("确定删除用户「李明」吗？", s.Text("MessageDlg/Label"));
                s.Do("click CancleBtn");
                s.Do("wait 1");
                Assert.True(s.IsShown("Row0"));

                s.Do("click Row0/DeleteBtn");
                s.Do("click EnterBtn");
                s.Do("wait 0.1");
                Assert.Equal("已删除用户：李明", s.Text("MessageDlg/Label"));
                Assert.False(s.IsShown("Row0"));
                // Deleting the selected trainee also clears SelectedUserId and the selection
                // label.
                Assert.Equal("", RalneNex.UserManager.SelectedUserId);
                Assert.Equal("当前未选择受训者", s.Text("SelectedLabel"));
            }
        }

        [Fact]
        public void SelectingATraineeLetsTheTrainingsOpenAndAVanishedOneIsClearedAtTheNextLogin()
        {
            using (Session s = new Session(true))
            {
                // The Tjxl permission is what lets the training button open TrainView once a
                // trainee is selected.
                s.LogIn("Tjxl");
                s.Do("click GameBtn");
                s.Do("wait 1");
                AddTrainee(s, "王芳", "1");
                s.Do("click EnterBtn");
                s.Do("click Row0/SelectBtn");
                Assert.StartsWith("已选中受训者：王芳", s.Text("MessageDlg/Label"));
                s.Do("click EnterBtn");
                s.Do("wait 1");
                Assert.Equal("当前受训者：王芳", s.Text("LeftGroup/TraineeName"));
                s.Do("click DisTrainBtn");
                s.Do("wait 1");
                Assert.True(s.IsShown("UIRoot/SceneManage/TrainView"));

                // The trainee disappears on the server while the user is logged in; the next login
                // finds it gone and clears the selection.
                s.Server.Data.Trainees[0].Status = 0;
                s.Do("click TrainView/static/topbg/LeftGroup/QuitBtn");
                s.Do("wait 1");
                s.Do("type Account doctor");
                s.Do("type Password Train@2026");
                s.Do("click LoginBth");
                s.Do("wait 2");
                Assert.Equal("当前受训者：未选择", s.Text("LeftGroup/TraineeName"));
                Assert.Equal("", RalneNex.UserManager.SelectedUserId);
            }
        }

        [Fact]
        public void PasswordChangeChecksTheFormThenTheServerAndTheNewPasswordLogsIn()
        {
            using (Session s = new Session(true))
            {
                s.Boot();
                s.Do("wait 3");
                s.Do("type Account doctor");
                s.Do("type Password Train@2026");
                // Remember is switched on so the next Boot refills the form with the stored
                // password.
                s.Do("click RemberPassTog");
                s.Do("click LoginBth");
                s.Do("wait 2");
                s.Do("click EditPwdBtn");
                s.Do("type OldInput Wrong@2026");
                s.Do("type NewInput Better#2027");
                // The checks come in this order: the new passwords must match, then the
                // special-character rule, then the server's old-password check.
                s.Do("type ConfirmInput Better#2028");
                s.Do("click OkBtn");
                Assert.Equal("两次输入的新密码不一致", s.Text("TipLabel"));
                s.Do("type NewInput better2027");
                s.Do("type ConfirmInput better2027");
                s.Do("click OkBtn");
                Assert.Equal("密码必须包含特殊字符", s.Text("TipLabel"));
                s.Do("type NewInput Better#2027");
                s.Do("type ConfirmInput Better#2027");
                s.Do("click OkBtn");
                Assert.Equal("旧密码错误", s.Text("TipLabel"));
                s.Do("type OldInput Train@2026");
                s.Do("click OkBtn");
                Assert.Equal("密码修改成功", s.Text("MessageDlg/Label"));
                Assert.False(s.IsShown("EditPasswordDialog"));

                s.Boot();
                s.Do("wait 3");
                // The remembered field holds the MD5 of the new password, and logging in with it
                // reaches ChooseView.
                Assert.Equal(Globe.Constans.md5("Better#2027"), s.Shown("Password").GetComponent<UIInput>().value);
                s.Do("click LoginBth");
                s.Do("wait 2");
                Assert.True(s.IsShown("UIRoot/SceneManage/ChooseView"));
            }
        }

        [Fact]
        public void RefusedRequestsShowTheFailureTheServerGives()
        {
            using (Session s = new Session(true))
            {
                s.LogIn();
                // the same account signs in elsewhere: this client's token no longer signs its calls
                using (HttpClient c = new HttpClient())
                    c.PostAsync(s.Server.Url + "train/login", new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { "loginname", "doctor" }, { "password", Globe.Constans.md5("Train@2026") }
                    })).Result.Dispose();
                // The second login made by the HttpClient above replaced this client's token. The
                // list load and the save below are both refused, and the dialog shows the server's
                // reason after its own prefix.
                s.Do("click GameBtn");
                s.Do("wait 1");
                Assert.Equal("加载失败：sign 签名校验失败", s.Text("MessageDlg/Label"));
                s.Do("click EnterBtn");
                s.Do("click AddBtn");
                s.Do("type i_name 王芳");
                s.Do("click i_birth");
                s.Do("click pOk");
                s.Do("click save");
                Assert.Equal("保存失败：sign 签名校验失败", s.Text("MessageDlg/Label"));
            }
        }
    }
}
