/*
 * Two tests play board games through the session: peg solitaire by clicking holes, and the tangram
 * by dragging pieces with simulated mouse moves and presses. The peg test names each hole by a row
 * and a column digit, finds the hole's object from its chessindex, and clicks the chosen peg and
 * then its landing hole. The tangram test reads the level's target positions from the game's
 * private boardinfolist. Solve then drives Pointer to carry each piece to its target, using the
 * level number shown on the clock to pick the list.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>GameView's self-running board games: 中国跳棋 (peg solitaire) and 七巧板 (tangram).</summary>
    public class GamesBoardTests
    {
        [Fact]
        public void PegsJumpOverPegsUntilOneIsLeft()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 4, "中国跳棋");
                s.Do("click @开始游戏");
                ChjumpChessItem[] board = s.Shown("main/Board").GetComponentsInChildren<ChjumpChessItem>();
                // Row and column arrive as digit characters, and the index is row*7+column; for
                // example, '3','3' gives 24.
                System.Func<char, char, ChjumpChessItem> hole = (r, c) => board.Single(h => h.chessindex == (r - '0') * 7 + c - '0');
                System.Action<string> play = moves =>
                {
                    // Each move is written as two digits, a dash and two more digits, for example
                    // 21-23, so characters 0 and 1 name the peg and characters 3 and 4 name the
                    // landing hole.
                    foreach (string m in moves.Split(' '))
                        foreach (ChjumpChessItem h in new[] { hole(m[0], m[1]), hole(m[3], m[4]) })
                            s.Do("click \"" + Player.Commands.PathOf(h.gameObject) + "\"");
                };
                Assert.Equal("还剩32颗棋子", s.Text("main/lastchess"));
                play("03-33"); // not two holes away: refused
                // A chesstype of 1 is a peg and 0 is an empty hole, so a refused move leaves both
                // holes unchanged.
                Assert.Equal(1, hole('0', '3').chesstype);
                Assert.Equal(0, hole('3', '3').chesstype);
                play("13-13"); // choosing another peg, then clicking it again, keeps it chosen and marked
                Assert.True(hole('1', '3').transform.Find("dot").gameObject.activeSelf);
                Assert.False(hole('0', '3').transform.Find("dot").gameObject.activeSelf);
                // With 13 chosen, clicking 33 jumps that peg over 23, which empties 13 and 23 and
                // fills 33.
                s.Do("click \"" + Player.Commands.PathOf(hole('3', '3').gameObject) + "\"");
                Assert.Equal("还剩31颗棋子", s.Text("main/lastchess"));
                Assert.Equal(new byte[] { 0, 0, 1 }, new[] { hole('1', '3'), hole('2', '3'), hole('3', '3') }.Select(h => h.chesstype));
                // Thirty more jumps follow the first one, so 32 − 31 = 1 peg is left, which is the
                // winning end.
                play("21-23 02-22 04-02 23-21 20-22 24-04 26-24 32-12 02-22 30-32 32-12 34-32 36-34 34-14 04-24 42-22 12-32 40-42 " +
                     "43-41 54-34 46-44 62-42 32-52 64-62 62-42 41-43 43-45 24-44 45-43 43-63");
                Assert.Equal("太厉害了，你成功完成了游戏！", s.Text("main/result"));
                Assert.Equal("还剩1颗棋子", s.Text("main/lastchess"));
                s.Do("click @再来一局");
                Assert.False(s.IsShown("main/result"));
                // After six jumps, 32 − 6 = 26 pegs remain and no jump is possible, so the game
                // ends with the losing message.
                play("13-33 43-23 31-33 34-32 36-34 63-43");
                Assert.Equal("很遗憾,最终还剩下26颗棋子,继续努力!", s.Text("main/result"));
                s.Do("click @重玩");
                Assert.Equal("还剩32颗棋子", s.Text("main/lastchess"));
                play("13-13"); // a peg chosen before 重玩 is not chosen after it
                s.Do("click @重玩");
                // If 13 were still chosen, this click would jump it as before; the count staying
                // at 32 shows that 重玩 cleared the choice.
                s.Do("click \"" + Player.Commands.PathOf(hole('3', '3').gameObject) + "\"");
                Assert.Equal("还剩32颗棋子", s.Text("main/lastchess"));
            }
        }

        static void Pointer(Session s, Vector3 world)
        {
            // The screen point is formatted with the invariant culture, so its decimals use a
            // point whatever the machine's locale.
            Vector3 p = UICamera.mainCamera.WorldToScreenPoint(world);
            s.Do(string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", p.x, p.y));
        }

        /// <summary>Drags each piece of the shown level from where it lies to its place in the (blank) outline;
        /// piece number offPiece goes `off` beside its place.</summary>
        static void Solve(Session s, Vector2 off, int offPiece)
        {
            GameSevenBoardConfig game = s.Shown("GameSevenBoardParent").GetComponent<GameSevenBoardConfig>();
            // boardinfolist is private, so it is read through Session.Field; each entry is one
            // level, and child i of itemparent is matched with entry i of that level.
            List<List<sevenboardinfo>> levels = Session.Field<List<List<sevenboardinfo>>>(game, "boardinfolist");
            Transform items = s.Shown("Board/itemparent").transform;
            // The clock shows 第N关, and trimming those two characters leaves N; for example, 第9关
            // gives 9 and therefore index 8.
            List<sevenboardinfo> level = levels[int.Parse(s.Text("Clock/Label").Trim('第', '关')) - 1];
            for (int i = 0; i < items.childCount; i++)
            {
                Transform piece = items.GetChild(i);
                UISprite sp = piece.GetComponent<UISprite>();
                // a right triangle (zj1..zj4) is taken by its body, towards its right-angle corner
                Vector2 body = piece.name.StartsWith("zj")
                    ? new[] { new Vector2(-1, 1), new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, 1) }[piece.name[2] - '1'] * new Vector2(sp.width / 4f, sp.height / 4f)
                    : Vector2.zero;
                // The target is the level's stored position in itemparent's space. Only piece
                // offPiece receives the offset, and a value of −1 matches no piece.
                Vector2 to = level[i].pos + (i == offPiece ? off : Vector2.zero);
                // The press starts at the grab point where the piece lies now and ends at the same
                // grab point relative to the target, so the piece's centre lands on the target.
                Pointer(s, items.TransformPoint((Vector2)piece.localPosition + body));
                s.Do("press GameSevenBoardParent down");
                Pointer(s, items.TransformPoint(to + body));
                s.Do("press GameSevenBoardParent up");
            }
        }

        [Fact]
        public void TangramLevelsAreSolvedByDraggingThePiecesIntoTheOutline()
        {
            using (Session s = new Session(true))
            {
                // The saved level decides where the game starts, so setting it to 9 opens 第9关.
                PlayerPrefs.SetInt(Globe.PlayerPrefsKey.sevenboardlevel, 9);
                GameTests.OpenGame(s, 1, "七巧板");
                s.Do("click @开始游戏");
                Assert.Equal("第9关", s.Text("Clock/Label"));
                Solve(s, new Vector2(40, 0), 0);   // one piece two grid steps beside its place
                Assert.False(s.IsShown("main/result"));
                // The first pass left piece 0 forty units right of its place, so the level stayed
                // unsolved. This pass moves every piece, including those already placed, to its
                // exact place.
                Solve(s, Vector2.zero, -1);
                Assert.Equal("texture/game/SevenBoard/successresult", s.Shown("result/title").GetComponent<UITexture>().mainTexture.name);
                Assert.Equal(10, PlayerPrefs.GetInt(Globe.PlayerPrefsKey.sevenboardlevel));
                s.Do("click @下一关");
                Assert.Equal("第10关", s.Text("Clock/Label"));
                s.Do("click GameCanvas/CloseBtn");
                s.Do("click @七巧板");
                s.Do("click @开始游戏");
                Assert.Equal("第10关", s.Text("Clock/Label"));
                // The clock counts down, so 20.5 s into the level it reads 39s.
                s.Do("wait 20.5");
                Assert.Equal("39s", s.Text("Clock/num"));
                Solve(s, Vector2.zero, -1);
                // Solving 第10关 shows the passresult title instead of successresult, and its 从头开始
                // button resets the saved level to 1.
                Assert.Equal("texture/game/SevenBoard/passresult", s.Shown("result/title").GetComponent<UITexture>().mainTexture.name);
                s.Do("click @从头开始");
                Assert.Equal("第1关", s.Text("Clock/Label"));
                Assert.Equal(1, PlayerPrefs.GetInt(Globe.PlayerPrefsKey.sevenboardlevel));
                // Left untouched for 60 s, level 1 fails, the clock stops at 0s, and only 退出 and
                // 重玩 are offered.
                s.Do("wait 60");
                Assert.Equal("texture/game/SevenBoard/failedresult", s.Shown("result/title").GetComponent<UITexture>().mainTexture.name);
                Assert.Equal("0s", s.Text("Clock/num"));
                Assert.Equal(new[] { "退出", "重玩" }, s.Texts("result/failbtns"));
            }
        }
    }
}
