/*
 * Exercises the WeakCanvas trainings: the five 精细训练 items reached from WeakView, and 空间频率刺激
 * reached from MoveView. OpenWeak logs in with the item's permission and opens the item. Board
 * gathers components under WeakCanvas/Container. Each test then plays its training through clicks,
 * drags and waits, and checks the message dialog and the fields of the uploaded CollectRecord.
 * Route is a breadth-first search that the rainbow path test uses to find a legal walk across the
 * board before it clicks along it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>精细训练 1-5 (WeakView) and 空间频率刺激 (MoveView): the WeakCanvas trainings.</summary>
    public class FineVisionTests
    {
        /// <summary>
        /// The permissions follow "Ctrsxl," in the login. Passing "" still opens the introduction,
        /// but every numbered item shows the not-opened notice.
        /// </summary>
        static void OpenWeak(Session s, string item, string permissions)
        {
            s.SelectTrainee("李明");
            s.LogIn("Ctrsxl," + permissions);
            s.Do("click WeakTrainBtn");
            s.Do("wait 1");
            s.Do("click @精细训练");
            s.Do("click @" + item);
            s.Do("wait 0.5");
        }

        static T[] Board<T>(Session s) where T : Component
        {
            return s.Shown("WeakCanvas/Container").GetComponentsInChildren<T>();
        }

        [Fact]
        public void IntroductionShowsItsPanelAndOneTipButton()
        {
            using (Session s = new Session(true))
            {
                OpenWeak(s, "训练提示", "");
                Assert.True(s.IsShown("WeakView/Canvas/TrainIntrouceItem_weak"));
                s.Do("click WeakView/Canvas/Tipbtn_item");
                Assert.StartsWith("精细训练共有5项", s.Text("TrainText/Label"));
                s.Do("click TrainText/CloseBtn");
                s.Do("click \"@精细视力训练1\"");
                Assert.Equal("您的账号未开通该训练模块，请联系管理员", s.Text("MessageDlg/Label"));
            }
        }

        [Fact]
        public void NumberHexagonTurnsAndFinishesWhenClickedInOrder()
        {
            using (Session s = new Session(true))
            {
                OpenWeak(s, "精细视力训练1", "CtrsxlCtrsxl1");
                // The beginner board has 36 number cells, all with empty labels before the start.
                // Intermediate has 60, and the test switches back to beginner for the run.
                Assert.Equal(36, Board<WeakNumberItem>(s).Length);
                Assert.All(Board<UILabel>(s), l => Assert.Equal("", l.text));
                s.Do("click " + s.Control("难度", "Popup"));
                s.Do("click @中级");
                Assert.Equal(60, Board<WeakNumberItem>(s).Length);
                s.Do("click " + s.Control("难度", "Popup"));
                s.Do("click @初级");

                s.Do("click @开始训练");
                s.Do("wait 1");
                WeakNumberItem[] cells = Board<WeakNumberItem>(s);
                // After a second of running, the cells' parent has turned about 30 degrees (28 to
                // 33).
                Assert.InRange(cells[0].transform.parent.localEulerAngles.z, 28f, 33f);
                // First a deliberate wrong click on 2, then 1 to 36 in order: 37 clicks with 36
                // correct. That gives accuracy 36/37 ≈ 0.973 and completion 1.
                s.Do("click " + Session.PathOf(cells.First(c => c.GetNumber() == 2)));
                for (int n = 1; n <= cells.Length; n++)
                    s.Do("click " + Session.PathOf(cells.First(c => c.GetNumber() == n)));
                s.Do("wait 0.1");
                Assert.Equal("训练完成", s.Text("MessageDlg/Label"));
                TrainServer.CollectRecord r = Assert.Single(s.Server.Data.Records);
                Assert.Equal("精细视力训练1", r.TrainSubCategory);
                Assert.Equal(37, r.ClickCount);
                Assert.Equal(36.0 / 37, r.AccuracyRate, 3);
                Assert.Equal(1, r.CompletionRate);
                s.Do("click EnterBtn");

                // In a second run, clicking 1 to 9 of the 36 cells and then ending gives a second
                // record with completion 9/36 = 0.25.
                s.Do("click @开始训练");
                cells = Board<WeakNumberItem>(s);
                for (int n = 1; n <= 9; n++)
                    s.Do("click " + Session.PathOf(cells.First(c => c.GetNumber() == n)));
                s.Do("click @结束训练");
                s.Do("wait 0.1");
                Assert.Equal(0.25, s.Server.Data.Records[1].CompletionRate, 3);
            }
        }

        [Fact]
        public void FindTheSameOrientationFinishesAfterTenCorrectFinds()
        {
            using (Session s = new Session(true))
            {
                OpenWeak(s, "精细视力训练2", "CtrsxlCtrsxl2");
                // Before the start the board has 9 cells and the target sprite is hidden. 高级
                // raises it to 25 cells.
                Assert.Equal(9, Board<WeakFindItem>(s).Length);
                Assert.False(s.IsShown("Find_Item/bg/TargetSprite"));
                s.Do("click " + s.Control("难度", "Popup"));
                s.Do("click @高级");
                Assert.Equal(25, Board<WeakFindItem>(s).Length);

                s.Do("click @开始训练");
                // In each round exactly one cell's Graph matches the target angle to within 1
                // degree. DeltaAngle handles wraparound, so 359 and 0.5 count as 1.5 apart. The
                // first round adds one wrong click, so ten finds take 11 clicks.
                for (int k = 0; k < 10; k++)
                {
                    float target = s.Shown("Find_Item/bg/TargetSprite").transform.localEulerAngles.z;
                    WeakFindItem[] grid = Board<WeakFindItem>(s);
                    Assert.Single(grid, g => Mathf.Abs(Mathf.DeltaAngle(g.transform.Find("Graph").localEulerAngles.z, target)) < 1);
                    if (k == 0)
                        s.Do("click " + Session.PathOf(grid.First(g => Mathf.Abs(Mathf.DeltaAngle(g.transform.Find("Graph").localEulerAngles.z, target)) > 1)));
                    s.Do("click " + Session.PathOf(grid.First(g => Mathf.Abs(Mathf.DeltaAngle(g.transform.Find("Graph").localEulerAngles.z, target)) < 1)));
                    s.Do("wait 0.1");
                }
                Assert.Equal("训练完成", s.Text("MessageDlg/Label"));
                TrainServer.CollectRecord r = Assert.Single(s.Server.Data.Records);
                Assert.Equal(11, r.ClickCount);
                Assert.Equal(1, r.CompletionRate);
            }
        }

        [Fact]
        public void FindThePictureMovesBetweenPicturesTipsAndFinishesOnTheItem()
        {
            using (Session s = new Session(true))
            {
                OpenWeak(s, "精细视力训练3", "CtrsxlCtrsxl3");
                // Texture names are the Resources paths, because the placeholder textures are
                // named by path. 下一张 and 上一张 switch the background between pictures 1 and 2.
                Assert.Equal("texture/FindPicture/1/item_1", s.Shown("FindPicture_Item/bg/targettex").GetComponent<UITexture>().mainTexture.name);
                s.Do("click @下一张");
                Assert.Equal("texture/FindPicture/2/bg_2", s.Shown("weakFindPictureItem/bg").GetComponent<UITexture>().mainTexture.name);
                s.Do("click @上一张");
                Assert.Equal("texture/FindPicture/1/bg_1", s.Shown("weakFindPictureItem/bg").GetComponent<UITexture>().mainTexture.name);
                // 提示 shows the circle on the item. One click on bg misses and one on item hits, so
                // there are 2 clicks, accuracy 0.5, completion 1, and the target moves on to
                // picture 2.
                s.Do("click @提示");
                Assert.True(s.IsShown("weakFindPictureItem/item/Weak_findpicture_Circle"));
                s.Do("click weakFindPictureItem/bg");
                s.Do("click weakFindPictureItem/item");
                s.Do("wait 0.1");
                Assert.Equal("训练完成", s.Text("MessageDlg/Label"));
                Assert.Equal("texture/FindPicture/2/item_2", s.Shown("FindPicture_Item/bg/targettex").GetComponent<UITexture>().mainTexture.name);
                TrainServer.CollectRecord done = s.Server.Data.Records.Last();
                Assert.Equal((2, 0.5, 1.0), (done.ClickCount, done.AccuracyRate, done.CompletionRate));
            }
        }

        /// <summary>A route from the start cell to the end through cells of the legend's colours in turn.</summary>
        static List<WeakPathItem> Route(WeakPathItem[] cells, int edge, int[] answer)
        {
            // A state is a (cell index, position in the legend cycle) pair. from maps each state
            // to the one it was reached from, and (-1, -1) marks the start so the walk back stops
            // there.
            Dictionary<(int, int), (int, int)> from = new Dictionary<(int, int), (int, int)>();
            Queue<(int, int)> open = new Queue<(int, int)>();
            // The search starts only if cell 0 holds the first legend colour; otherwise the queue
            // stays empty and null is returned.
            if (cells[0].GetItemValue() == answer[0]) { open.Enqueue((0, 0)); from[(0, 0)] = (-1, -1); }
            while (open.Count > 0)
            {
                (int cell, int step) = open.Dequeue();
                // Reaching the last index at any phase ends the search. Following from back to the
                // start and inserting at the front gives the route in click order.
                if (cell == edge * edge - 1)
                {
                    List<WeakPathItem> route = new List<WeakPathItem>();
                    for ((int, int) at = (cell, step); at.Item1 >= 0; at = from[at]) route.Insert(0, cells[at.Item1]);
                    return route;
                }
                // Neighbours are up, down, left and right by index. Left and right become -1 on
                // the first and last column, for example with edge 6 cell 6 has no left, while
                // cell 7 has 1, 13, 6 and 8. Up and down past the board fall outside the bounds
                // check.
                foreach (int next in new[] { cell - edge, cell + edge, cell % edge > 0 ? cell - 1 : -1, cell % edge < edge - 1 ? cell + 1 : -1 })
                {
                    // The next cell must hold the legend colour after the current one, cycling:
                    // with 4 colours the steps go 0, 1, 2, 3, 0, and so on. Keying visits by
                    // (cell, step) lets a cell be reached again at another phase.
                    int nstep = (step + 1) % answer.Length;
                    if (next < 0 || next >= cells.Length || cells[next].GetItemValue() != answer[nstep] || from.ContainsKey((next, nstep))) continue;
                    from[(next, nstep)] = (cell, step);
                    open.Enqueue((next, nstep));
                }
            }
            return null;
        }

        [Fact]
        public void RainbowPathFollowsTheLegendUndoesTheLastCellAndFinishesAtTheEnd()
        {
            using (Session s = new Session(true))
            {
                OpenWeak(s, "精细视力训练4", "CtrsxlCtrsxl4");
                s.Do("click " + s.Control("难度", "Popup"));
                s.Do("click @中级");
                s.Do("click @开始训练");
                UISprite[] legend = s.Shown("LuBiao_Item/grid").GetComponentsInChildren<UISprite>();
                Assert.Equal(4, legend.Length);
                // A legend sprite name carries a number from index 3 on, and subtracting one gives
                // the value GetItemValue reports. For example, "3" there becomes 2.
                int[] answer = legend.Select(l => int.Parse(l.spriteName.Substring(3)) - 1).ToArray();
                // Sorting by GetItemIndex makes array positions match the indexes Route uses for
                // rows and columns. Intermediate gives 36 cells, a 6×6 board.
                WeakPathItem[] cells = Board<WeakPathItem>(s).OrderBy(c => c.GetItemIndex()).ToArray();
                Assert.Equal(36, cells.Length);
                List<WeakPathItem> route = Route(cells, 6, answer);

                // Clicking route[1] a second time undoes it: it is no longer chosen, and after a
                // short wait the line is gone. Clicking the route again from route[1] then reaches
                // the end.
                s.Do("click " + Session.PathOf(route[0]));
                s.Do("click " + Session.PathOf(route[1]));
                Assert.True(route[1].isChoosed);
                Assert.True(s.IsShown("BgItem/line"));
                s.Do("click " + Session.PathOf(route[1]));
                Assert.False(route[1].isChoosed);
                s.Do("wait 0.1");
                Assert.False(s.IsShown("BgItem/line"));
                foreach (WeakPathItem cell in route.Skip(1))
                    s.Do("click " + Session.PathOf(cell));
                s.Do("wait 0.1");
                Assert.Equal("训练完成", s.Text("MessageDlg/Label"));
                Assert.Equal(1, Assert.Single(s.Server.Data.Records).CompletionRate);
            }
        }

        [Fact]
        public void ClockIsRightWhenBothHandsAreWithinFiveDegrees()
        {
            using (Session s = new Session(true))
            {
                OpenWeak(s, "精细视力训练5", "CtrsxlCtrsxl5");
                // Each main-clock hand is dragged to a point 100 units out, at the shown hand's
                // angle plus 0.03 rad (about 1.7 degrees). That lies inside the five-degree
                // tolerance. InvariantCulture keeps the decimal point a dot in the command text.
                Transform shown = s.Shown("Weak_ClockParent/subclock").transform;
                foreach (string hand in new[] { "shizhen", "fenzhen" })
                {
                    float a = shown.Find(hand).localEulerAngles.z * Mathf.Deg2Rad + 0.03f;
                    s.Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag Weak_ClockParent/mainclock/{0} {1} {2}",
                        hand, 100 * Mathf.Cos(a), 100 * Mathf.Sin(a)));
                }
                s.Do("click @确认");
                Assert.Equal("icon_ok", s.Shown("mainclock/result").GetComponent<UISprite>().spriteName);
                Assert.Equal("训练完成", s.Text("MessageDlg/Label"));
                Assert.Equal(1, Assert.Single(s.Server.Data.Records).CompletionRate);
                // After the first success, closing the dialog and waiting 1.1 s starts a new
                // round. Confirming without dragging gives icon_error and a second record with
                // completion 0.
                s.Do("click EnterBtn");
                s.Do("wait 1.1");

                s.Do("click @确认");
                Assert.Equal("icon_error", s.Shown("mainclock/result").GetComponent<UISprite>().spriteName);
                Assert.Equal(0, s.Server.Data.Records[1].CompletionRate);
            }
        }

        [Fact]
        public void SpatialFrequencyPaintsTheTemplateBehindTheMaskUntilItIsDone()
        {
            using (Session s = new Session(true))
            {
                // the art is not here: the test draws the template, a large patch in the middle of the picture
                Texture2D template = (Texture2D)Resources.LoadAll("texture/jingxi/dot/1/")[0];
                Color[] px = new Color[512 * 512];
                for (int y = 56; y < 336; y++)
                    for (int x = 56; x < 336; x++)
                        px[y * 512 + x] = Color.black;
                template.SetPixels(px);

                s.SelectTrainee("李明");
                s.LogIn("Yqydxl,CtrsxlCtrsxl6");
                s.Do("click MoveTrainBtn");
                s.Do("wait 1");
                s.Do("click @空间频率刺激");
                s.Do("click @训练提示");
                Assert.StartsWith("背景是转动的条纹", s.Text("TrainText/Label"));
                s.Do("click TrainText/CloseBtn");
                s.Do("click @空间频率刺激[2]");
                s.Do("wait 0.5");

                Texture before = s.Shown("JingXiItem/cj").GetComponent<UITexture>().mainTexture;
                s.Do("click " + s.Control("刺激类型", "Popup"));
                s.Do("click @扩散圆环");
                // The stripe texture is checked with == null, because a destroyed Unity object
                // compares equal to null.
                Assert.NotSame(before, s.Shown("JingXiItem/cj").GetComponent<UITexture>().mainTexture);
                Assert.True(before == null);   // the stripes it replaced are released
                s.Do("click " + s.Control("刺激类型", "Popup"));
                s.Do("click @条纹");
                // A click 60 units right of the frequency slider's centre sets it to 7.
                s.Do("click " + s.Control("频率", "Slider") + " 60 0");
                Assert.Equal("7", s.Text(s.Control("频率", "InputBg/InputLabel")));

                s.Do("click @开始训练");
                // Starting shows the mask, and after a second the stripe texture has turned.
                Assert.True(s.IsShown("MoveView/FullScreenCanvas/CanvasMaskItem"));
                s.Do("wait 1");
                Assert.NotEqual(0f, s.Shown("JingXiItem/cj").transform.localEulerAngles.z);
                // The click offset by 100, 100 misses and the click with no offset hits. That
                // gives 2 clicks, accuracy 0.5, completion 1, and the mask is removed.
                s.Do("click JingXiItem/tex 100 100");
                s.Do("click JingXiItem/tex");
                s.Do("wait 0.1");
                Assert.Equal("训练完成", s.Text("MessageDlg/Label"));
                Assert.False(s.IsShown("CanvasMaskItem"));
                TrainServer.CollectRecord r = Assert.Single(s.Server.Data.Records);
                Assert.Equal(("空间频率刺激", 2, 0.5, 1.0), (r.TrainSubCategory, r.ClickCount, r.AccuracyRate, r.CompletionRate));
                s.Do("click EnterBtn");

                // Reset goes back to the settings item of WeakCanvas.
                s.Do("click @重置");
                s.Do("wait 0.1");
                Assert.True(s.IsShown("MoveView/Canvas/WeakCanvas/WeakSettingItem"));
            }
        }
    }
}
