/*
 * Boots the program through a Session and checks the launch and login screen. The splash fades,
 * and stored PlayerPrefs fill the login form only when the remember flag is set. The login button
 * checks the account, then the password, before any loading dialog appears. A reloaded scene keeps
 * a single message dialog, and closing asks first. Each test writes PlayerPrefs before Boot, so
 * launch reads them.
 */
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class LaunchTests
    {
        [Fact]
        public void LaunchFadesTheSplashAndShowsTheLoginScreenWithTheRememberedAccount()
        {
            using (Session s = new Session())
            {
                // The remember flag set to 1 is what lets the stored account and password fill the
                // form.
                PlayerPrefs.SetInt(Globe.PlayerPrefsKey.isrember, 1);
                PlayerPrefs.SetString(Globe.PlayerPrefsKey.account, "doctor");
                PlayerPrefs.SetString(Globe.PlayerPrefsKey.password, "secret");
                s.Boot();
                Assert.True(s.IsShown("UIRoot/main/blackbg"));
                // The splash needs about three seconds to fade before the login view is up; every
                // test here waits the same.
                s.Do("wait 3");
                Assert.False(s.IsShown("main"));
                Assert.True(s.IsShown("UIRoot/SceneManage/LoginView/LoginBth"));
                Assert.Equal("doctor", s.Shown("Account").GetComponent<UIInput>().value);
                Assert.Equal("secret", s.Shown("Password").GetComponent<UIInput>().value);
                Assert.True(s.Shown("RemberPassTog").GetComponent<UIToggle>().value);
                Assert.False(s.IsShown("MessageDlg"));
            }
        }

        [Fact]
        public void WithoutRememberTheLoginFormStartsEmpty()
        {
            using (Session s = new Session())
            {
                // Only the account is stored, with no remember flag, so the form must stay empty.
                PlayerPrefs.SetString(Globe.PlayerPrefsKey.account, "doctor");
                s.Boot();
                s.Do("wait 3");
                Assert.Equal("", s.Shown("Account").GetComponent<UIInput>().value);
                Assert.False(s.Shown("RemberPassTog").GetComponent<UIToggle>().value);
            }
        }

        [Fact]
        public void LoginChecksTheAccountThenThePasswordBeforeAskingTheServer()
        {
            using (Session s = new Session())
            {
                s.Boot();
                s.Do("wait 3");
                s.Do("click LoginBth");
                Assert.Equal("请输入账号", s.Text("MessageDlg/Label"));
                s.Do("click EnterBtn");
                Assert.False(s.IsShown("MessageDlg"));

                s.Do("type Account doctor");
                s.Do("click LoginBth");
                Assert.Equal("请输入密码", s.Text("MessageDlg/Label"));
                // No loading dialog shows the request was never sent while the password was
                // missing.
                Assert.False(s.IsShown("LodingDlg"));
            }
        }

        [Fact]
        public void AReloadedSceneKeepsTheOneMessageDialog()
        {
            using (Session s = new Session())
            {
                s.Boot();
                s.Do("wait 3");
                UnityEngine.SceneManagement.SceneManager.LoadScene("SampleScene");
                s.Do("wait 1");
                // Reloading the scene must not add a second MessageDlg root, and the click that
                // follows shows the remaining dialog still works.
                Assert.Single(Engine.Roots, r => r.name == "MessageDlg");
                s.Do("click LoginBth");
                Assert.Equal("请输入账号", s.Text("MessageDlg/Label"));
            }
        }

        [Fact]
        public void CloseAsksFirstAndOnlyOkEndsTheProgram()
        {
            using (Session s = new Session())
            {
                s.Boot();
                s.Do("wait 3");
                s.Do("click CloseBtn");
                Assert.Equal("是否退出训练程序?", s.Text("MessageDlg/Label"));
                s.Do("click CancleBtn");
                s.Do("wait 1");
                Assert.False(s.IsShown("MessageDlg"));
                // Cancel only closes the dialog; QuitRequested turns true only after EnterBtn.
                Assert.False(Engine.QuitRequested);

                s.Do("click CloseBtn");
                s.Do("click EnterBtn");
                Assert.True(Engine.QuitRequested);
            }
        }
    }
}
