/*
 * Plays the puzzle games through Session commands and checks tip texts, the Number_Item counter
 * and board layout. For the sliding puzzle, Board turns tile positions into a row-major array plus
 * a number-to-tile map, Solve runs a breadth-first search from that array, and the test clicks the
 * returned tile numbers through the map. Order reads the path game's expected house order by
 * reflection from GameCanvas, so the test can replay it at every level. Each test opens its own
 * Session.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>GameView: 洗牌杯, 数字华容道, 记忆路径, 抓字母, and the rules of 黑白棋 / 英国跳棋.</summary>
    public class GamesPuzzleTests
    {
        /// <summary>
        /// Enumerating a Transform yields only its direct children, in sibling order.
        /// </summary>
        static Transform[] Children(Session s, string path) { return s.Shown(path).transform.Cast<Transform>().ToArray(); }

        [Fact]
        public void TheCupHoldingTheCoinWinsTheRound()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 2, "洗牌杯");
                Assert.Equal("请点击开始游戏,并观察杯子里硬币的动向。", s.Text("GameGuessCupParent/TipLabel"));
                s.Do("click @开始游戏");
                // Four seconds lets the shuffle finish before a cup is picked.
                s.Do("wait 4");
                Assert.Equal("请点击选择正确杯子", s.Text("GameGuessCupParent/TipLabel"));
                // The coin's parent is taken as the cup covering it.
                Transform coin = s.Shown("GameGuessItem").transform, cup = coin.parent;
                // Picks a bg child that is neither that cup nor the coin, so the pick is wrong.
                Transform other = Children(s, "GameGuessCupParent/bg").First(c => c != cup && c != coin);
                s.Do("click " + Session.PathOf(other));
                Assert.Equal("抱歉，您选错了，点击重新开始游戏", s.Text("GameGuessCupParent/TipLabel"));
                s.Do("wait 1");
                Assert.Equal(other.localPosition.y, cup.localPosition.y);
                // After the reveal, the coin is expected to sit directly under bg again.
                Assert.Equal(coin.parent, s.Shown("GameGuessCupParent/bg").transform);

                s.Do("click @开始游戏");
                Assert.Equal("1", s.Text("Number_Item/Number"));
                s.Do("wait 4");
                // The shuffle moves the coin, so its cup is looked up again.
                cup = coin.parent;
                s.Do("click " + Session.PathOf(cup));
                Assert.Equal("恭喜，您选对了，点击开始游戏开始下一轮游戏", s.Text("GameGuessCupParent/TipLabel"));
                s.Do("wait 1");
                s.Do("click @开始游戏");
                Assert.Equal("2", s.Text("Number_Item/Number"));
                s.Do("wait 4");
                // In this second round, a click four seconds in only gets the watch prompt, and
                // the same kind of click one second later wins.
                s.Do("click " + Session.PathOf(coin.parent));
                Assert.Equal("请观察包含硬币的杯子", s.Text("GameGuessCupParent/TipLabel"));
                s.Do("wait 1");
                s.Do("click " + Session.PathOf(coin.parent));
                Assert.Equal("恭喜，您选对了，点击开始游戏开始下一轮游戏", s.Text("GameGuessCupParent/TipLabel"));
            }
        }

        /// <summary>The tiles as the board shows them, row by row (0 = the hole), and each shown tile's cell.</summary>
        static int[] Board(Session s, int dim, Dictionary<int, Transform> tiles)
        {
            // Cells that no tile maps to keep the default 0, which reads as the hole.
            int[] board = new int[dim * dim];
            // 800 / dim is integer division, so dim 3 gives a cell of 266 and dim 4 gives 200. The
            // rounding in the index absorbs the difference.
            float cell = 800 / dim;
            // The map is rebuilt on every read, so it always reflects the latest layout.
            tiles.Clear();
            foreach (Transform t in Children(s, "GameHuaRongDaoParent/bg"))
            {
                // The board spans -400..400 on both axes with y pointing up. For dim 3, a tile at
                // (0, -266) gets row round(666 / 266 - 0.5) = 2 and column round(400 / 266 - 0.5)
                // = 1, so index 2 * 3 + 1 = 7.
                int i = Mathf.RoundToInt((400 - t.localPosition.y) / cell - 0.5f) * dim + Mathf.RoundToInt((t.localPosition.x + 400) / cell - 0.5f);
                board[i] = int.Parse(t.GetComponentInChildren<UILabel>().text);
                tiles[board[i]] = t;
            }
            return board;
        }

        /// <summary>The tiles to click, in turn, to put a 3x3 board in order (breadth-first search).</summary>
        static List<int> Solve(int[] board)
        {
            // States are nine-digit strings, row-major, with '0' as the hole. string.Concat of the
            // int array produces one character per tile only while every number is a single digit,
            // which holds for 3x3.
            string goal = "123456780", start = string.Concat(board);
            // from records each reached state's predecessor. The start maps to null, which marks
            // the end of the walk back.
            Dictionary<string, string> from = new Dictionary<string, string> { { start, null } };
            Queue<string> queue = new Queue<string>(new[] { start });
            // If the goal can never be reached, the queue eventually empties and Dequeue throws
            // InvalidOperationException.
            while (!from.ContainsKey(goal))
            {
                string b = queue.Dequeue();
                int h = b.IndexOf('0');
                // Neighbor cells of the hole: up and down by ±3, left only when the hole is not in
                // the first column, right only when it is not in the last. A blocked side becomes
                // -1 and is dropped by the range check. For h = 3 the candidates are 0, 6, -1 and
                // 4.
                foreach (int t in new[] { h - 3, h + 3, h % 3 > 0 ? h - 1 : -1, h % 3 < 2 ? h + 1 : -1 })
                {
                    if (t < 0 || t > 8) continue;
                    char[] n = b.ToCharArray();
                    n[h] = n[t];
                    n[t] = '0';
                    string next = new string(n);
                    // States already seen are skipped, so each state keeps its first predecessor
                    // and the path found is the shortest.
                    if (from.ContainsKey(next)) continue;
                    from[next] = b;
                    queue.Enqueue(next);
                }
            }
            List<int> moves = new List<int>();
            for (string b = goal; from[b] != null; b = from[b])
                moves.Insert(0, b[from[b].IndexOf('0')] - '0');
            return moves;
        }

        [Fact]
        public void SlidingTheTilesInOrderWinsAndStopsTheClock()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 3, "数字华容道");
                Dictionary<int, Transform> tiles = new Dictionary<int, Transform>();
                int[] board = Board(s, 3, tiles);
                int hole = System.Array.IndexOf(board, 0);
                // The first cell with Manhattan distance above 1 from the hole is not adjacent to
                // it, and clicking it must leave the board unchanged.
                int far = Enumerable.Range(0, 9).First(i => Mathf.Abs(i / 3 - hole / 3) + Mathf.Abs(i % 3 - hole % 3) > 1);
                s.Do("click " + Session.PathOf(tiles[board[far]]));
                s.Do("wait 0.5");
                Assert.Equal(board, Board(s, 3, tiles));
                // The neighbor to the left, or to the right when the hole is in the first column.
                int near = hole % 3 > 0 ? hole - 1 : hole + 1;
                s.Do("click " + Session.PathOf(tiles[board[near]]));
                s.Do("wait 0.5");
                Assert.Equal(board[near], Board(s, 3, tiles)[hole]);

                // Board refreshes the tiles map before Solve runs, and the clicks use that map.
                // The tile transforms stay the same as tiles move, so the map stays valid for the
                // whole solution.
                foreach (int tile in Solve(Board(s, 3, tiles)))
                    s.Do("click " + Session.PathOf(tiles[tile]));
                s.Do("wait 0.5");
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 0 }, Board(s, 3, tiles));
                Assert.Equal("恭喜成功完成,按", s.Text("GameHuaRongDaoParent/Next/Label"));
                // Waiting past the time limit leaves the finish text in place, so a finished board
                // stops the clock.
                s.Do("wait 181");
                Assert.Equal("恭喜成功完成,按", s.Text("GameHuaRongDaoParent/Next/Label"));
                s.Do("click GameHuaRongDaoParent/Next/btn");
                Assert.False(s.IsShown("GameHuaRongDaoParent/Next"));
                // Next deals a shuffled board.
                Assert.NotEqual(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 0 }, Board(s, 3, tiles));

                s.Do("click Game_Popup_Item/Popup");
                s.Do("click @4x4");
                // The 4x4 board holds each value 0..15 exactly once.
                Assert.Equal(Enumerable.Range(0, 16), Board(s, 4, tiles).OrderBy(t => t));
                s.Do("wait 181");
                Assert.Equal("您已超时，按继续重新开始", s.Text("GameHuaRongDaoParent/Next/Label"));
            }
        }

        /// <summary>The order of the houses that the demonstration's lines join (the lines are blank art here).</summary>
        static int[] Order(Session s)
        {
            // The order is read anew for each level, since every level has its own path.
            return Session.Field<int[]>(Session.Field<object>(s.Shown("GameCanvas").GetComponent<GameCanvas>(), "game_path_config"), "OrderQueen");
        }

        static string Marker(Session s, int house) { return s.Shown("GamePathParent/bg/" + house + "/GameResultItem").GetComponent<UISprite>().spriteName; }

        [Fact]
        public void HousesClickedInTheShownOrderClimbTheLevels()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 2, "记忆路径");
                Assert.Equal("提示：请观察并记忆连线顺序", s.Text("GamePathParent/TipLabel"));
                s.Do("wait 3");
                Assert.Equal("提示：请按连线顺序点击小房子", s.Text("GamePathParent/TipLabel"));
                foreach (int house in Order(s))
                    s.Do("click GamePathParent/bg/" + house);
                // Six seconds takes the game to level 2, which the counter shows.
                s.Do("wait 6");
                Assert.Equal("2", s.Text("Number_Item/Number"));
                int[] order = Order(s);
                // The second click skips a house. The wrong house is marked ERRO, and the skipped
                // correct house is marked OK. Two seconds later the counter falls back to 1.
                s.Do("click GamePathParent/bg/" + order[0]);
                s.Do("click GamePathParent/bg/" + order[2]);
                Assert.Equal(new[] { "OK", "ERRO", "OK" }, new[] { Marker(s, order[0]), Marker(s, order[2]), Marker(s, order[1]) });
                s.Do("wait 2");
                Assert.Equal("1", s.Text("Number_Item/Number"));
                for (int level = 1; level <= 18; level++)
                {
                    // The demonstration time grows with the house count: level 1 waits 0.5 * 3 + 2
                    // = 3.5 seconds, and level 18 waits 12.
                    s.Do("wait " + (0.5f * (level + 2) + 2));
                    Assert.Equal(level + 2, Children(s, "GamePathParent/bg").Length);
                    foreach (int house in Order(s))
                        s.Do("click GamePathParent/bg/" + house);
                    s.Do("wait 2");
                    // After level 18 no counter is checked, because a dialog takes over.
                    if (level < 18) Assert.Equal((level + 1).ToString(), s.Text("Number_Item/Number"));
                }
                Assert.Equal("恭喜您已全部通关,是否重新开始？", s.Text("MessageDlg/Label"));
                s.Do("click EnterBtn");
                Assert.Equal("1", s.Text("Number_Item/Number"));
            }
        }

        [Fact]
        public void CatchingTheAskedLetterScoresUntilTheTimeIsUp()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 1, "抓字母");
                // Letters are the bg children named GameZimu_Graph. Other children are ignored.
                System.Func<Transform[]> letters = () => Children(s, "GameZiMuParent/bg").Where(t => t.name == "GameZimu_Graph").ToArray();
                // Path of the first letter whose label matches (asked true) or differs from (asked
                // false) the letter currently asked for. It throws when no such letter is on the
                // board.
                System.Func<bool, string> letter = asked => Session.PathOf(letters().First(t => (t.GetComponentInChildren<UILabel>().text == s.Text("CurrentGraph/Label")) == asked));
                Assert.Single(letters());
                s.Do("click " + letter(true));
                Assert.Equal("1", s.Text("Number_Item/Number"));
                s.Do("wait 1");
                Assert.Equal(2, letters().Length);
                // A wrong letter leaves the score unchanged.
                s.Do("click " + letter(false));
                Assert.Equal("1", s.Text("Number_Item/Number"));
                s.Do("click " + letter(true));
                s.Do("wait 1");
                Assert.Equal("2", s.Text("Number_Item/Number"));
                // Three letters with different labels are on the board by now.
                Assert.Equal(3, letters().Select(t => t.GetComponentInChildren<UILabel>().text).Distinct().Count());

                s.Do("wait 18");
                // After 18 more seconds the round is over, with the score of 2 in the text and no
                // letters left.
                Assert.Equal("时间到，总分为2,按继续重新开始", s.Text("GameZiMuParent/Next"));
                Assert.Empty(letters());
                s.Do("click GameZiMuParent/Next/btn");
                Assert.Equal("0", s.Text("Number_Item/Number"));
                Assert.False(s.IsShown("GameZiMuParent/Next"));
                s.Do("click " + letter(true));
                Assert.Equal("1", s.Text("Number_Item/Number"));
            }
        }

        [Fact]
        public void TheBoardGamesShowTheirRules()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 4, "黑白棋");
                s.Do("click @游戏规则");
                Assert.StartsWith("与电脑对弈黑白棋", s.Text("TrainText/Label"));
                s.Do("click TrainText/CloseBtn");
                // Closes the first game's canvas so the other board game can be opened by its
                // button. The half-second wait lets it open.
                s.Do("click GameCanvas/CloseBtn");
                s.Do("click @英国跳棋");
                s.Do("wait 0.5");
                Assert.Equal("提示：有吃子的情况下必需要吃", s.Text("Label_Item/text"));
                s.Do("click @游戏规则");
                Assert.StartsWith("与电脑对弈英国跳棋", s.Text("TrainText/Label"));
            }
        }
    }
}
