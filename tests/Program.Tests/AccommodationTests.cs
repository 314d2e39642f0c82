/*
 * Drives MoveView's 调节训练 menu through a Session. Each test picks a trainee, logs in with a
 * permission string, opens the menu, then clicks, waits and reads widgets by path or by an "@"
 * label. The tests check the introduction panel, the notice for a locked item, the acuity charts'
 * layout and their response to the range, size, brightness and colour settings, that the cross and
 * astigmatism targets stay fixed, and that a full-screen run uploads its record only when it is
 * closed. Each test builds and disposes its own Session.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>调节训练: the seven visual-target charts of MoveView's first menu.</summary>
    public class AccommodationTests
    {
        /// <summary>
        /// The permissions are appended after "Yqydxl," in the login. An empty string grants no
        /// item permission, which is how the locked-item notice is reached.
        /// </summary>
        static void OpenMenu(Session s, string permissions)
        {
            s.SelectTrainee("李明");
            s.LogIn("Yqydxl," + permissions);
            s.Do("click MoveTrainBtn");
            s.Do("wait 1");
            s.Do("click @调节训练");
        }

        /// <summary>The path of the control of a settings row, found by the row's title.</summary>

        static List<Transform> Items(Session s, string path)
        {
            // Only children active in the hierarchy are kept, so inactive children of the
            // container stay out of the counts and comparisons below.
            return s.Shown(path).transform.Cast<Transform>().Where(t => t.gameObject.activeInHierarchy).ToList();
        }

        [Fact]
        public void IntroductionShowsItsPanel()
        {
            using (Session s = new Session(true))
            {
                OpenMenu(s, "");
                s.Do("click @训练提示");
                Assert.True(s.IsShown("MoveView/Canvas/TrainIntrouceItem"));
            }
        }

        [Fact]
        public void ItemWithoutItsPermissionShowsTheNotice()
        {
            using (Session s = new Session(true))
            {
                // Only TjxlSb2 is granted, so C字标 stays locked: it shows the notice, and
                // TrainCanvas is never shown.
                OpenMenu(s, "TjxlSb2");
                s.Do("click @C字标");
                Assert.Equal("您的账号未开通该训练模块，请联系管理员", s.Text("MessageDlg/Label"));
                Assert.False(s.IsShown("TrainCanvas"));
            }
        }

        [Fact]
        public void AcuityChartsDrawTheirRowsAndFollowTheSettings()
        {
            // items[k] and sprites[k] are pairs: every symbol sprite on chart k must start with
            // sprites[k].
            string[] items = { "E字标", "C字标", "数字标", "文字标", "图形视力表" };
            string[] sprites = { "E_Graph", "C_Graph", "number_", "text", "graph_test_" };
            using (Session s = new Session(true))
            {
                OpenMenu(s, "TjxlSb2,TjxlSb3,TjxlSb4,TjxlSb5,TjxlSb6");
                for (int k = 0; k < items.Length; k++)
                {
                    s.Do("click @" + items[k]);
                    s.Do("wait 0.5");
                    List<Transform> chart = Items(s, "TrainCanvas/Container");
                    // The default range gives 16 symbols and 4 row labels, read in order as 0.1,
                    // 0.12, 0.15 and 0.2.
                    Assert.Equal(16 + 4, chart.Count);
                    Assert.Equal(new[] { "0.1", "0.12", "0.15", "0.2" }, chart.Select(t => t.GetComponent<UILabel>()).Where(l => l != null).Select(l => l.text));
                    Assert.All(chart.Select(t => t.GetComponent<UISprite>()).Where(p => p != null), p => Assert.StartsWith(sprites[k], p.spriteName));
                }

                s.Do("click @E字标");
                s.Do("wait 0.5");
                List<Transform> first = Items(s, "TrainCanvas/Container");
                // On the E chart at least one symbol is rotated, and every rotation is a multiple
                // of 90 degrees. Rounding absorbs float error in localEulerAngles.
                Assert.Contains(first, t => t.GetComponent<UISprite>() != null && Mathf.RoundToInt(t.localEulerAngles.z) != 0);
                Assert.All(first.Where(t => t.GetComponent<UISprite>() != null), t => Assert.Equal(0, Mathf.RoundToInt(t.localEulerAngles.z) % 90));
                // Clicking the container replaces the chart: no Transform from the first chart is
                // active afterwards.
                s.Do("click TrainCanvas/Container");
                s.Do("wait 0.1");
                Assert.DoesNotContain(Items(s, "TrainCanvas/Container"), t => first.Contains(t));

                // Control finds a settings row's control by the row's title. Choosing 4.4~4.8
                // widens the chart to 35 symbols and 5 labels, the first of which is 0.25.
                s.Do("click " + s.Control("范围", "Popup"));
                s.Do("click @4.4~4.8");
                List<Transform> wide = Items(s, "TrainCanvas/Container");
                Assert.Equal(35 + 5, wide.Count);
                Assert.Equal("0.25", wide.Select(t => t.GetComponent<UILabel>()).First(l => l != null).text);

                // A plain click on the size slider gives a container scale of about 7.55. The
                // brightness click is offset 150 to the left, which sets brightness to 0.1 on the
                // label and on every item's alpha.
                s.Do("click " + s.Control("大小", "Slider"));
                Assert.Equal(7.55f, s.Shown("TrainCanvas/Container").transform.localScale.x, 2);
                s.Do("click " + s.Control("亮度", "Slider") + " -150 0");
                Assert.Equal("0.1", s.Text(s.Control("亮度", "InputBg/InputLabel")));
                Assert.All(Items(s, "TrainCanvas/Container"), t => Assert.Equal(0.1f, t.GetComponent<UIWidget>().alpha, 3));
                // Picking Color2 closes the picker and turns every item red while the 0.1 alpha
                // stays, so colour and brightness are applied separately.
                s.Do("click " + s.Control("前景色", "TargetSprite"));
                s.Do("click ColorManager/Color2");
                Assert.False(s.IsShown("ColorManager"));
                Assert.All(Items(s, "TrainCanvas/Container"), t =>
                {
                    Color c = t.GetComponent<UIWidget>().color;
                    Assert.Equal((1f, 0f, 0f), (c.r, c.g, c.b));
                    Assert.Equal(0.1f, c.a, 3);
                });

                // Reset brings back the default 20-item chart and a brightness of 1.0.
                s.Do("click @重置");
                Assert.Equal(16 + 4, Items(s, "TrainCanvas/Container").Count);
                Assert.Equal("1.0", s.Text(s.Control("亮度", "InputBg/InputLabel")));
            }
        }

        [Fact]
        public void CrossAndAstigmatismPanelsDrawOneTargetThatClicksDoNotChange()
        {
            using (Session s = new Session(true))
            {
                OpenMenu(s, "TjxlSb1,TjxlSb7");
                foreach (string item in new[] { "标准近交叉视标", "散光盘" })
                {
                    s.Do("click @" + item);
                    s.Do("wait 0.5");
                    // Assert.Single checks that exactly one target is active and returns it, so
                    // the identity check after the click can use it.
                    Transform target = Assert.Single(Items(s, "TrainCanvas/Container"));
                    s.Do("click TrainCanvas/Container");
                    s.Do("wait 0.1");
                    Assert.Same(target, Assert.Single(Items(s, "TrainCanvas/Container")));
                    Assert.Null(s.Shown("TrainCanvas/Container").GetComponentInChildren<UILabel>());
                }
                // This runs after the loop, so it reads the last panel opened, 散光盘.
                Assert.Equal(0.9f, s.Shown("TrainCanvas/Container").transform.localScale.x, 3);
            }
        }

        [Fact]
        public void StartRunsTheChartFullScreenAndClosingUploadsTheResult()
        {
            using (Session s = new Session(true))
            {
                OpenMenu(s, "TjxlSb2");
                s.Do("click @E字标");
                s.Do("wait 0.5");
                s.Do("click " + s.Control("背景色", "TargetSprite"));
                s.Do("click ColorManager/Color4");
                s.Do("click @开始训练");
                // Color4 chosen as the background shows as blue on the full-screen bg.
                Assert.Equal(Color.blue, s.Shown("FullScreenCanvas/bg").GetComponent<UITexture>().color);
                Assert.Equal(20, Items(s, "FullScreenCanvas/Content").Count);
                float before = s.Shown("FullScreenCanvas/Content").transform.localScale.x;
                // During two seconds of running the content's scale changes but stays within 0.1
                // to 7.4, and nothing is uploaded yet.
                s.Do("wait 2");
                float after = s.Shown("FullScreenCanvas/Content").transform.localScale.x;
                Assert.InRange(after, 0.1f, 7.4f);
                Assert.NotEqual(before, after);
                Assert.Empty(s.Server.Data.Records);

                // Closing hides the content and uploads exactly one record.
                s.Do("click FullScreenCanvas/CloseBtn");
                s.Do("wait 0.1");
                Assert.False(s.IsShown("FullScreenCanvas/Content"));
                TrainServer.CollectRecord r = Assert.Single(s.Server.Data.Records);
                Assert.Equal("视觉刺激", r.TrainCategory);
                Assert.Equal("调节训练E字标", r.TrainSubCategory);
                // The duration is the two-second wait plus a little frame time. Completion is
                // duration divided by 900, so 2.0 s gives about 0.00222.
                Assert.InRange(r.TotalDurationSec, 1.9, 2.2);
                Assert.Equal(r.TotalDurationSec / 900, r.CompletionRate, 3);
            }
        }
    }
}
