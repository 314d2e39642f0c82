/*
 * Checks sign-in and what follows it: the login screen's failures and remembered password, the
 * version and account checks made against the test server, the main menu's pages and
 * permission-gated buttons, and the simple views reached from the menu. Most tests log in through
 * Session.LogIn, whose permission string decides which training buttons the account may open; a
 * few boot the program and type at the login screen themselves. Leaving the menu by quitting or
 * through a rejected account check empties the trainee cache and clears the logged-in flag.
 */
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>Sign-in, the account and version checks, the main menu and the simple views behind it.</summary>
    public class ShellTests
    {
        [Fact]
        public void LoginOpensTheMainMenuWithTheUsersNameAndTheEditPasswordButton()
        {
            using (Session s = new Session(true))
            {
                // After login the loading dialog is gone and ChooseView replaces LoginView; the
                // name shown is the server account's, and no trainee is selected yet.
                s.LogIn();
                Assert.False(s.IsShown("LodingDlg"));
                Assert.True(s.IsShown("UIRoot/SceneManage/ChooseView"));
                Assert.False(s.IsShown("LoginView"));
                Assert.Equal("张医生", s.Text("ChooseView/static/topbg/LeftGroup/UserName"));
                Assert.Equal("当前受训者：未选择", s.Text("LeftGroup/TraineeName"));
                Assert.True(s.IsShown("LeftGroup/EditPwdBtn"));
            }
        }

        [Fact]
        public void LoginFailuresShowTheServersMessageOrTheNetworkFailure()
        {
            using (Session s = new Session(true))
            {
                // Booting alone leaves the program at the login screen, so wrong input can be
                // typed; the wait lets the screen come up first.
                s.Boot();
                s.Do("wait 3");
                s.Do("type Account doctor");
                s.Do("type Password wrong");
                s.Do("click LoginBth");
                // The server's refusal is shown after 登录失败: and the loading dialog is closed
                // again.
                Assert.Equal("登录失败:账号或密码错误", s.Text("MessageDlg/Label"));
                Assert.False(s.IsShown("LodingDlg"));
                s.Do("click EnterBtn");

                // With the server stopped, even the right password fails with the network message
                // and the login screen stays up.
                s.Server.Dispose();
                s.Do("type Password Train@2026");
                s.Do("click LoginBth");
                Assert.Equal("连接网络失败", s.Text("MessageDlg/Label"));
                Assert.True(s.IsShown("LoginView"));
            }
        }

        [Fact]
        public void RememberedPasswordIsFilledInOnlyWhenTicked()
        {
            using (Session s = new Session(true))
            {
                s.Boot();
                s.Do("wait 3");
                s.Do("type Account doctor");
                s.Do("type Password Train@2026");
                // Ticking the toggle before login has the account and password kept in
                // PlayerPrefs.json.
                s.Do("click RemberPassTog");
                s.Do("click LoginBth");
                s.Do("wait 2");

                // kept as its md5, not as the password itself, and it signs in as it is
                Assert.DoesNotContain("Train@2026", System.IO.File.ReadAllText(System.IO.Path.Combine(s.DataPath, "PlayerPrefs.json")));
                // The next boot fills the password field with the stored md5 value.
                s.Boot();
                s.Do("wait 3");
                Assert.Equal(Globe.Constans.md5("Train@2026"), s.Shown("Password").GetComponent<UIInput>().value);
                // Unticking the toggle for this login means the following boot fills in neither
                // field.
                s.Do("click RemberPassTog");
                s.Do("click LoginBth");
                s.Do("wait 2");
                Assert.True(s.IsShown("UIRoot/SceneManage/ChooseView"));

                s.Boot();
                s.Do("wait 3");
                Assert.Equal("", s.Shown("Account").GetComponent<UIInput>().value);
                Assert.Equal("", s.Shown("Password").GetComponent<UIInput>().value);
            }
        }

        [Fact]
        public void NewerServerVersionOffersTheUpdateAndOkGoesOnWithoutTheUpdater()
        {
            using (Session s = new Session(true))
            {
                // One above the local version counts as newer.
                s.Server.Versioncode = Globe.Constans.Local_Version + 1;
                s.Boot();
                s.Do("wait 2");
                // The update offer is not up at two seconds but is by three.
                Assert.False(s.IsShown("MessageDlg"));
                s.Do("wait 1");
                Assert.Equal("检测到有最新版本,是否需要更新?", s.Text("MessageDlg/Label"));
                // EnterBtn goes on to the login screen without asking the engine to quit.
                s.Do("click EnterBtn");
                Assert.False(Engine.QuitRequested);
                Assert.True(s.IsShown("LoginView"));
            }
        }

        [Fact]
        public void RejectedAccountCheckLogsOutWithTheServersMessage()
        {
            using (Session s = new Session(true))
            {
                s.LogIn();
                // One cached trainee, so the test can see the cache emptied.
                RalneNex.UserManager.ReplaceAll(new System.Collections.Generic.List<RalneNex.TrainUser> { new RalneNex.TrainUser() });
                // Once the server rejects the account, a later check logs out: the menu is still
                // shown at 55 s and has been replaced by 65 s.
                s.Server.Invalidate("doctor");
                s.Do("wait 55");
                Assert.True(s.IsShown("ChooseView"));
                s.Do("wait 10");
                Assert.Equal("账号已失效，请重新登录", s.Text("MessageDlg/Label"));
                Assert.True(s.IsShown("UIRoot/SceneManage/LoginView"));
                Assert.False(s.IsShown("ChooseView"));
                Assert.Empty(RalneNex.UserManager.All);
                Assert.False(Globe.Constans.isloged);
            }
        }

        [Fact]
        public void ArrowsTurnThePagesAndMoveTheDots()
        {
            using (Session s = new Session(true))
            {
                s.LogIn();
                // The colour of the dot for the page not shown; white marks the current page.
                Color blue = new Color(64f / 255, 101f / 255, 168f / 255);
                s.Do("click PageOne/arrow");
                Assert.Equal(Color.white, s.Shown("jindu/dot2").GetComponent<UISprite>().color);
                Assert.Equal(blue, s.Shown("jindu/dot1").GetComponent<UISprite>().color);
                // The page shown sits at x 0, compared to one decimal.
                Assert.Equal(0f, s.Shown("PageTwo").transform.position.x, 1);

                s.Do("click PageTwo/arrow");
                Assert.Equal(Color.white, s.Shown("jindu/dot1").GetComponent<UISprite>().color);
                Assert.Equal(0f, s.Shown("PageOne").transform.position.x, 1);

                // Dragging the first page 1500 to the left turns to the second page, as the arrow
                // does.
                s.Do("drag grid/PageOne -1500 0");
                Assert.Equal(Color.white, s.Shown("jindu/dot2").GetComponent<UISprite>().color);
                Assert.Equal(0f, s.Shown("PageTwo").transform.position.x, 1);
            }
        }

        [Fact]
        public void TrainingButtonsNeedTheirPermissionThenASelectedTrainee()
        {
            using (Session s = new Session(true))
            {
                // With only Sgkpzs, every training button and ControlGuidBtn is refused; the arrow
                // is clicked only to reach ControlGuidBtn on the second page.
                s.LogIn("Sgkpzs");
                foreach (string button in new[] { "DisTrainBtn", "MoveTrainBtn", "WeakTrainBtn", "ThreeDTrainBtn", "PageOne/arrow", "ControlGuidBtn" })
                {
                    s.Do("click " + button);
                    if (button.EndsWith("arrow")) continue;
                    Assert.Equal("您的账号未开通该训练模块，请联系管理员", s.Text("MessageDlg/Label"));
                    s.Do("click EnterBtn");
                }
                s.Dispose();
            }
            using (Session s = new Session(true))
            {
                // With these four permissions the buttons pass the permission check and stop at
                // the missing trainee instead.
                s.LogIn("Tjxl,Yqydxl,Ctrsxl,Sjsgnxl");
                foreach (string button in new[] { "DisTrainBtn", "MoveTrainBtn", "WeakTrainBtn", "ThreeDTrainBtn" })
                {
                    s.Do("click " + button);
                    Assert.StartsWith("请先在【管理】中选中受训者", s.Text("MessageDlg/Label"));
                    s.Do("click EnterBtn");
                }
            }
        }

        [Fact]
        public void TrainViewOpensWithItsGuideAndItsBackItemReturns()
        {
            using (Session s = new Session(true))
            {
                // Selected before login, so the menu shows the trainee's name.
                s.SelectTrainee("李明");
                s.LogIn("Tjxl");
                Assert.Equal("当前受训者：李明", s.Text("LeftGroup/TraineeName"));
                s.Do("click DisTrainBtn");
                s.Do("wait 1");
                // The training view opens on its guide item, with a menu of two items whose second
                // one returns to ChooseView.
                Assert.True(s.IsShown("UIRoot/SceneManage/TrainView/Canvas/GuaidIntrouceItem_problem"));
                Assert.Equal(new[] { "关于", "返回上一层" }, s.Texts("TrainView/MenueView/Table"));
                Assert.False(s.IsShown("ChooseView"));
                s.Do("click @返回上一层");
                s.Do("wait 1");
                Assert.True(s.IsShown("UIRoot/SceneManage/ChooseView"));
                Assert.False(s.IsShown("TrainView"));
            }
        }

        [Fact]
        public void QuestionsViewChecksEachItemsPermission()
        {
            using (Session s = new Session(true))
            {
                // SgkpzsZswd2 opens 视功能训练问答 but not 基础知识问答, so each item checks a permission of
                // its own.
                s.LogIn("Sgkpzs,SgkpzsZswd2");
                s.Do("click EyeInfoBtn");
                s.Do("wait 1");
                s.Do("click @知识问答");
                s.Do("click @基础知识问答");
                Assert.Equal("您的账号未开通该训练模块，请联系管理员", s.Text("MessageDlg/Label"));
                s.Do("click EnterBtn");
                s.Do("click @视功能训练问答");
                Assert.True(s.IsShown("ProblemCanvas/Container/TrainIntrouceItem_eyetrainproblem"));
                s.Do("click @返回上一层");
                s.Do("wait 1");
                Assert.True(s.IsShown("UIRoot/SceneManage/ChooseView"));
            }
        }

        [Fact]
        public void GuideViewShowsTheAboutTextFromLogin()
        {
            using (Session s = new Session(true))
            {
                // Xlzd opens the guide from the second page; its about text comes from the login.
                s.LogIn("Xlzd");
                s.Do("click PageOne/arrow");
                s.Do("click ControlGuidBtn");
                s.Do("wait 1");
                Assert.StartsWith("视觉训练系统", s.Text("GuaidIntrouceItem_about/Scroll View/Label"));
                Assert.Equal(new[] { "关于", "返回上一层" }, s.Texts("GuaidView/MenueView/Table"));
            }
        }

        [Fact]
        public void QuitLogsOutAndClearsTheTraineeCache()
        {
            using (Session s = new Session(true))
            {
                s.LogIn();
                // One cached trainee that the quit button must clear.
                RalneNex.UserManager.ReplaceAll(new System.Collections.Generic.List<RalneNex.TrainUser> { new RalneNex.TrainUser() });
                s.Do("click ChooseView/static/topbg/LeftGroup/QuitBtn");
                s.Do("wait 1");
                Assert.True(s.IsShown("UIRoot/SceneManage/LoginView"));
                Assert.Empty(RalneNex.UserManager.All);
                Assert.False(Globe.Constans.isloged);
            }
        }

        [Fact]
        public void TipButtonShowsTheTipOfItsTraining()
        {
            using (Session s = new Session(true))
            {
                s.LogIn();
                // Setting _tiptype and calling InstanceTipView directly adds the tip button for
                // that training to ChooseView; the tip text it opens names 融合.
                BaseView view = s.Shown("ChooseView").GetComponent<BaseView>();
                view._tiptype = Globe.TipType.rh2;
                view.InstanceTipView(view.gameObject);
                s.Do("click Tipbtn_item");
                Assert.Contains("融合", s.Text("TrainText/Label"));
                s.Do("click TrainText/CloseBtn");
                Assert.False(s.IsShown("TrainText"));
            }
        }
    }
}
