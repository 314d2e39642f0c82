/*
 * Plays the search games with pointer-level input. ClickAt turns an object's world position into
 * screen pixels and sends move, down and up, so whether a click hits depends on where the pointer
 * lands, with offsets used to miss on purpose. Tip reads the newest floating label, and TimeLeft
 * reads the progress slider as a fraction, where the asserts treat 1/180 as one second. Bubbles
 * picks bubbles by name so that their sum either meets the target or passes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>找数字, 泡泡数字, 孪生彩色 and 大家来找茬: games of looking for things on the picture.</summary>
    public class GamesSearchTests
    {
        /// <summary>Moves the mouse onto the object (plus an offset in screen pixels) and clicks the left button there.</summary>
        static void ClickAt(Session s, Transform t, float dx = 0, float dy = 0)
        {
            Vector3 p = UICamera.mainCamera.WorldToScreenPoint(t.position);
            // Invariant formatting writes a period as the decimal separator under any culture.
            string at = FormattableString.Invariant($"mouse {p.x + dx} {p.y + dy}");
            s.Do(at);
            // Down and up go to the same point, so the game sees a click and not a drag.
            s.Do(at + " down");
            s.Do(at + " up");
        }

        static void Click(Session s, Transform t) { s.Do("click \"" + Player.Commands.PathOf(t.gameObject) + "\""); }

        /// <summary>The newest tip floating up under that object.</summary>
        static string Tip(Session s, string path)
        {
            Transform t = s.Shown(path).transform;
            // The last child is the most recently added tip.
            return t.GetChild(t.childCount - 1).GetComponent<UILabel>().text;
        }

        static float TimeLeft(Session s) { return s.Shown("Progress_Item/Progress").GetComponent<UISlider>().value; }

        [Fact]
        public void FindNumberFindsTheDigitsUnderTheMagnifierThenShowsTheNextPicture()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 1, "找数字");
                // Less than one second of the clock may be gone right after the game opens.
                Assert.True(TimeLeft(s) > 1 - 1f / 180, "the click that opened the game cost no time");
                Transform picture = s.Shown("GamePandaNumParent/bg/1").transform;
                ClickAt(s, picture.Find("3"));
                Assert.Equal("找到数字3", Tip(s, "GamePandaNumParent/magnify"));
                Assert.False(picture.Find("3").gameObject.activeSelf);
                Assert.Equal(new[] { "1", "2", "4", "5", "6", "7", "8", "9", "10" }, s.Texts("GamePandaNumParent/Grid"));
                s.Do("wait 1");
                float left = TimeLeft(s);
                // Forty pixels right of digit 4 misses it. The 2-second penalty is 2/180 ≈ 0.0111
                // of the slider, and the range allows up to 0.1 seconds of normal ticking on top.
                ClickAt(s, picture.Find("4"), 40, 0);
                Assert.Equal("未找到 -2s", Tip(s, "GamePandaNumParent/magnify"));
                Assert.InRange(left - TimeLeft(s), 2f / 180, 2.1f / 180);
                Assert.True(picture.Find("4").gameObject.activeSelf);

                // The nine digits left finish the picture, and the newest tip names the last one
                // found.
                foreach (string n in new[] { "1", "2", "4", "5", "6", "7", "8", "9", "10" })
                    ClickAt(s, picture.Find(n));
                Assert.Equal("找到数字10", Tip(s, "GamePandaNumParent/magnify"));
                // After the 1.5-second change the second picture is shown, the first is hidden,
                // and the grid again lists ten digits.
                s.Do("wait 1.5");
                Assert.Equal("texture/game/pandanum/2", s.Shown("GamePandaNumParent/bg").GetComponent<UITexture>().mainTexture.name);
                Assert.False(s.IsShown("GamePandaNumParent/bg/1"));
                Assert.False(s.IsShown("GamePandaNumParent/ChangeScene"));
                Assert.Equal(10, s.Texts("GamePandaNumParent/Grid").Count);

                picture = s.Shown("GamePandaNumParent/bg/2").transform;
                ClickAt(s, picture.Find("7"));
                s.Do("mouse 0 0");
                // A full 180-second wait empties the clock.
                s.Do("wait 180");
                Assert.Equal("您已超时，按继续重新开始", s.Text("GamePandaNumParent/Next/Label"));
                s.Do("click GamePandaNumParent/Next/btn");
                Assert.False(s.IsShown("GamePandaNumParent/Next"));
                // The restart shows the found digit again and refills the grid.
                Assert.True(picture.Find("7").gameObject.activeSelf);
                Assert.Equal(10, s.Texts("GamePandaNumParent/Grid").Count);
            }
        }

        /// <summary>Bubbles adding up to the sum (over: one past it, never meeting it on the way).</summary>
        static List<Transform> Bubbles(Transform bg, int sum, bool over)
        {
            List<Transform> picked = new List<Transform>();
            while (sum > 0)
            {
                // Without over, each pick takes min(sum, 9): 23 gives 9, 9, 5. With over, 9 is
                // taken while sum ≥ 10, 8 at exactly 9, otherwise sum + 1. So 23 gives 9, 9, 6
                // (running total 9, 18, 24), and 9 gives 8, 2 (running total 8, 10); neither
                // running total ever equals the target.
                int d = !over ? Math.Min(sum, 9) : sum >= 10 ? 9 : sum == 9 ? 8 : sum + 1;
                // Excluding bubbles already picked lets a repeated digit use different bubbles.
                // First throws if no unpicked bubble has that name.
                picked.Add(bg.Cast<Transform>().First(b => b.name == d.ToString() && !picked.Contains(b)));
                sum -= d;
            }
            return picked;
        }

        [Fact]
        public void NumberBubblesGoWhenTheyAddUpToTheTarget()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 3, "泡泡数字");
                Transform bg = s.Shown("GameCleanNumberParent/bg").transform;
                Assert.Equal(144, bg.childCount);
                Assert.Equal("9", s.Text("Number_Item[2]/Number"));
                List<Transform> picked = Bubbles(bg, int.Parse(s.Text("TargetNumber_Item/Number")), true);
                foreach (Transform b in picked)
                    Click(s, b);
                // Passing the target removes nothing and leaves the picked bubbles white.
                Assert.All(picked, b => Assert.Equal(Color.white, b.GetComponent<UISprite>().color));
                Assert.Equal(144, bg.childCount);

                picked = Bubbles(bg, int.Parse(s.Text("TargetNumber_Item/Number")), false);
                foreach (Transform b in picked)
                    Click(s, b);
                Assert.Equal(144 - picked.Count, bg.childCount);
                // The counter drops by the number of bubbles removed.
                Assert.Equal((9 - picked.Count).ToString(), s.Text("Number_Item[2]/Number"));
                // Clears further targets until the counter reaches 0. The board emptying or nine
                // passes also end the loop.
                for (int i = 0; i < 9 && bg.childCount > 0; i++)
                    foreach (Transform b in Bubbles(bg, int.Parse(s.Text("TargetNumber_Item/Number")), false))
                        Click(s, b);
                Assert.Equal("0", s.Text("Number_Item[2]/Number"));
                Assert.Equal("恭喜成功完成，即将进入下一关", s.Text("GameCleanNumberParent/TipLabel"));
                s.Do("wait 2");
                // Level 2 starts with the counter at 13 and a full board of 144.
                Assert.Equal("2", s.Text("Number_Item[1]/Number"));
                Assert.Equal("13", s.Text("Number_Item[2]/Number"));
                Assert.Equal(144, bg.childCount);

                s.Do("wait 61");
                Assert.Equal("您已超时，按继续重新开始", s.Text("GameCleanNumberParent/Next/Label"));
                s.Do("click GameCleanNumberParent/Next/btn");
                Assert.False(s.IsShown("GameCleanNumberParent/Next"));
                Assert.Equal(144, bg.childCount);
            }
        }

        [Fact]
        public void TwinShapesGoInPairsAndAWrongPairStartsTheLevelAgain()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 1, "孪生彩色");
                Transform bg = s.Shown("GameCatchBrotherParent/bg").transform;
                Assert.Equal(6, bg.childCount);
                ClickAt(s, bg.GetChild(0));
                s.Do("wait 0.5");
                // Half a second after the first click, its light is fully shown.
                Assert.Equal(1f, bg.GetChild(0).Find("light").GetComponent<UISprite>().alpha);
                // A second shape with a different name is a wrong pair. The board is emptied until
                // the tip button starts the level again.
                ClickAt(s, bg.Cast<Transform>().First(t => t.name != bg.GetChild(0).name));
                Assert.Equal("选择错误,请选择相同的两个图形", s.Text("GameCatchBrotherParent/TipLabel"));
                Assert.Equal(0, bg.childCount);
                s.Do("click TipLabel/btn");
                Assert.False(s.IsShown("GameCatchBrotherParent/TipLabel"));

                for (int left = 6; left > 0; left -= 2)
                {
                    Assert.Equal(left, bg.childCount);
                    Transform one = bg.GetChild(0);
                    ClickAt(s, one);
                    // The twin is the last child sharing the first child's name, so each pass
                    // removes one pair: 6, 4, then 2 shapes left.
                    ClickAt(s, bg.Cast<Transform>().Last(t => t.name == one.name));
                }
                Assert.Equal("恭喜过关，即将进入下一关", s.Text("GameCatchBrotherParent/TipLabel"));
                s.Do("wait 2");
                Assert.Equal("2", s.Text("Number_Item/Number"));
                Assert.Equal(8, bg.childCount);

                // Forty seconds runs out level 2's clock, and the restart keeps its eight shapes.
                s.Do("wait 40");
                Assert.Equal("您已超时，按确定重新开始", s.Text("GameCatchBrotherParent/TipLabel"));
                s.Do("click TipLabel/btn");
                Assert.Equal(8, bg.childCount);
            }
        }

        [Fact]
        public void SpotTheDifferenceCountsTheDifferencesFoundOnTheRightPicture()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 1, "大家来找茬");
                Transform spots = s.Shown("GameFindDiffParent/rightbg/1").transform;
                // A click on the left picture costs no time and only prompts to use the right one.
                ClickAt(s, s.Shown("GameFindDiffParent/leftbg").transform);
                Assert.Equal("请在右图点击", Tip(s, "GameFindDiffParent"));
                // the 5th difference, 110 high on the 850-high picture, is 90 high on the 700-high one shown
                float left = TimeLeft(s);
                // Forty-eight pixels above the spot's anchor misses, while 40 hits, so the hit
                // area's top edge lies between the two.
                ClickAt(s, spots.Find("5"), 0, 48);
                Assert.Equal("未点中-2s", Tip(s, "GameFindDiffParent"));
                Assert.InRange(left - TimeLeft(s), 2f / 180, 2.1f / 180);
                ClickAt(s, spots.Find("5"), 0, 40);
                Assert.Equal("找到一处不同", Tip(s, "GameFindDiffParent"));
                Assert.True(s.IsShown("rightbg/1/5/GameFindDiffCircle"));
                Assert.Equal("1/5", s.Text("TargetNumber_Item/Number"));

                foreach (string n in new[] { "1", "2", "3", "4" })
                    ClickAt(s, spots.Find(n));
                Assert.Equal("恭喜过关！", Tip(s, "GameFindDiffParent"));
                // While the finished pictures fade, the five circles sit on the fading copy of the
                // right picture. After 1.5 seconds that copy holds none.
                Transform fading = s.Shown("GameFindDiffParent/ChangeScene/rightbg").transform;
                Assert.Equal(5, fading.childCount); // the circles fade out with the finished pictures
                s.Do("wait 1.5");
                Assert.Equal(0, fading.childCount);
                Assert.Equal("texture/game/finddiff/2s", s.Shown("GameFindDiffParent/rightbg").GetComponent<UITexture>().mainTexture.name);
                // The next picture starts the count at 0/5.
                Assert.Equal("0/5", s.Text("TargetNumber_Item/Number"));

                s.Do("wait 180");
                Assert.Equal("您已超时，按继续重新开始", s.Text("GameFindDiffParent/Next/Label"));
                s.Do("click GameFindDiffParent/Next/btn");
                Assert.False(s.IsShown("GameFindDiffParent/Next"));
                // After the timeout restart, spots of the second picture count again.
                ClickAt(s, s.Shown("GameFindDiffParent/rightbg/2/1").transform);
                Assert.Equal("1/5", s.Text("TargetNumber_Item/Number"));
            }
        }
    }
}
