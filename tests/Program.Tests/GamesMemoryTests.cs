/*
 * Tests for five GameCanvas puzzles play wins, wrong answers and timeouts through the session and
 * read the screen back. The colour test watches lamp colours while the countdown slider is full,
 * records the order they light in, and clicks them back in that order. The number test sums digit
 * sprites named number_N, and the memory test compares picture texture names before and after
 * Next. The Sudoku tests read each cell's digit sprite, complete the grid with a backtracking
 * solver, and then type or click digits in. The 连接 test builds the level list with
 * GameLianJieSetting and turns every tile to the angle its level data names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>色彩大师, 数字猎人, 记忆大师, 数独 and 连接 on the GameCanvas.</summary>
    public class GamesMemoryTests
    {
        /// <summary>
        /// The slider stays at 1 while the lamps are being shown and drops once the answer time
        /// starts.
        /// </summary>
        static float Countdown(Session s) { return s.Shown("Progress_Item/Progress").GetComponent<UISlider>().value; }

        /// <summary>Watches the lamps until the countdown starts and returns those that lit up, in order.</summary>
        static List<UISprite> WatchLamps(Session s)
        {
            UISprite[] lamps = s.Shown("GameSeCaiParent/bg").GetComponentsInChildren<UISprite>();
            Color[] off = lamps.Select(l => l.color).ToArray();
            bool[] lit = new bool[lamps.Length];
            List<UISprite> seen = new List<UISprite>();
            // Polls every 0.25 s, at most 80 times (20 s), while the slider is full; each lamp's
            // colour at the start is taken as its unlit colour.
            for (int t = 0; t < 80 && Countdown(s) == 1f; t++)
            {
                s.Do("wait 0.25");
                for (int i = 0; i < lamps.Length; i++)
                {
                    // A lamp is recorded when it changes from unlit to lit. One lit twice with a
                    // dark gap between is recorded twice, while one that stays lit is recorded
                    // once.
                    if (lamps[i].color != off[i] && !lit[i]) seen.Add(lamps[i]);
                    lit[i] = lamps[i].color != off[i];
                }
            }
            return seen;
        }

        static void ClickLamps(Session s, List<UISprite> order)
        {
            foreach (UISprite lamp in order)
            {
                s.Do("click " + Session.PathOf(lamp));
                s.Do("wait 0.7");
            }
        }

        [Fact]
        public void ColourMasterIsWonByClickingTheLampsInTheOrderTheyLit()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 2, "色彩大师");
                UISprite[] lamps = s.Shown("GameSeCaiParent/bg").GetComponentsInChildren<UISprite>();
                List<UISprite> order = WatchLamps(s);
                Assert.Equal(4, order.Count);
                ClickLamps(s, order);
                Assert.Equal("恭喜,你做对了", s.Text("GameSeCaiParent/Next/Label"));

                s.Do("click Next/btn");
                order = WatchLamps(s);
                Assert.Equal(5, order.Count);
                // Replacing the first lamp with any different lamp makes the order wrong.
                order[0] = lamps.First(l => l != order[0]);
                ClickLamps(s, order);
                Assert.Equal("太遗憾了,你做错了", s.Text("GameSeCaiParent/Next/Label"));

                s.Do("click Next/btn");
                Assert.Equal(5, WatchLamps(s).Count);
                // Waiting 60 s without answering times the round out.
                s.Do("wait 60");
                Assert.Equal("您已超时，按继续重新开始", s.Text("GameSeCaiParent/Next/Label"));
            }
        }

        static UISprite[] Digits(Session s) { return s.Shown("GameShuZIParent/bg").GetComponentsInChildren<UISprite>(); }

        /// <summary>
        /// Each digit sprite is named number_N, and the Ns are summed; for example, number_3 and
        /// number_8 give 11.
        /// </summary>
        static int Sum(Session s) { return Digits(s).Sum(d => int.Parse(d.spriteName.Substring("number_".Length))); }

        [Fact]
        public void NumberHunterAsksForTheSumOfTheDriftingDigits()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 3, "数字猎人");
                Assert.Equal(2, Digits(s).Length);
                // One more than the sum is always wrong, and once the answer is given the input
                // panel hides.
                s.Do("type Submit/Input " + (Sum(s) + 1));
                s.Do("click Submit/Continue");
                Assert.Equal("太遗憾了,你做错了", s.Text("GameShuZIParent/Next"));
                Assert.False(s.IsShown("Submit"));

                s.Do("click Next/btn");
                Assert.Equal(2, Digits(s).Length);
                s.Do("type Submit/Input " + Sum(s));
                s.Do("click Submit/Continue");
                Assert.Equal("恭喜,你做对了", s.Text("GameShuZIParent/Next"));

                s.Do("click Next/btn");
                // A correct answer adds one digit for the next round.
                Assert.Equal(3, Digits(s).Length);
                Vector3 start = Digits(s)[0].transform.localPosition;
                s.Do("wait 90");
                Assert.Equal("您已超时，按继续重新开始", s.Text("GameShuZIParent/Next"));
                // After 90 s the digits have moved, and each lies within ±700 horizontally and
                // ±350 vertically.
                Assert.NotEqual(start, Digits(s)[0].transform.localPosition);
                Assert.All(Digits(s), d => Assert.True(Mathf.Abs(d.transform.localPosition.x) <= 700 && Mathf.Abs(d.transform.localPosition.y) <= 350));
            }
        }

        static UITexture[] Pictures(Session s) { return s.Shown("GameJiYiParent/Grid").GetComponentsInChildren<UITexture>(); }

        /// <summary>
        /// A picture with a child shows a mark, read as that child's sprite name; null means the
        /// picture is unmarked.
        /// </summary>
        static string Mark(UITexture t) { return t.transform.childCount > 0 ? t.GetComponentInChildren<UISprite>().spriteName : null; }

        [Fact]
        public void MemoryMasterIsWonByFindingThePictureSwappedIn()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 2, "记忆大师");
                List<string> swappedIn = new List<string>();
                for (int round = 0; round < 3; round++)
                {
                    // Texture names are recorded before Next replaces one picture, so the single
                    // new name afterwards identifies the swap.
                    string[] shown = Pictures(s).Select(t => t.mainTexture.name).ToArray();
                    s.Do("click Next/btn");
                    Assert.Equal("请点击被替换的图片", s.Text("GameJiYiParent/Next/Label"));
                    UITexture swapped = Assert.Single(Pictures(s), t => !shown.Contains(t.mainTexture.name));
                    swappedIn.Add(swapped.mainTexture.name);
                    // Round 1, the second round, clicks a wrong picture; the other rounds click
                    // the right one.
                    UITexture pick = round == 1 ? Pictures(s).First(t => t != swapped) : swapped;
                    s.Do("click " + Session.PathOf(pick));
                    Assert.Equal(round == 1 ? "太遗憾了,你做错了" : "恭喜,你做对了", s.Text("GameJiYiParent/Next/Label"));
                    // The swapped picture is marked right either way, and a wrong pick is marked
                    // with icon_error.
                    Assert.Equal("icon_ok", Mark(swapped));
                    Assert.Equal(round == 1 ? "icon_error" : "icon_ok", Mark(pick));
                    s.Do("click Next/btn");
                    Assert.All(Pictures(s), t => Assert.Null(Mark(t)));
                }
                // Over the three rounds, the swapped-in pictures are not all the same.
                Assert.True(swappedIn.Distinct().Count() > 1);

                s.Do("wait 60");
                Assert.Equal("您已超时，按继续重新开始", s.Text("GameJiYiParent/Next/Label"));
                s.Do("click Next/btn");
                Assert.StartsWith("请先记住这些图片", s.Text("GameJiYiParent/Next/Label"));
            }
        }

        /// <summary>
        /// itemidV*9+itemidH orders the cells row by row, so index i is row i/9 and column i%9.
        /// </summary>
        static ShuDuItem[] Cells(Session s) { return s.Shown("GameShuDuParent").GetComponentsInChildren<ShuDuItem>().OrderBy(c => c.itemidV * 9 + c.itemidH).ToArray(); }

        static int Digit(ShuDuItem c)
        {
            Transform n = c.transform.Find("number");
            // A hidden number child means the cell is blank, which is read as 0.
            return n.gameObject.activeSelf ? int.Parse(n.GetComponent<UISprite>().spriteName.Substring("number_".Length)) : 0;
        }

        static bool Marked(ShuDuItem c) { return c.transform.Find("resultItem") != null; }

        static IEnumerable<int> Peers(int i)
        {
            // Peers share the row (i/9), the column (i%9) or the 3×3 box (band i/27, box column
            // i%9/3). For example, cells 40 and 30 both lie in band 1 and box column 1, and every
            // cell has 20 peers.
            return Enumerable.Range(0, 81).Where(p => p != i && (p / 9 == i / 9 || p % 9 == i % 9 || (p / 27 == i / 27 && p % 9 / 3 == i % 9 / 3)));
        }

        /// <summary>The grid as shown (0 = blank), completed by backtracking.</summary>
        static int[] Solution(ShuDuItem[] cells)
        {
            int[] g = cells.Select(Digit).ToArray();
            Func<bool> solve = null;
            solve = () =>
            {
                // g is filled in place: the first 0 takes the lowest digit that no peer holds, and
                // the rest of the grid is solved recursively. At a dead end the cell is reset to 0
                // and the next digit is tried.
                int i = Array.IndexOf(g, 0);
                if (i < 0) return true;
                for (g[i] = 1; g[i] <= 9; g[i]++)
                    if (Peers(i).All(p => g[p] != g[i]) && solve()) return true;
                g[i] = 0;
                return false;
            };
            // The shown grid must have a completion, or the test fails here.
            Assert.True(solve());
            return g;
        }

        static void Submit(Session s)
        {
            // Next first asks for confirmation, and EnterBtn then submits the grid.
            s.Do("click Next/btn");
            Assert.Equal("数独填写完毕？点击确认提交结果", s.Text("MessageDlg/Label"));
            s.Do("click EnterBtn");
        }

        [Fact]
        public void SudokuTakesDigitsFromKeysAndPanelAndChecksTheGrid()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 3, "数独");
                ShuDuItem[] cells = Cells(s);
                int[] solution = Solution(cells);
                ShuDuItem fixedCell = cells.First(c => Digit(c) != 0);
                int given = Digit(fixedCell);
                s.Do("click " + Session.PathOf(fixedCell));
                // given%9+1 always differs from given and stays in 1..9 (for example, 9 gives 1),
                // so the key checks that a fixed digit cannot be overwritten.
                s.Do("key Alpha" + (given % 9 + 1));
                Assert.Equal(given, Digit(fixedCell));
                ShuDuItem[] blanks = cells.Where(c => Digit(c) == 0).ToArray();
                s.Do("click " + Session.PathOf(blanks[0]));
                s.Do("key Alpha5");
                Assert.Equal(5, Digit(blanks[0]));
                // Backspace and the panel's ClearBtn both blank a cell.
                s.Do("key Backspace");
                Assert.Equal(0, Digit(blanks[0]));
                s.Do("click ControlPanel/grid/5");
                s.Do("click ControlPanel/ClearBtn");
                Assert.Equal(0, Digit(blanks[0]));
                for (int k = 0; k < blanks.Length; k++)
                {
                    int v = solution[Array.IndexOf(cells, blanks[k])];
                    s.Do("click " + Session.PathOf(blanks[k]));
                    // Even-numbered blanks get their digit from the keyboard and odd-numbered ones
                    // from the control panel.
                    s.Do(k % 2 == 0 ? "key Alpha" + v : "click ControlPanel/grid/" + v);
                    Assert.Equal(v, Digit(blanks[k]));
                }
                Submit(s);
                Assert.Equal("恭喜你，成功完成数独，点击继续可以重新开始", s.Text("GameShuDuParent/Next/Label"));

                s.Do("click Next/btn");
                s.Do("wait 0.5");
                // Next starts a fresh puzzle with an empty label.
                Assert.Equal("", s.Text("GameShuDuParent/Next/Label"));
                cells = Cells(s);
                Submit(s);
                Assert.Equal("数独填写有误，错误结果已标记，点击继续重新开始", s.Text("GameShuDuParent/Next/Label"));
                // When the grid is submitted untouched, exactly the blank cells are marked wrong.
                Assert.Equal(cells.Where(c => Digit(c) == 0), cells.Where(Marked));

                s.Do("click Next/btn");
                // After 150 s the puzzle times out, and Next then starts over.
                s.Do("wait 150");
                Assert.Equal("您已超时，按继续重新开始", s.Text("GameShuDuParent/Next/Label"));
                s.Do("click Next/btn");
                Assert.Equal("", s.Text("GameShuDuParent/Next/Label"));
            }
        }

        [Fact]
        public void SudokuMarksADigitEnteredTwiceInOneRowColumnOrBox()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 3, "数独");
                ShuDuItem[] cells = null;
                int[] shown = null, g = null;
                int a = -1, b = -1;
                // Up to five puzzles are tried; when no pair fits, the untouched grid is submitted
                // to move on to the next one.
                for (int puzzle = 0; puzzle < 5 && b < 0; puzzle++)
                {
                    if (puzzle > 0)
                    {
                        Submit(s);
                        s.Do("click Next/btn");
                    }
                    cells = Cells(s);
                    shown = cells.Select(Digit).ToArray();
                    g = Solution(cells);
                    // two blanks a, b that share a line or box; b takes a's digit, which no fixed digit around b holds
                    for (int i = 0; i < 81 && b < 0; i++)
                        foreach (int j in Peers(i).Where(p => shown[i] == 0 && shown[p] == 0))
                            if (Peers(j).All(p => g[p] != g[i] || shown[p] == 0)) { a = i; b = j; break; }
                }
                Assert.True(b >= 0);
                // b is given a's digit, so a and b, which see each other, both hold it.
                g[b] = g[a];
                for (int k = 0; k < 81; k++)
                {
                    if (shown[k] != 0) continue;
                    s.Do("click " + Session.PathOf(cells[k]));
                    s.Do("key Alpha" + g[k]);
                }
                Submit(s);
                Assert.Equal("数独填写有误，错误结果已标记，点击继续重新开始", s.Text("GameShuDuParent/Next/Label"));
                // At least one cell of the clashing pair is marked.
                Assert.True(Marked(cells[a]) || Marked(cells[b]));
            }
        }

        static GameLianjieItem[] Tiles(Session s) { return s.Shown("GameLianJieParent/Grid").GetComponentsInChildren<GameLianjieItem>(); }

        /// <summary>The tile's way round as the level data counts it: 1 = 0°, 2 = 270°, 3 = 180°, 4 = 90°.</summary>
        static int Turn(GameLianjieItem t) { return new[] { 1, 4, 3, 2 }[Mathf.RoundToInt(t.transform.Find("sp").localEulerAngles.z / 90f) % 4]; }

        static void Rotate(Session s, GameLianjieItem t)
        {
            s.Do("click " + Session.PathOf(t));
            s.Do("wait 0.3");
        }

        [Fact]
        public void ConnectionLevelsAreSolvedByTurningEveryPipeIntoPlace()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 1, "连接");
                // A separate GameLianJieSetting builds the level list whose starting and right
                // turns the shown tiles are checked against.
                GameLianJieSetting levels = new GameLianJieSetting();
                levels.CreateLevel();
                // Waiting 180 s lets the first level time out; Next then hides the message and the
                // level goes on.
                s.Do("wait 180");
                Assert.Equal("您已超时，按继续重新开始", s.Text("GameLianJieParent/Next/Label"));
                s.Do("click Next/btn");
                Assert.False(s.IsShown("GameLianJieParent/Next"));

                // The loop runs one past the last level. Because level % Count wraps to 0, the
                // final pass only checks that the first level comes back after the last one is
                // solved.
                for (int level = 0; level <= levels.lianjielist.Count; level++)
                {
                    LianJieLevelInfo info = levels.lianjielist[level % levels.lianjielist.Count];
                    GameLianjieItem[] tiles = Tiles(s).Where(t => t.transform.Find("sp").gameObject.activeSelf).ToArray();
                    // DefaulInfo is split on '.', entries of "b" are skipped, and the second
                    // character of each remaining entry is a tile's starting turn; only tiles with
                    // an active sp are compared.
                    Assert.Equal(info.DefaulInfo.Split('.').Where(t => t != "b").Select(t => t[1] - '0'), tiles.Select(Turn));
                    if (level == levels.lianjielist.Count) break;
                    if (level == 0)
                    {
                        // On level 0 the second tile starts at its right turn, 2. One click takes
                        // it to 3, so the solving loop must bring it three clicks round again.
                        Assert.Equal(new[] { 1, 2 }, info.rightInfo.Take(2).Select(c => c - '0'));
                        Assert.Equal(2, Turn(tiles[1]));
                        Rotate(s, tiles[1]);
                        Assert.Equal(3, Turn(tiles[1]));
                    }
                    // Each tile is clicked until its turn matches its character in rightInfo, at
                    // most four times, which is one full turn.
                    for (int k = 0; k < tiles.Length; k++)
                        for (int n = 0; n < 4 && Turn(tiles[k]) != info.rightInfo[k] - '0'; n++)
                            Rotate(s, tiles[k]);
                    // A one-second wait lets the solved level give way to the next.
                    s.Do("wait 1");
                }
            }
        }
    }
}
