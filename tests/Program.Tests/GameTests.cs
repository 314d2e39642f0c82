/*
 * Shared helpers open GameView through a session and check its layout, and two tests use them on
 * the game groups. OpenGames signs a trainee in with a permission list and issues the games
 * command. OpenGame builds on it with one group's permission, then clicks that group's tab and the
 * game by label. AssertLaidOut gathers every touchable collider under a GameCanvas and turns each
 * into a screen rectangle through OnScreen. It fails on any rectangle that leaves the 1920×1080
 * window or overlaps another that is neither itself nor related to it as ancestor or descendant,
 * which Holds decides.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>GameView: the four groups of games, each game on a GameCanvas with its side panel.</summary>
    public class GameTests
    {
        /// <summary>Signs in and opens GameView with the Player's games command (no menu of the program opens it).</summary>
        public static void OpenGames(Session s, string permissions)
        {
            s.SelectTrainee("李明");
            s.LogIn(permissions);
            s.Do("games");
            s.Do("wait 1");
        }

        /// <summary>Opens one game of a group (1 观察训练, 2 记忆训练, 3 数字训练, 4 博弈训练).</summary>
        public static void OpenGame(Session s, int group, string game)
        {
            // The permission string carries only this group's code, so the other groups stay
            // closed; for example, group 3 gives TrainGameC3. The group number is also the 1-based
            // index into the tab labels below.
            OpenGames(s, "TrainGameC" + group);
            s.Do("click @" + new[] { "观察训练", "记忆训练", "数字训练", "博弈训练" }[group - 1]);
            s.Do("click \"@" + game + "\"");
            s.Do("wait 0.5");
        }

        /// <summary>A clickable object's rectangle on the screen (x0, y0, x1, y1): its collider's, or its widget's
        /// when the collider is left at its default size (NGUI sizes it to the widget).</summary>
        static Vector4 OnScreen(GameObject g)
        {
            BoxCollider b = g.GetComponent<BoxCollider>();
            UIWidget w = g.GetComponent<UIWidget>();
            // These are opposite corners of the collider box in world space, found from its centre
            // minus and plus half its size.
            Vector3 a = g.transform.TransformPoint(b.center - b.size / 2), c = g.transform.TransformPoint(b.center + b.size / 2);
            // A collider still at size (1,1,1) is treated as unsized, and the widget's corners 0
            // and 2 (NGUI's bottom-left and top-right) are used instead.
            if (w != null && b.size == Vector3.one) { a = w.worldCorners[0]; c = w.worldCorners[2]; }
            a = UICamera.mainCamera.WorldToScreenPoint(a);
            c = UICamera.mainCamera.WorldToScreenPoint(c);
            // Min and max reorder the projected corners, so the rectangle is well formed even when
            // scaling or rotation swaps them.
            return new Vector4(Mathf.Min(a.x, c.x), Mathf.Min(a.y, c.y), Mathf.Max(a.x, c.x), Mathf.Max(a.y, c.y));
        }

        /// <summary>
        /// True when a is a proper ancestor of b, found by walking b's parents up to the root; an
        /// object does not hold itself.
        /// </summary>
        static bool Holds(GameObject a, GameObject b) { return b.transform.parent != null && (b.transform.parent.gameObject == a || Holds(a, b.transform.parent.gameObject)); }

        /// <summary>Whatever a user clicks on the shown game lies inside the 1920×1080 window and on no other such
        /// object (but on the one holding it, as a button on its board).</summary>
        public static void AssertLaidOut(string screen)
        {
            // Only colliders that a click can reach (CannotTouch returns null) and that sit under
            // some GameCanvas are checked, so the rest of the UI is ignored.
            GameObject[] shown = Object.FindObjectsOfType<BoxCollider>().Select(b => b.gameObject)
                .Where(g => UICamera.CannotTouch(g) == null && NGUITools.FindInParents<GameCanvas>(g) != null).ToArray();
            Vector4[] rects = shown.Select(OnScreen).ToArray();
            for (int i = 0; i < shown.Length; i++)
            {
                GameObject g = shown[i];
                Vector4 r = rects[i];
                // The window is taken as x in 0..1920 and y in 0..1080 screen pixels; the message
                // gives the object's path and its two corners.
                Assert.True(r.x >= 0 && r.y >= 0 && r.z <= 1920 && r.w <= 1080, screen + ": " + Player.Commands.PathOf(g) + " at " + r.x + "," + r.y + " " + r.z + "," + r.w);
                for (int j = 0; j < shown.Length; j++)
                {
                    GameObject h = shown[j];
                    Vector4 q = rects[j];
                    // Two rectangles are apart when one ends at or before the other starts on
                    // either axis, so a shared edge passes; for example, (0,0,100,50) and
                    // (100,0,200,50) are apart.
                    bool apart = r.x >= q.z || q.x >= r.z || r.y >= q.w || q.y >= r.w;
                    // Every pair is checked in both orders, so each overlap is reported from both
                    // sides; nesting in either direction is exempt.
                    Assert.True(apart || h == g || Holds(g, h) || Holds(h, g), screen + ": " + Player.Commands.PathOf(g) + " on " + Player.Commands.PathOf(h));
                }
            }
        }

        [Fact]
        public void GameControlsLieInsideTheWindowAndApart()
        {
            using (Session s = new Session(true))
            {
                OpenGames(s, "TrainGameC1,TrainGameC4");
                s.Do("click @观察训练");
                s.Do("click @连接");
                s.Do("wait 0.5");
                AssertLaidOut("连接");
                // Writing level 9 to the record and reopening 连接 starts it at 第10关, the screen
                // named below. The 180-second wait lets that level's time run out, so the timeout
                // screen is checked as well.
                GameRecord.instance().LianJieLevel = 9; // 28 tiles, 7 rows
                s.Do("click GameCanvas/CloseBtn");
                s.Do("click @连接");
                s.Do("wait 180");
                AssertLaidOut("连接 第10关 超时");

                s.Do("click GameCanvas/CloseBtn");
                s.Do("click @六角拼图");
                s.Do("wait 0.5");
                // For each board size, levels 1 to 6 are unlocked one at a time through the player
                // prefs. The level list is reopened each time (from the start screen the first
                // time, by the back button after that), so it reads the new value before its
                // screen and the level's own screen are checked.
                foreach (string size in new[] { "small", "medium" })
                {
                    for (int level = 1; level <= 6; level++)
                    {
                        PlayerPrefs.SetInt(size == "small" ? Globe.PlayerPrefsKey.sixedgesmalllevel : Globe.PlayerPrefsKey.sixedgemedialevel, level);
                        s.Do(level == 1 ? "click start/" + size + "btn" : "click main/backbtn");
                        s.Do("wait 0.5");
                        AssertLaidOut("六角拼图 " + size);
                        s.Do("click LevelParent/" + level);
                        AssertLaidOut("六角拼图 " + size + " 第" + level + "关");
                    }
                    // Two back presses return from the level screen through the level list to the
                    // start screen, ready for the next size.
                    s.Do("click main/backbtn");
                    s.Do("wait 0.5");
                    s.Do("click level/backbtn");
                }

                s.Do("click GameCanvas/CloseBtn");
                s.Do("click @博弈训练");
                s.Do("click @穿针引线");
                s.Do("wait 0.5");
                AssertLaidOut("穿针引线");
                s.Do("click startbtn");
                s.Do("wait 1");
                AssertLaidOut("穿针引线 选关");
            }
        }

        [Fact]
        public void AGroupOffersItsGamesAndAGameClosesBackToThem()
        {
            using (Session s = new Session(true))
            {
                // Only groups 1 and 3 are open, so clicking 记忆训练 must be refused with a message
                // and must leave the game list empty.
                OpenGames(s, "TrainGameC1,TrainGameC3");
                s.Do("click @记忆训练");
                Assert.Equal("您的账号未开通该训练模块，请联系管理员", s.Text("MessageDlg/Label"));
                s.Do("click EnterBtn");
                Assert.Empty(s.Texts("GameChoose/Grid"));
                s.Do("click @数字训练");
                Assert.Equal(new[] { "数字猎人", "火星钞票", "数独", "泡泡数字", "数字华容道" }, s.Texts("GameChoose/Grid"));
                s.Do("click @观察训练");
                Assert.Equal(9, s.Texts("GameChoose/Grid").Count);
                s.Do("click @拼图");
                s.Do("wait 0.5");
                Assert.Equal("拼图", s.Text("GameSettingItem/bg/grid/Game_Title_Item/Title"));
                s.Do("click GameCanvas/CloseBtn");
                Assert.False(s.IsShown("GameCanvas"));
                Assert.Equal(9, s.Texts("GameChoose/Grid").Count);
            }
        }
    }
}
