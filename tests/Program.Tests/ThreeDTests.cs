/*
 * Plays each item of Train3DView through the UI to its end and checks what it reports. Open3D
 * selects a trainee, logs in with Sjsgnxl plus the item's own permission and opens the item from
 * its menu. Each test then reads the item's private state with Session.Field to find the right
 * moves, makes one wrong move, plays the rest, and checks the single record uploaded on completion
 * or on quitting. Setting and Quit go through the settings panel of 3DCanvas, and Plan works out a
 * winning sequence of moves for the 立体视2 board.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>三级视功能 (Train3DView): 同时视 1-9, 融合视 1-2 and 立体视 1-3 on the 3DCanvas.</summary>
    public class ThreeDTests
    {
        /// <summary>
        /// The permission string is Sjsgnxl plus the item's own; with an empty one the menu opens
        /// but its items are refused.
        /// </summary>
        static void Open3D(Session s, string menu, string item, string permission)
        {
            s.SelectTrainee("李明");
            s.LogIn("Sjsgnxl," + permission);
            s.Do("click ThreeDTrainBtn");
            s.Do("wait 1");
            s.Do("click @" + menu);
            s.Do("click @" + item);
            s.Do("wait 0.5");
        }

        /// <summary>
        /// GetComponentsInChildren skips inactive objects, so the count falls as pieces are
        /// cleared.
        /// </summary>
        static T[] Board<T>(Session s) where T : Component
        {
            return s.Shown("3DCanvas/Container").GetComponentsInChildren<T>();
        }

        /// <summary>
        /// Opens the settings panel and clicks the button with that text; the wait lets the board
        /// rebuild.
        /// </summary>
        static void Setting(Session s, string button)
        {
            s.Do("click 3DCanvas/SettingBtn");
            s.Do("click @" + button);
            s.Do("wait 0.5");
        }

        /// <summary>
        /// Leaving through 退出训练 closes 3DCanvas, and for most items this is when the record is
        /// uploaded.
        /// </summary>
        static void Quit(Session s)
        {
            Setting(s, "退出训练");
            Assert.False(s.IsShown("3DCanvas"));
        }

        [Fact]
        public void IntroductionShowsThe3DPanel()
        {
            using (Session s = new Session(true))
            {
                // Without SjsgnxlTss2 the 同时视2 item is refused.
                Open3D(s, "训练须知", "训练说明", "");
                Assert.True(s.IsShown("Train3DView/Canvas/TrainIntrouceItem_threeD"));
                s.Do("click @三级视功能-同时视");
                s.Do("click @同时视2");
                Assert.Equal("您的账号未开通该训练模块，请联系管理员", s.Text("MessageDlg/Label"));
            }
        }

        [Fact]
        public void JoiningTheDotsAlongTheRedFigureFinishesThePicture()
        {
            using (Session s = new Session(true))
            {
                Open3D(s, "三级视功能-同时视", "同时视1", "SjsgnxlTss1");
                object config = Session.Field<object>(s.Shown("3DCanvas").GetComponent<ThreeD_TS_Canvas>(), "tslineconfig");
                UITexture blue = s.Shown("TSlineParent/bg").GetComponent<UITexture>();
                // Turns a texture pixel position into a click offset from the centre of the blue
                // texture.
                System.Func<Vector2, string> at = p => "click TSlineParent/bg " + (p.x - blue.width / 2) + " " + (p.y - blue.height / 2);
                List<Line_Info> lines = Session.Field<List<Line_Info>>(config, "LineList").ToList();
                IList touched = Session.Field<IList>(config, "TouchPointList");
                List<Vector2> dots = Session.Field<List<Vector2>>(config, "PointList");
                Texture[] drawn = { s.Shown("TSlineParent/tex").GetComponent<UITexture>().mainTexture, blue.mainTexture };
                MethodInfo inAnswer = config.GetType().GetMethod("IsInAnswer", BindingFlags.NonPublic | BindingFlags.Instance);
                // A dot that is neither the first line's start nor joined to it in the answer, so
                // the line drawn to it is a wrong one.
                Vector2 stray = dots.First(d => d != lines[0].startPos && !(bool)inAnswer.Invoke(config, new object[] { lines[0].startPos, d }));
                s.Do(at(lines[0].startPos));
                s.Do(at(stray));
                Vector2 middle = (lines[0].startPos + stray) / 2;
                // The wrong line is drawn black; GetPixels runs row by row, so the pixel at (x, y)
                // sits at y × width + x.
                Assert.Equal(Color.black, ((Texture2D)blue.mainTexture).GetPixels()[(int)middle.y * blue.width + (int)middle.x]);

                Vector2? last = null;
                foreach (Line_Info line in lines)
                {
                    // The start is clicked only where the path breaks; if that click left
                    // TouchPointList empty, it is clicked once more to select it.
                    if (last != line.startPos)
                    {
                        s.Do(at(line.startPos));
                        if (touched.Count == 0) s.Do(at(line.startPos));
                    }
                    s.Do(at(line.endPos));
                    last = line.endPos;
                }
                // A different LineList means the next picture was loaded after the last line.
                Assert.NotEqual(lines.Select(l => l.Log()), Session.Field<List<Line_Info>>(config, "LineList").Select(l => l.Log()));
                Assert.All(drawn, t => Assert.True(t == null));   // the finished picture's textures are released

                s.Do("click 3DCanvas/SettingBtn");
                // Clicking the 难度 slider 150 to the right and loading the next picture gives 81
                // dots, read through the list taken earlier.
                s.Do("click " + s.Control("难度", "Slider") + " 150 0");
                Setting(s, "下一幅图");
                Assert.Equal(81, dots.Count);
                Quit(s);
                TrainServer.CollectRecord r = Assert.Single(s.Server.Data.Records);
                Assert.Equal(("同时视", "同时视1"), (r.TrainCategory, r.TrainSubCategory));
                // Accuracy lies strictly between 0 and 1 because of the one wrong line among the
                // right ones.
                Assert.Equal(1 / 3.0, r.CompletionRate, 3);
                Assert.InRange(r.AccuracyRate, 0.01, 0.99);
            }
        }

        [Fact]
        public void NumbersClickedInOrderClearTheBoard()
        {
            using (Session s = new Session(true))
            {
                Open3D(s, "三级视功能-同时视", "同时视2", "SjsgnxlTss2");
                ThreeD_TS_Number_Item[] cells = Board<ThreeD_TS_Number_Item>(s);
                // Each cell's label shows its own _value.
                Assert.Equal(cells.Select(c => c._value.ToString()), cells.Select(c => c.GetComponent<UILabel>().text));
                // Clicking the largest first is out of order; the cells are then clicked from the
                // smallest up, which hides them, leaving the largest for last.
                s.Do("click " + Session.PathOf(cells.OrderBy(c => c._value).Last()));
                foreach (ThreeD_TS_Number_Item c in cells.OrderBy(c => c._value).Take(cells.Length - 1))
                    s.Do("click " + Session.PathOf(c));
                Assert.False(cells[0].gameObject.activeSelf && cells[1].gameObject.activeSelf && cells[2].gameObject.activeSelf);
                // The last cell clears the board, and a new one of the same size is built from new
                // objects.
                s.Do("click " + Session.PathOf(cells.OrderBy(c => c._value).Last()));
                Assert.Equal(cells.Length, Board<ThreeD_TS_Number_Item>(s).Length);
                Assert.NotEqual(cells, Board<ThreeD_TS_Number_Item>(s));

                s.Do("click 3DCanvas/SettingBtn");
                // The slider 150 to the left gives 16 cells on the next picture.
                s.Do("click " + s.Control("难度", "Slider") + " -150 0");
                Setting(s, "下一幅图");
                Assert.Equal(16, Board<ThreeD_TS_Number_Item>(s).Length);
                Quit(s);
                TrainServer.CollectRecord r = Assert.Single(s.Server.Data.Records);
                // Clicks count the wrong first click plus one per cell.
                Assert.Equal(("同时视2", cells.Length + 1), (r.TrainSubCategory, r.ClickCount));
                Assert.Equal(1 / 3.0, r.CompletionRate, 3);
            }
        }

        /// <summary>
        /// Returns a key command that moves the shape back toward the centre on one axis, held for
        /// its distance over 80 seconds: at x 160 this gives "key LeftArrow 2". The invariant
        /// culture keeps a dot as the decimal mark.
        /// </summary>
        static string Hold(Transform moving, bool across)
        {
            float d = across ? moving.localPosition.x : moving.localPosition.y;
            string key = across ? (d > 0 ? "LeftArrow" : "RightArrow") : (d > 0 ? "DownArrow" : "UpArrow");
            return "key " + key + " " + (Mathf.Abs(d) / 80f).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        [Fact]
        public void TheBlueShapeHeldInTheRedFrameForThreeSecondsCounts()
        {
            using (Session s = new Session(true))
            {
                Open3D(s, "三级视功能-同时视", "同时视3", "SjsgnxlTss3");
                Transform moving = s.Shown("Graph_Item_Frame/moveTex").transform;
                s.Do(Hold(moving, true));
                s.Do(Hold(moving, false));
                // After both holds the shape sits within 5 of the frame's centre; held there past
                // 3 s, it is replaced by a new one.
                Assert.InRange(moving.localPosition.x, -5, 5);
                Assert.InRange(moving.localPosition.y, -5, 5);
                s.Do("wait 3.1");
                Assert.NotSame(moving, s.Shown("Graph_Item_Frame/moveTex").transform);

                s.Do("click 3DCanvas/SettingBtn");
                // Size 大 followed by 重新开始 makes the frame 384 wide.
                s.Do("click " + s.Control("尺寸", "Popup"));
                s.Do("click @大");
                Setting(s, "重新开始");
                Assert.Equal(384, s.Shown("Graph_Item_Frame/staticTex").GetComponent<UITexture>().width);
                Quit(s);
                TrainServer.CollectRecord r = Assert.Single(s.Server.Data.Records);
                // The record has two clicks and an accuracy of 0.
                Assert.Equal(("同时视3", 2, 0.0), (r.TrainSubCategory, r.ClickCount, r.AccuracyRate));
                Assert.Equal(1 / 3.0, r.CompletionRate, 3);
            }
        }

        [Fact]
        public void TheOverlapTurnsBlackOnlyWhileTheShapeLiesOnTheFrame()
        {
            using (Session s = new Session(true))
            {
                // the art is not here: the test makes the first frame and shape opaque
                foreach (string art in new[] { "static", "move" })
                {
                    Texture2D t = (Texture2D)Resources.Load("texture/TS_Frame/" + art + "/1");
                    // Filled white so both textures are opaque and an overlap can show.
                    t.SetPixels(Enumerable.Repeat(Color.white, t.width * t.height).ToArray());
                }
                Open3D(s, "三级视功能-同时视", "同时视3", "SjsgnxlTss3");
                UITexture moving = s.Shown("Graph_Item_Frame/moveTex").GetComponent<UITexture>();
                s.Do(Hold(moving.transform, true));
                s.Do(Hold(moving.transform, false));
                // Centred on the frame, the overlap is drawn black; after moving up for 2 s, no
                // black pixel is left.
                Assert.Contains(Color.black, ((Texture2D)moving.mainTexture).GetPixels());
                s.Do("key UpArrow 2");
                Assert.DoesNotContain(Color.black, ((Texture2D)moving.mainTexture).GetPixels());
            }
        }

        [Fact]
        public void MatchingPairsClearTheBoardAndFinish()
        {
            using (Session s = new Session(true))
            {
                Open3D(s, "三级视功能-同时视", "同时视4", "SjsgnxlTss4");
                ThreeD_TS_Connect_Item[] items = Board<ThreeD_TS_Connect_Item>(s);
                // Two items of different _id do not pair, so the board keeps every item.
                s.Do("click " + Session.PathOf(items[0]));
                s.Do("click " + Session.PathOf(items.First(i => i._id != items[0]._id)));
                Assert.Equal(items.Length, Board<ThreeD_TS_Connect_Item>(s).Length);
                // Clicking both items of each _id in turn clears them all.
                foreach (IGrouping<int, ThreeD_TS_Connect_Item> pair in items.GroupBy(i => i._id))
                    foreach (ThreeD_TS_Connect_Item i in pair) s.Do("click " + Session.PathOf(i));
                Assert.Empty(Board<ThreeD_TS_Connect_Item>(s));
                Assert.Equal("训练完成，是否重新开始训练？", s.Text("MessageDlg/Label"));
                TrainServer.CollectRecord r = Assert.Single(s.Server.Data.Records);
                // Clicks count the two wrong ones plus one per item; EnterBtn on the finish
                // message fills the board again.
                Assert.Equal(("同时视4", items.Length + 2, 1.0), (r.TrainSubCategory, r.ClickCount, r.CompletionRate));
                s.Do("click EnterBtn");
                Assert.Equal(items.Length, Board<ThreeD_TS_Connect_Item>(s).Length);
            }
        }

        /// <summary>
        /// Brings an angle into the range 0 to 360: -30 gives 330.
        /// </summary>
        static float Turn(float degrees) { return (degrees % 360 + 360) % 360; }

        [Fact]
        public void TheTimeReadOffTheClockIsJudged()
        {
            using (Session s = new Session(true))
            {
                Open3D(s, "三级视功能-同时视", "同时视5", "SjsgnxlTss5");
                // 0:99 is judged wrong.
                s.Do("type TS_Clock_Parent/Input 0:99");
                s.Do("click TS_Clock_Parent/EnsureBtn");
                Assert.Equal("icon_error", s.Shown("TS_Clock_Parent/result").GetComponent<UISprite>().spriteName);
                for (int round = 0; round < 3; round++)
                {
                    s.Do("wait 1.1");
                    // The hands' z angles become clock angles through 90 - z, so z 90 reads as 0.
                    // A minute is 6 degrees and an hour 30, the hour rounded down since its hand
                    // moves between hours, and hour 0 is written as 12.
                    int minute = Mathf.RoundToInt(Turn(90 - s.Shown("clock/fenzhen").transform.localEulerAngles.z) / 6) % 60;
                    int hour = Mathf.FloorToInt(Turn(90 - s.Shown("clock/shizhen").transform.localEulerAngles.z) / 30);
                    s.Do("type TS_Clock_Parent/Input " + (hour == 0 ? 12 : hour) + ":" + minute.ToString("00"));
                    s.Do("click TS_Clock_Parent/EnsureBtn");
                    Assert.Equal("icon_ok", s.Shown("TS_Clock_Parent/result").GetComponent<UISprite>().spriteName);
                }
                Assert.Equal("训练完成", s.Text("MessageDlg/Label"));
                TrainServer.CollectRecord r = Assert.Single(s.Server.Data.Records);
                // Four answers with three right give accuracy 0.75.
                Assert.Equal(("同时视5", 4, 0.75, 1.0), (r.TrainSubCategory, r.ClickCount, r.AccuracyRate, r.CompletionRate));
            }
        }

        [Fact]
        public void ThePictureAtTheEndOfTheFourthLineIsTheAnswer()
        {
            using (Session s = new Session(true))
            {
                Open3D(s, "三级视功能-同时视", "同时视6", "SjsgnxlTss6");
                TS_FZ_Config config = Session.Field<TS_FZ_Config>(s.Shown("3DCanvas").GetComponent<ThreeD_TS_Canvas>(), "ts_fz_config");
                // answer[3] is the zero-based picture at the end of the fourth line, so f(answer +
                // 1) is right and (answer + 1) % 4 + 1 names another one: answer 3 gives f1.
                s.Do("click TS_FZ_Parent/fzgroup/f" + ((config.answer[3] + 1) % 4 + 1));
                Assert.Equal("icon_error", s.Shown("resultItem").GetComponent<UISprite>().spriteName);
                for (int round = 0; round < 3; round++)
                {
                    // Rounds are 2 s apart.
                    s.Do("wait 2.1");
                    s.Do("click TS_FZ_Parent/fzgroup/f" + (config.answer[3] + 1));
                    Assert.Equal("icon_ok", s.Shown("TS_FZ_Parent/fzgroup/f" + (config.answer[3] + 1) + "/resultItem").GetComponent<UISprite>().spriteName);
                }
                Assert.Equal("训练完成", s.Text("MessageDlg/Label"));
                Assert.Equal(0.75, Assert.Single(s.Server.Data.Records).AccuracyRate, 3);
            }
        }

        [Fact]
        public void ThePictureOnTheTvIsFoundInTheRow()
        {
            using (Session s = new Session(true))
            {
                Open3D(s, "三级视功能-同时视", "同时视7", "SjsgnxlTss7");
                for (int round = 0; round < 4; round++)
                {
                    s.Do("wait 1.1");
                    string shown = s.Shown("Tv/mainTex/bg").GetComponent<UITexture>().mainTexture.name;
                    UITexture[] row = s.Shown("TS_Find_Parent/Grid").GetComponentsInChildren<UITexture>();
                    Assert.Single(row, t => t.mainTexture.name == shown);
                    // Round 0 picks a picture that differs from the TV's and later rounds pick the
                    // match; one wrong pick and three right ones give 0.75.
                    UITexture pick = row.First(t => (t.mainTexture.name == shown) == (round > 0));
                    s.Do("click " + Session.PathOf(pick));
                    Assert.Equal(round > 0 ? "icon_ok" : "icon_error", pick.transform.Find("resultItem").GetComponent<UISprite>().spriteName);
                    // Noise covers the TV after each pick.
                    Assert.True(s.IsShown("Tv/noise"));
                }
                Assert.Equal("训练完成", s.Text("MessageDlg/Label"));
                Assert.Equal(0.75, Assert.Single(s.Server.Data.Records).AccuracyRate, 3);
            }
        }

        [Fact]
        public void PicturesDraggedOntoTheirSlotsFillTheCupboard()
        {
            using (Session s = new Session(true))
            {
                Open3D(s, "三级视功能-同时视", "同时视8", "SjsgnxlTss8");
                Transform cupboard = s.Shown("TS_Move_Parent/guizi").transform;
                System.Func<itemInfo, int, string> dragTo = (item, slot) =>
                {
                    // A drag over the screen distance from the item to the cupboard slot.
                    Vector3 d = UICamera.mainCamera.WorldToScreenPoint(cupboard.GetChild(slot).position) - UICamera.mainCamera.WorldToScreenPoint(item.transform.position);
                    return "drag " + Session.PathOf(item) + " " + d.x + " " + d.y;
                };
                itemInfo[] floor = s.Shown("TS_Move_Parent/floor").GetComponentsInChildren<itemInfo>();
                Vector3 home = floor[0].transform.localPosition;
                // The right slot is the item's own _id; a wrong slot sends the item back home and
                // keeps it shown.
                s.Do(dragTo(floor[0], (floor[0]._id + 1) % 12));
                Assert.True(floor[0].gameObject.activeSelf);
                Assert.Equal(home, floor[0].transform.localPosition);
                foreach (itemInfo item in floor)
                    s.Do(dragTo(item, item._id));
                Assert.All(floor, item => Assert.False(item.gameObject.activeSelf));
                Assert.Equal("训练完成，是否重新开始训练？", s.Text("MessageDlg/Label"));
                TrainServer.CollectRecord r = Assert.Single(s.Server.Data.Records);
                // Thirteen clicks: the wrong drag and twelve right ones.
                Assert.Equal(("同时视8", 13, 1.0), (r.TrainSubCategory, r.ClickCount, r.CompletionRate));
                s.Do("click EnterBtn");
                Assert.All(floor, item => Assert.True(item.gameObject.activeSelf));
            }
        }

        [Fact]
        public void BalloonsPoppedInThirtySecondsAreCounted()
        {
            using (Session s = new Session(true))
            {
                Open3D(s, "三级视功能-同时视", "同时视9", "SjsgnxlTss9");
                BallItem ball = null;
                while (ball == null)
                {
                    s.Do("wait 0.5");
                    // Waits until a live balloon is above the bottom edge of the screen.
                    ball = Board<BallItem>(s).FirstOrDefault(b => !b.isDead && b.transform.localPosition.y > -Screen.height / 2);
                }
                // Green balloons count under blue, the others under red.
                string counter = ball.ItemType == Globe.BallType.ballGreen ? "blue" : "red";
                s.Do("press " + Session.PathOf(ball) + " down");
                Assert.Equal("001", s.Text("panel/" + counter + "/number"));
                // A click on the background is a miss, so one pop and one miss give 0.5; the round
                // ends after 30 s.
                s.Do("click TS_QQ_Contain/clickbg");
                s.Do("wait 3");
                Assert.True(Board<BallItem>(s).Count(b => !b.isDead) > 1, "balloons keep coming");
                s.Do("wait 27");
                Assert.Equal("训练完成，是否重新开始训练？", s.Text("MessageDlg/Label"));
                TrainServer.CollectRecord r = Assert.Single(s.Server.Data.Records);
                Assert.Equal(("同时视9", 2, 0.5, 1.0), (r.TrainSubCategory, r.ClickCount, r.AccuracyRate, r.CompletionRate));
            }
        }

        [Fact]
        public void ArrowsMoveTheTwoDotImagesApartUntilSeenAsOne()
        {
            using (Session s = new Session(true))
            {
                Open3D(s, "三级视功能-融合视", "融合视1", "SjsgnxlRhs1");
                Transform left = s.Shown("ThreeD_RH_CrossItem/left").transform, right = s.Shown("ThreeD_RH_CrossItem/right").transform;
                // Held right and then tapped left, the right image ends between 5 and 15, and the
                // left one mirrors it.
                s.Do("key RightArrow 0.2");
                s.Do("key LeftArrow");
                Assert.InRange(right.localPosition.x, 5, 15);
                Assert.Equal(-right.localPosition.x, left.localPosition.x);
                // 已经看成一个 ends the training and sends its record.
                s.Do("click @已经看成一个");
                Assert.Equal("训练完成", s.Text("MessageDlg/Label"));
                TrainServer.CollectRecord r = Assert.Single(s.Server.Data.Records);
                Assert.Equal(("融合视", "融合视1", 2, 1.0), (r.TrainCategory, r.TrainSubCategory, r.ClickCount, r.CompletionRate));
                s.Do("click EnterBtn");

                s.Do("click 3DCanvas/SettingBtn");
                s.Do("click " + s.Control("尺寸", "Popup"));
                s.Do("click @大");
                Setting(s, "重新开始");
                // Size 大 makes each image 500 wide; quitting after the restart adds no second
                // record.
                Assert.Equal(500, s.Shown("ThreeD_RH_CrossItem/left").GetComponent<UITexture>().width);
                Quit(s);
                Assert.Single(s.Server.Data.Records);
            }
        }

        [Fact]
        public void TheAutomaticModeMovesThePicturesByItself()
        {
            using (Session s = new Session(true))
            {
                Open3D(s, "三级视功能-融合视", "融合视2", "SjsgnxlRhs2");
                Transform right = s.Shown("ThreeD_RH_CrossItem/right").transform;
                // Held left for 0.1 s, the right image sits near -5.
                s.Do("key LeftArrow 0.1");
                Assert.InRange(right.localPosition.x, -6, -4);
                Setting(s, "自动训练");
                // The automatic mode moves it back toward 0 within 2 s; back in manual mode it
                // stays there.
                s.Do("wait 2");
                Assert.InRange(right.localPosition.x, -2, 0);
                Setting(s, "手动训练");
                s.Do("wait 2");
                Assert.InRange(right.localPosition.x, -2, 0);
                Setting(s, "下一幅图");
                // The next picture starts both images at 0.
                Assert.Equal(0, s.Shown("ThreeD_RH_CrossItem/right").transform.localPosition.x);
                s.Do("key RightArrow");
                Quit(s);
                TrainServer.CollectRecord r = Assert.Single(s.Server.Data.Records);
                Assert.Equal(("融合视2", 2), (r.TrainSubCategory, r.ClickCount));
            }
        }

        [Fact]
        public void PairsAtTheSameDepthClearThreeBoards()
        {
            using (Session s = new Session(true))
            {
                Open3D(s, "三级视功能-立体视", "立体视1", "SjsgnxlLts1");
                ThreeD_LT_Connect_Item[] items = Board<ThreeD_LT_Connect_Item>(s);
                // A first item and one of another _id are clicked, then every item of the other
                // ids; the four left are the two pairs that were clicked wrongly.
                s.Do("click " + Session.PathOf(items[0]));
                ThreeD_LT_Connect_Item wrong = items.First(i => i._id != items[0]._id);
                s.Do("click " + Session.PathOf(wrong));
                foreach (ThreeD_LT_Connect_Item i in items.Where(i => i._id != items[0]._id && i._id != wrong._id)) s.Do("click " + Session.PathOf(i));
                Assert.Equal(4, Board<ThreeD_LT_Connect_Item>(s).Length);
                // Three boards of six follow; with six on the first board too, the clicks add up
                // to 2 + 2 + 18 = 22.
                Setting(s, "下一幅图");
                for (int board = 0; board < 3; board++)
                {
                    items = Board<ThreeD_LT_Connect_Item>(s);
                    Assert.Equal(6, items.Length);
                    foreach (IGrouping<int, ThreeD_LT_Connect_Item> pair in items.GroupBy(i => i._id))
                        foreach (ThreeD_LT_Connect_Item i in pair) s.Do("click " + Session.PathOf(i));
                }
                Assert.Equal("训练完成", s.Text("MessageDlg/Label"));
                TrainServer.CollectRecord r = Assert.Single(s.Server.Data.Records);
                Assert.Equal(("立体视", "立体视1", 22, 1.0), (r.TrainCategory, r.TrainSubCategory, r.ClickCount, r.CompletionRate));
            }
        }

        [Fact]
        public void PiecesWalkedIntoLinesClearAGeneratedStereoBoard()
        {
            using (Session s = new Session(true))
            {
                Open3D(s, "三级视功能-立体视", "立体视2", "SjsgnxlLts2");
                LT_DDP_Config config = Session.Field<LT_DDP_Config>(s.Shown("3DCanvas").GetComponent<ThreeD_LT_Canvas>(), "lt_ddp_config");
                int w = config.Horizontal_Numbers;
                LT_DDPItem[] cells = Board<LT_DDPItem>(s).OrderBy(c => c.Index).ToArray();
                int[] before = cells.Select(c => c.Type).ToArray();
                // Tries a swap of a and b on a copy and tells whether either cell then makes a run
                // of three alike across or down.
                System.Func<int, int, bool> clears = (a, b) =>
                {
                    int[] t = (int[])before.Clone();
                    int x = t[a]; t[a] = t[b]; t[b] = x;
                    return new[] { a, b }.Any(i => config.FindHSame(i, t).Count >= 3 || config.FindVSame(i, t).Count >= 3);
                };
                (int, int) wrong = (from a in Enumerable.Range(0, cells.Length) from b in new[] { a + 1, a + w }
                                    where b < cells.Length && (b == a + w || b % w != 0) && before[a] * before[b] != 0 && before[a] != before[b] && !clears(a, b)
                                    select (a, b)).First();
                // wrong is the first pair of neighbours, side by side in one row or one above the
                // other, holding pieces of different kinds (0 is empty) whose swap makes no run;
                // the board is left as it was.
                s.Do("click " + Session.PathOf(cells[wrong.Item1]));
                s.Do("click " + Session.PathOf(cells[wrong.Item2]));
                Assert.Equal(before, cells.Select(c => c.Type));

                // Plan's moves clear the whole board, so completion is 1, and the wrong pair keeps
                // accuracy below 1.
                foreach ((int from, int to) in Plan(before, config))
                {
                    s.Do("click " + Session.PathOf(cells[from]));
                    s.Do("click " + Session.PathOf(cells[to]));
                }
                Assert.Equal("训练完成", s.Text("MessageDlg/Label"));
                TrainServer.CollectRecord r = Assert.Single(s.Server.Data.Records);
                Assert.Equal(("立体视2", 1.0), (r.TrainSubCategory, r.CompletionRate));
                Assert.InRange(r.AccuracyRate, 0.01, 0.99);
                s.Do("click EnterBtn");
                // EnterBtn builds a new board from new objects.
                Assert.NotEqual(cells, Board<LT_DDPItem>(s).OrderBy(c => c.Index));

                // a board where no three alike are left after a line fails
                LT_DDPLogic logic = s.Shown("LT_DDPCanvas").GetComponent<LT_DDPLogic>();
                ThreeD_LT_Canvas canvas = s.Shown("3DCanvas").GetComponent<ThreeD_LT_Canvas>();
                int[] three = new int[w * config.Vertical_Numbers];
                // Cells 0, 1 and 3 hold kind 2 and cells 5 and 7 hold kind 1, with cell 2 empty:
                // moving 3 into 2 clears the 2s and leaves only two 1s, which can never make
                // three.
                three[0] = three[1] = three[3] = 2;
                three[5] = three[7] = 1;
                // Init with the config, the board and the canvas's success and failure callbacks.
                logic.Init(config, three, canvas.OnSuccess, canvas.OnFailed, null);
                LT_DDPItem[] row = Board<LT_DDPItem>(s).OrderBy(c => c.Index).ToArray();
                s.Do("click " + Session.PathOf(row[3]));
                s.Do("click " + Session.PathOf(row[2]));
                Assert.Equal("游戏失败是否重新开始?", s.Text("MessageDlg/Label"));
            }
        }

        /// <summary>The moves (from, to) that clear a 立体视2 board by its rules: a piece steps into an empty neighbour,
        /// a row or column of three or more alike clears. Each kind goes in lines that leave none of it or three or
        /// more, each line laid in a row with a gap (k k _ k k) that its last piece closes. Null when it finds none.</summary>
        static List<(int, int)> Plan(int[] board, LT_DDP_Config config)
        {
            // u is the board being worked on, keep holds the cells of the current line already
            // placed, line the line's cells and steps the moves tried for it; moves gathers the
            // steps of each line that works.
            int w = config.Horizontal_Numbers, size = w * config.Vertical_Numbers;
            int[] u = null;
            List<int> keep = null, line = null;
            List<(int, int)> steps = null, moves = new List<(int, int)>();
            // The neighbours up, down, left and right inside the board; -1 marks a row edge and is
            // dropped.
            IEnumerable<int> Near(int c) => new[] { c - w, c + w, c % w > 0 ? c - 1 : -1, c % w < w - 1 ? c + 1 : -1 }.Where(n => n >= 0 && n < size);
            // The longer of the runs across and down through c.
            int Run(int c) => System.Math.Max(config.FindHSame(c, u).Count, config.FindVSame(c, u).Count);
            // Whether the kind may stand at c without making three; u is put back afterwards.
            bool Fits(int c, int kind) { int was = u[c]; u[c] = kind; bool fits = Run(c) < 3; u[c] = was; return fits; }
            // Moves a piece and records the step.
            void Move(int a, int b) { u[b] = u[a]; u[a] = 0; steps.Add((a, b)); }
            // the nearest free piece of the kind walks to x through empty cells where it makes no line, or else through
            // other pieces that step aside first
            bool Bring(int k, int x)
            {
                // The first pass walks through empty cells only; the second may also go through
                // pieces of other kinds.
                for (int pass = 0; pass < 2; pass++)
                {
                    // Breadth-first from x: next maps each cell reached to its neighbour one step
                    // nearer x, with -1 at x.
                    Dictionary<int, int> next = new Dictionary<int, int> { { x, -1 } };
                    Queue<int> queue = new Queue<int>(new[] { x });
                    while (queue.Count > 0)
                    {
                        int from = queue.Dequeue();
                        foreach (int c in Near(from).Where(c => !next.ContainsKey(c)).ToList())
                        {
                            next[c] = from;
                            // A piece of the kind that is not already part of the line; the path
                            // from it back to x is followed step by step.
                            if (u[c] == k && !keep.Contains(c))
                            {
                                List<int> path = new List<int> { c };
                                while (next[path.Last()] >= 0) path.Add(next[path.Last()]);
                                for (int i = 1; i < path.Count; i++)
                                {
                                    // A piece in the way steps aside to an empty neighbour off the
                                    // path and off the line where it makes no three; with no such
                                    // cell this try fails.
                                    int aside = Near(path[i]).Where(e => u[e] == 0 && !path.Contains(e) && !line.Contains(e) && Fits(e, u[path[i]])).DefaultIfEmpty(-1).First();
                                    if (u[path[i]] != 0 && aside < 0) return false;
                                    if (u[path[i]] != 0) Move(path[i], aside);
                                    Move(path[i - 1], path[i]);
                                }
                                return true;
                            }
                            // A cell is searched through only if the kind could stand there
                            // without making three.
                            if ((u[c] == 0 || pass == 1 && u[c] != k) && Fits(c, k)) queue.Enqueue(c);
                        }
                    }
                }
                return false;
            }
            for (int k = 1; k <= 3; k++)
                for (int n = board.Count(x => x == k); n > 0; )
                {
                    // Line length: up to 5 pieces go in one line, 7 as 4 then 3, otherwise 3, so 8
                    // goes as 3 then 5 and 6 as 3 then 3.
                    int len = n <= 5 ? n : n == 7 ? 4 : 3;
                    bool done = false;
                    for (int start = 0; !done && start < size; start++)
                    {
                        // Skips starts whose line would run past the row's end: with w 8 and len
                        // 5, only columns 0 to 3 are tried.
                        if (start % w > w - len) continue;
                        // Each start is tried on a fresh copy of the board.
                        u = (int[])board.Clone();
                        keep = new List<int>();
                        line = Enumerable.Range(start, len).ToList();
                        steps = new List<(int, int)>();
                        // the cells of the line, the gap (start + 2) last
                        foreach (int x in line.Where(x => x != start + 2).Append(start + 2))
                        {
                            bool last = x == start + 2;
                            // A cell already holding the kind is kept; a cell holding another
                            // piece, or one no piece can reach, ends this start.
                            if (!last && u[x] == k) { keep.Add(x); continue; }
                            if (u[x] != 0 || !Bring(k, x)) break;
                            // A cell other than the gap must not make three yet; the gap must
                            // close a run across of exactly len with fewer than three down, and
                            // then the line is done.
                            if (!last && Run(x) < 3) keep.Add(x);
                            else if (last && config.FindHSame(x, u).Count == len && config.FindVSame(x, u).Count < 3) done = true;
                            else break;
                        }
                    }
                    // No start works for this line, so there is no plan.
                    if (!done) return null;
                    // The line clears, so its cells are emptied before the next line is planned.
                    foreach (int c in line) u[c] = 0;
                    board = u;
                    moves.AddRange(steps);
                    n -= len;
                }
            return moves;
        }

        [Fact]
        public void TheHiddenFigureIsChosenThenItsPiecesSwappedIntoPlace()
        {
            using (Session s = new Session(true))
            {
                Open3D(s, "三级视功能-立体视", "立体视3", "SjsgnxlLts3");
                LT_PingTuLogic logic = s.Shown("LT_PingTuItem").GetComponent<LT_PingTuLogic>();
                // _answerindex is the right choice; the hint is hidden at first.
                int answer = Session.Field<int>(logic, "_answerindex");
                Assert.False(s.IsShown("LT_PingTuItem/mainTexture"));
                // A wrong choice shows the hint, whose texture name with /frame/ replaced by
                // /choose/ is the right choice's texture, at sibling index answer.
                s.Do("click LT_PingTuItem/ChooseGroup/grid/c" + (answer + 1) % 4);
                string hint = s.Shown("LT_PingTuItem/mainTexture").GetComponent<UITexture>().mainTexture.name;
                string chosen = hint.Replace("/frame/", "/choose/");
                Transform choices = s.Shown("ChooseGroup/grid").transform;
                Assert.Equal(answer, choices.Cast<Transform>().Single(c => c.GetComponent<UITexture>().mainTexture.name == chosen).GetSiblingIndex());
                // The right choice hides the hint again.
                s.Do("click LT_PingTuItem/ChooseGroup/grid/c" + answer);
                Assert.False(s.IsShown("LT_PingTuItem/mainTexture"));

                for (int place = 0; place < 4; place++)
                {
                    // Finds the slot holding piece place and swaps it into slot place by clicking
                    // both; a piece already in its place is skipped.
                    int piece = System.Array.IndexOf(logic.NowArry, place);
                    if (piece == place) continue;
                    s.Do("click LT_PingTuItem/TextureGroup/t" + place);
                    s.Do("click LT_PingTuItem/TextureGroup/t" + piece);
                }
                Assert.Equal(new[] { 0, 1, 2, 3 }, logic.NowArry);
                // With the pieces in order the full picture shows, and after 2 s the finish
                // message appears.
                Assert.True(s.IsShown("LT_PingTuItem/mainTexture"));
                s.Do("wait 2.1");
                Assert.Equal("训练完成", s.Text("MessageDlg/Label"));
                TrainServer.CollectRecord r = Assert.Single(s.Server.Data.Records);
                Assert.Equal(("立体视3", 1.0), (r.TrainSubCategory, r.CompletionRate));
                // The wrong choice keeps accuracy between 0 and 1.
                Assert.InRange(r.AccuracyRate, 0.01, 0.99);
            }
        }
    }
}
