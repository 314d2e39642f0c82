/*
 * Drives two self-running puzzle games through a Session with clicks, drags and waits, and checks
 * what the screen shows. For PopStar, Board reads the live star grid into a 10 by 10 colour array,
 * and Groups flood-fills that array into same-coloured clusters. Remove simulates the stars
 * falling and the columns closing up, and PlayOut uses all three to keep clicking the cluster that
 * leaves the least to score until the result panel appears. The one-stroke test draws across the
 * first level and reads line colours, then checks that the next level unlocks and stays unlocked
 * after the game is reopened.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>消消乐 (PopStar) and 穿针引线 (the one-stroke game): the self-running games of 博弈训练.</summary>
    public class GamesStrokeTests
    {
        const string Stars = "GameClearStarParent/main/Board/itemParent";

        /// <summary>The stars' colours by [row, column] (0 = none), as the user sees them.</summary>
        static int[,] Board(Session s)
        {
            // Reads the stars from the game's own array, so the board shows what the game holds
            // right now and not a cached copy.
            ClearStarItem[,] a = s.Shown("GameClearStarParent").GetComponent<GameClearStarConfig>()._arry;
            // Every later helper assumes this 10 by 10 size and encodes a cell as row * 10 +
            // column.
            int[,] b = new int[10, 10];
            // A null slot has no star and stays 0, the value Groups treats as empty.
            foreach (ClearStarItem x in a)
                if (x != null) b[x.PosY, x.PosX] = x.ColorIndex;
            return b;
        }

        /// <summary>The groups of two or more same-coloured neighbours: their cells (row * 10 + column).</summary>
        static List<List<int>> Groups(int[,] b)
        {
            // Marks cells already put in a group, so each star is looked at once and no group is
            // reported twice.
            bool[] seen = new bool[100];
            List<List<int>> groups = new List<List<int>>();
            for (int c = 0; c < 100; c++)
            {
                // Empty cells are never grouped, and a cell taken by an earlier group is skipped.
                if (b[c / 10, c % 10] == 0 || seen[c]) continue;
                List<int> g = new List<int> { c };
                seen[c] = true;
                // Breadth-first fill: g grows while it is walked, so the loop ends when no new
                // neighbour matches. A left or right step off the row edge gives -1 instead of
                // wrapping; for example, cell 19 has no right neighbour, because 20 is the first
                // cell of the next row. Up and down steps off the board fall outside 0..99 and are
                // dropped.
                for (int i = 0; i < g.Count; i++)
                    foreach (int n in new[] { g[i] - 10, g[i] + 10, g[i] % 10 > 0 ? g[i] - 1 : -1, g[i] % 10 < 9 ? g[i] + 1 : -1 })
                        if (n >= 0 && n < 100 && !seen[n] && b[n / 10, n % 10] == b[c / 10, c % 10])
                        {
                            seen[n] = true;
                            g.Add(n);
                        }
                // A lone star is no group, and the test relies on this to find a star that can't
                // be cleared.
                if (g.Count > 1) groups.Add(g);
            }
            return groups;
        }

        /// <summary>The board after a group goes: the stars above fall, emptied columns close up to the left.</summary>
        static int[,] Remove(int[,] b, List<int> g)
        {
            int[,] r = new int[10, 10];
            int to = 0;
            for (int x = 0; x < 10; x++)
            {
                // y2 is the next free row, counted from the bottom, in output column to, so the
                // stars that stay keep their order as they fall.
                int y2 = 9;
                for (int y = 9; y >= 0; y--)
                    if (b[y, x] != 0 && !g.Contains(y * 10 + x)) r[y2--, to] = b[y, x];
                // Only a column that kept a star moves to on, so later columns shift left. For
                // example, if column 3 empties, column 4 lands in output column 3.
                if (y2 < 9) to++;
            }
            return r;
        }

        /// <summary>Plays the level out as a poor player does (each time the group that leaves the least to score),
        /// and gives the score reached and the result picture.</summary>
        static string PlayOut(Session s, out int score)
        {
            GameObject result = s.Shown("GameClearStarParent/main").transform.Find("result").gameObject;
            while (!result.activeSelf)
            {
                int[,] b = Board(s);
                // Simulates each removal and scores what is left as the sum of squared group
                // sizes; the smallest sum wins. With no groups left, FirstOrDefault gives null and
                // the loop waits for the game to end the level.
                List<int> g = Groups(b).OrderBy(x => Groups(Remove(b, x)).Sum(h => h.Count * h.Count)).FirstOrDefault();
                if (g != null) Click(s, g[0]);
                else s.Do("wait 1");
            }
            // Lets the score and the result picture settle before they are read.
            s.Do("wait 1");
            // Substring(5) drops the five-character label in front of the number.
            score = int.Parse(s.Text("main/NowScore").Substring(5));
            return s.Shown("result/resultlabel").GetComponent<UITexture>().mainTexture.name;
        }

        /// <summary>
        /// Turns a cell number into its star's local position, clicks the star parent there, then
        /// waits a quarter second for the board to update.
        /// </summary>
        static void Click(Session s, int star)
        {
            Vector3 p = s.Shown("GameClearStarParent").GetComponent<GameClearStarConfig>()._arry[star / 10, star % 10].transform.localPosition;
            s.Do("click " + Stars + " " + p.x + " " + p.y);
            s.Do("wait 0.25");
        }

        [Fact]
        public void PopStarScoresGroupsAndTheTargetDecidesTheLevel()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 4, "消消乐");
                s.Do("click startBtn");
                s.Do("wait 5");
                Assert.Equal("目标分数：1000", s.Text("main/TargetScore"));
                int[,] b = Board(s);
                // The first cell in no group is a star with no same-coloured neighbour; the board
                // is full, so clicking it must remove nothing.
                int single = Enumerable.Range(0, 100).First(c => Groups(b).All(g => !g.Contains(c)));
                Click(s, single);
                Assert.Equal(100, s.Shown(Stars).transform.childCount);
                // The largest group scores size² × 5; for example, a group of 4 gives 80.
                List<int> group = Groups(b).OrderBy(g => g.Count).Last();
                Click(s, group[0]);
                Assert.Equal(100 - group.Count, s.Shown(Stars).transform.childCount);
                Assert.Equal("当前分数：" + group.Count * group.Count * 5, s.Text("main/NowScore"));
                int score;
                Assert.Equal("texture/game/cleanstar/cleanst_pass", PlayOut(s, out score));
                Assert.True(score >= 1000);
                Assert.False(s.IsShown("result/failbtns"));
                GameTests.AssertLaidOut("消消乐 过关");
                // poor play soon falls behind the target, which grows by 2000 a level
                string start, shown;
                // The target for level n is 1000 + (n - 1) × 2000, so level 3 needs 5000. The loop
                // stops at the first failed level, and the level < 10 check ends it by a failed
                // assert if play never falls behind.
                int level = 1, target;
                do
                {
                    Assert.True(++level < 10);
                    s.Do("click okbtns/nextBtn");
                    s.Do("wait 5");
                    // The starting score is kept so the replay can be checked against it.
                    start = s.Text("main/NowScore");
                    target = 1000 + (level - 1) * 2000;
                    Assert.Equal("目标分数：" + target, s.Text("main/TargetScore"));
                    shown = PlayOut(s, out score);
                    Assert.Equal("texture/game/cleanstar/" + (score >= target ? "cleanst_pass" : "cleanst_failed"), shown);
                }
                while (score >= target);
                Assert.False(s.IsShown("result/okbtns"));
                GameTests.AssertLaidOut("消消乐 失败");
                s.Do("click failbtns/replayBtn");
                s.Do("wait 5");
                // Replay restores the score the failed level began with.
                Assert.Equal(start, s.Text("main/NowScore"));
            }
        }

        const string OneLine = "GameOneLineParent/main";

        /// <summary>The colours of the level's lines: white not yet threaded, green threaded once, red more.</summary>
        static Color[] Lines(Session s)
        {
            // Gives one colour per LineRenderer, in child order, taken from startColor.
            return s.Shown(OneLine + "/LineParent").GetComponentsInChildren<LineRenderer>().Select(l => l.startColor).ToArray();
        }

        [Fact]
        public void OneStrokeThroughEveryLineOnceWinsAndUnlocksTheNextLevel()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 4, "穿针引线");
                s.Do("click startbtn");
                s.Do("wait 1");
                Assert.True(s.IsShown("level/parent/2/Lock"));
                s.Do("click level/parent/1");
                Assert.Equal("第1关", s.Text("main/levelText"));
                // a stroke that turns back round the first line threads it twice
                s.Do("drag " + OneLine + " 60 0 1");
                s.Do("drag " + OneLine + " 15 55 1");
                s.Do("drag " + OneLine + " -70 20 1");
                Assert.Equal(new[] { Color.red, Color.white, Color.white }, Lines(s));
                // drawing back along the stroke takes its end back out of the line
                s.Do("drag " + OneLine + " 80 -23 1");
                Assert.Equal(new[] { Color.green, Color.white, Color.white }, Lines(s));
                // The result stays hidden until every line is threaded exactly once.
                Assert.False(s.IsShown("main/result"));
                s.Do("drag " + OneLine + " 400 100 1");
                Assert.Equal(new[] { Color.green, Color.green, Color.green }, Lines(s));
                Assert.Equal("下一关", s.Text("result/NextLevelBtn"));
                s.Do("click result/NextLevelBtn");
                Assert.Equal("第2关", s.Text("main/levelText"));
                Assert.Equal(3, Lines(s).Length);
                s.Do("click GameCanvas/CloseBtn");
                s.Do("click @穿针引线");
                s.Do("wait 0.5");
                s.Do("click startbtn");
                s.Do("wait 1");
                // After reopening, level 2 is unlocked and level 3 is still locked, so progress
                // outlives the window.
                Assert.Equal("2", s.Text("level/parent/2/Label"));
                Assert.True(s.IsShown("level/parent/3/Lock"));
            }
        }
    }
}
