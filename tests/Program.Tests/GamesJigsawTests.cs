/*
 * One test plays the first small level of 六角拼图 by dragging pieces onto the board, using the
 * level's layout from sixedge.xml. Level splits that file's cell list into one array per piece.
 * DragTo builds a drag command that moves a tray piece so its position lands on a board cell. The
 * test checks that bad drops send a piece back to the tray and that a solved level unlocks the
 * next one.
 */
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>六角拼图: the hexagon jigsaw with its level screens.</summary>
    public class GamesJigsawTests
    {
        /// <summary>The board cells that each piece of a level covers, as sixedge.xml gives them.</summary>
        static int[][] Level(string size, int level)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Application.streamingAssetsPath + "/sixedge.xml");
            XmlElement e = (XmlElement)doc.SelectNodes("//Tip[@tag='" + size + "']/level")[level - 1];
            // InnerText lists all the level's cells, separated by ';', one piece after another.
            int[] cells = e.InnerText.Split(';').Select(int.Parse).ToArray();
            int at = 0;
            // splice gives each piece's cell count, and at keeps a running total, so counts 3;2
            // over cells a,b,c,d,e give [a,b,c] and [d,e]. ToArray runs the lambda in order, which
            // the shared counter depends on.
            return e.GetAttribute("splice").Split(';').Select(int.Parse).Select(n => cells.Skip((at += n) - n).Take(n).ToArray()).ToArray();
        }

        static string DragTo(Session s, int piece, Vector3 target)
        {
            Transform p = s.Shown("main/pieces").transform.GetChild(piece);
            // The drag distance runs from the piece's local position to the target, in the tray's
            // local units; the piece's first child is the object that gets dragged.
            Vector3 d = target - p.localPosition;
            return "drag " + Player.Commands.PathOf(p.GetChild(0).gameObject) + " " + d.x + " " + d.y;
        }

        [Fact]
        public void PiecesPlacedOnTheBoardSolveTheLevelAndUnlockTheNext()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 1, "六角拼图");
                s.Do("click start/smallbtn");
                s.Do("wait 0.5");
                Assert.Equal("sixedge_lock", s.Shown("LevelParent/2").GetComponent<UISprite>().spriteName);
                s.Do("click LevelParent/1");
                Assert.Equal("第1关", s.Text("main/levelText"));

                int[][] level = Level("small", 1);
                Transform board = s.Shown("main/Board").transform;
                Vector3 tray = s.Shown("main/pieces").transform.GetChild(1).localPosition;
                // Piece 0 is dropped on the first cell of its own list; piece 1 dropped on that
                // same, now covered cell returns to its tray spot.
                s.Do(DragTo(s, 0, board.GetChild(level[0][0]).localPosition));
                s.Do(DragTo(s, 1, board.GetChild(level[0][0]).localPosition));
                Assert.Equal(tray, s.Shown("main/pieces").transform.GetChild(1).localPosition);
                // A drop far outside the board also sends the piece back.
                s.Do(DragTo(s, 1, new Vector3(2000, 0, 0)));
                Assert.Equal(tray, s.Shown("main/pieces").transform.GetChild(1).localPosition);
                for (int i = 1; i < level.Length; i++)
                    s.Do(DragTo(s, i, board.GetChild(level[i][0]).localPosition));
                Assert.Equal("恭喜过关", s.Text("main/result/title"));
                GameTests.AssertLaidOut("六角拼图 过关");
                // The saved small-level progress moves to 2; the default of 1 is what a missing
                // key would read.
                Assert.Equal(2, PlayerPrefs.GetInt(Globe.PlayerPrefsKey.sixedgesmalllevel, 1));

                s.Do("click main/result/backbtn");
                s.Do("wait 0.5");
                Assert.Equal("sixedge_ppp", s.Shown("LevelParent/2").GetComponent<UISprite>().spriteName);
                s.Do("click LevelParent/2");
                Assert.Equal("第2关", s.Text("main/levelText"));
                Assert.False(s.IsShown("main/result"));
            }
        }
    }
}
