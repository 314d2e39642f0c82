/*
 * Tests play Reversi and English draughts against the computer through the session, and check the
 * draughts rules directly on JumpChessLogic and JumpChessAI. The Reversi test counts pieces by
 * which face is turned up. It finds a legal square by moving the mouse over each square until the
 * Board/Curse marker appears, and plays until the result shows. The draughts test reads the
 * board's private _logic and _jumping fields. In _logic's _ChessArry the first 12 codes are the
 * computer's pieces and the last 12 the player's Yellow ones, and each turn clicks one piece and
 * then its landing squares while _jumping stays set.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>黑白棋 and 英国跳棋 against the computer.</summary>
    public class GamesChessTests
    {
        /// <summary>
        /// Local coordinates become the two numbers that a click or mouse command takes after its
        /// target, with a leading space.
        /// </summary>
        static string At(Vector3 local) { return " " + local.x + " " + local.y; }

        static int Shown(Session s, string colour)
        {
            // A piece counts for a colour when that colour's child is turned to 0° about y, within
            // 1°; DeltaAngle makes 359.5° count as 0.5°.
            return s.Shown("BlackWhiteChessParent/Board").GetComponentsInChildren<BlackWhiteChessItem>()
                .Count(c => Mathf.Abs(Mathf.DeltaAngle(c.transform.Find(colour).localEulerAngles.y, 0)) < 1);
        }

        [Fact]
        public void ReversiFlipsTheFlankedPiecesAndTheComputerAnswersToTheEnd()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 4, "黑白棋");
                BlackWhiteChessBoard board = s.Shown("BlackWhiteChessParent/Board").GetComponent<BlackWhiteChessBoard>();
                // Corner (0,0) is not legal at the start, so the click places nothing and the
                // marker stays hidden.
                s.Do("click BlackWhiteChessParent/Board" + At(board.ChessPoint[0, 0]));
                Assert.False(s.IsShown("Board/Curse"));
                Assert.Equal((2, 2), (Shown(s, "Yellow"), Shown(s, "Blue")));
                // (5,4) is a legal move. After 0.45 s the new piece and one flipped piece make 4
                // Yellow against 1 Blue, and half a second later the computer's piece brings the
                // total to 6.
                s.Do("click BlackWhiteChessParent/Board" + At(board.ChessPoint[5, 4]));
                s.Do("wait 0.45");
                Assert.Equal((4, 1), (Shown(s, "Yellow"), Shown(s, "Blue")));
                s.Do("wait 0.5");
                Assert.Equal(6, Shown(s, "Yellow") + Shown(s, "Blue"));

                for (int turn = 0; turn < 60 && !s.IsShown("BlackWhiteChessParent/result"); turn++)
                {
                    // Squares are tried in the order y*8+x. Each one has to be hovered because the
                    // marker only shows over a legal square, and the first such screen point is
                    // then pressed.
                    Vector3 legal = Enumerable.Range(0, 64).Select(i => UICamera.mainCamera.WorldToScreenPoint(board.transform.TransformPoint(board.ChessPoint[i % 8, i / 8])))
                        .First(p => { s.Do("mouse" + At(p)); return s.IsShown("Board/Curse"); });
                    s.Do("mouse" + At(legal) + " down");
                    s.Do("mouse" + At(legal) + " up");
                    s.Do("wait 1");
                }
                int yellow = Shown(s, "Yellow"), blue = Shown(s, "Blue");
                // More Yellow pieces is announced as 黑棋胜, more Blue pieces as 白棋胜, and a tie as
                // 双方平局.
                Assert.Equal((yellow > blue ? "黑棋胜" : yellow < blue ? "白棋胜" : "双方平局") + ",是否重新开局", s.Text("BlackWhiteChessParent/result"));
                GameTests.AssertLaidOut("黑白棋 结果");
                s.Do("click result/ReStart");
                Assert.Equal((2, 2), (Shown(s, "Yellow"), Shown(s, "Blue")));
            }
        }

        /// <summary>
        /// Cells are 100 units apart around the board's centre, with cell y growing downward; for
        /// example, Cell(2,5) clicks local (−150, −150).
        /// </summary>
        static string Cell(int x, int y) { return "click GameJumpChessParent/Board " + (x - 3.5f) * 100 + " " + (3.5f - y) * 100; }

        /// <summary>
        /// The low six bits of a piece code hold its square as y*8+x, so square 19 gives (3,2); all
        /// higher bits are dropped.
        /// </summary>
        static Vector2 PointOf(int code) { return new Vector2((code & 0x3F) % 8, (code & 0x3F) / 8); }

        [Fact]
        public void DraughtsMovesDiagonallyForcesCapturesAndTheComputerAnswersToTheEnd()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 4, "英国跳棋");
                JumpChessBoard board = s.Shown("GameJumpChessParent/Board").GetComponent<JumpChessBoard>();
                JumpChessLogic logic = Session.Field<JumpChessLogic>(board, "_logic");
                Assert.Equal(24, s.Shown("GameJumpChessParent/Board").GetComponentsInChildren<JumpChessChessItem>().Length);
                // Choosing the man at (2,5) and then the straight-ahead square (2,4) does not move
                // it, but the diagonal (3,4) does. GetChessType takes row then column, so (4,3) is
                // that cell.
                s.Do(Cell(2, 5));
                s.Do(Cell(2, 4));
                s.Do(Cell(3, 4));
                Assert.Equal(ChessType.Yellow, logic.GetChessType(4, 3));
                int[] before = (int[])logic._ChessArry.Clone();
                s.Do("wait 1");
                // The computer's reply changes exactly one of its own 12 entries, the one for the
                // piece it moved.
                Assert.Single(Enumerable.Range(0, 12), i => logic._ChessArry[i] != before[i]);

                bool refused = false;
                for (int turn = 0; turn < 200 && !s.IsShown("GameJumpChessParent/result"); turn++)
                {
                    int[] pieces = logic._ChessArry.Skip(12).Where(c => c != 0).ToArray();
                    // Once per game, when Yellow has a capture available, a man that could only
                    // make a plain move is tried; the forced capture keeps it where it was.
                    if (!refused && logic.HasEat(ChessType.Yellow))
                    {
                        Vector2 man = pieces.Select(PointOf).FirstOrDefault(p => logic.GetCanGoPoint((int)p.x, (int)p.y).Count > 0 && logic.GetCanEeatPoint((int)p.x, (int)p.y).Count == 0);
                        // FirstOrDefault gives Vector2.zero when no such man exists, and that case
                        // is skipped.
                        if (man != Vector2.zero)
                        {
                            Vector2 to = man + logic.GetCanGoPoint((int)man.x, (int)man.y)[0];
                            s.Do(Cell((int)man.x, (int)man.y));
                            s.Do(Cell((int)to.x, (int)to.y));
                            Assert.Equal(ChessType.Yellow, logic.GetChessType((int)man.y, (int)man.x));
                            refused = true;
                        }
                    }
                    // A piece that can capture is taken first; plain moves are considered only
                    // when Yellow has no capture anywhere.
                    Vector2 from = pieces.Select(PointOf).First(p => logic.GetCanEeatPoint((int)p.x, (int)p.y).Count > 0 || !logic.HasEat(ChessType.Yellow) && logic.GetCanGoPoint((int)p.x, (int)p.y).Count > 0);
                    s.Do(Cell((int)from.x, (int)from.y));
                    // The piece steps by its first capture offset, or else its first move offset.
                    // While _jumping is set the same piece must keep capturing, so the loop keeps
                    // clicking its next landing square.
                    do
                    {
                        System.Collections.Generic.List<Vector2> eat = logic.GetCanEeatPoint((int)from.x, (int)from.y);
                        from += eat.Count > 0 ? eat[0] : logic.GetCanGoPoint((int)from.x, (int)from.y)[0];
                        s.Do(Cell((int)from.x, (int)from.y));
                    }
                    while (Session.Field<bool>(board, "_jumping"));
                    s.Do("wait 1.5");
                }
                Assert.True(refused);
                // The game counts as lost for the player when Yellow has no move left; otherwise
                // the player won.
                bool yellowLost = !logic.CanGo(ChessType.Yellow);
                Assert.Equal((yellowLost ? "电脑赢了" : "你赢了") + ",是否重新开局", s.Text("GameJumpChessParent/result"));
                s.Do("click result/ReStart");
                Assert.Equal(24, logic._ChessArry.Count(c => c != 0));
            }
        }

        [Fact]
        public void DraughtsMenGoForwardOnlyAndACaptureOntoTheFarRowCrowns()
        {
            JumpChessLogic logic = new JumpChessLogic();
            logic.Init();
            // On the opening board, the man at (2,5) may step only up-left or up-right, the man at
            // (1,6) has no step at all, and no capture exists yet.
            Assert.Equal(new[] { new Vector2(-1, -1), new Vector2(1, -1) }, logic.GetCanGoPoint(2, 5));
            Assert.Empty(logic.GetCanGoPoint(1, 6));
            Assert.False(logic.HasEat(ChessType.Yellow));

            logic._ChessBoardArry = new int[8, 8];
            logic._ChessArry = new int[24];
            // Bits 12 and up give the colour, bits 6–11 the piece's index in _ChessArry, and the
            // low bits the square. The Yellow man therefore sits at row 2, column 3, which is
            // point (3,2).
            logic._ChessBoardArry[2, 3] = logic._ChessArry[12] = ((int)ChessType.Yellow << 12) | (12 << 6) | (2 * 8 + 3);
            logic._ChessBoardArry[1, 2] = logic._ChessArry[0] = ((int)ChessType.Blue << 12) | (1 * 8 + 2);
            Assert.True(logic.HasEat(ChessType.Yellow));
            // Jumping the Blue man at (2,1) lands on (1,0).
            Assert.Equal(new[] { new Vector2(-2, -2) }, logic.GetCanEeatPoint(3, 2));
            logic.ChangeInfo(new Vector2(3, 2), new Vector2(1, 0));
            // The capture clears the Blue man from both arrays, and reaching row 0 crowns the
            // Yellow man, which can then also step downward.
            Assert.Equal((0, 0), (logic._ChessBoardArry[1, 2], logic._ChessArry[0]));
            Assert.True(logic.isCrown(1, 0));
            Assert.Equal(new[] { new Vector2(-1, 1), new Vector2(1, 1) }, logic.GetCanGoPoint(1, 0));
            // With its only man gone, Blue has no move left.
            Assert.False(logic.CanGo(ChessType.Blue));
            // a king's plain move crowns nothing: the computer scores it 0 and its undo leaves the crown on
            JumpChessAI ai = new JumpChessAI();
            ai.Import(logic._ChessBoardArry, logic._ChessArry);
            ai.AIMoveChess(ChessType.Yellow, 0);
            Assert.All(ai.targetchesslist, t => Assert.Equal(0, t.Value));
            Assert.Equal(logic._ChessBoardArry, ai._ChessBoardArry);
        }
    }
}
