using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>病毒战争 (GamePool/GameVirusParent): levels from gamevirus.xml, attacks by dragging, the AI camps.</summary>
    public class GamesVirusTests
    {
        /// <summary>The result picture and the next button's sprite (the art is a blank named by its resource path).</summary>
        static string Result(Session s)
        {
            // The result art is blank, so the texture's resource name and the button's sprite tell
            // the outcome.
            return s.Shown("result/resultlabel").GetComponent<UITexture>().mainTexture.name + " " + s.Shown("result/nextBtn").GetComponent<UISprite>().spriteName;
        }

        [Fact]
        public void DraggedOwnVirusesCaptureTheEnemyAndAnIdlePlayerLosesToTheAI()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 4, "病毒战争");
                s.Do("click startbtn");
                Assert.Equal("第1关", s.Text("main/levellabel"));
                Assert.Equal(new[] { "100", "100", "100", "100" }, s.Texts("main/itemparent"));
                // an enemy virus can't be chosen: dragging from it to an own one sends nothing
                s.Do("drag itemparent/3 -700 0");
                Assert.Equal(new[] { "100", "100", "100", "100" }, s.Texts("main/itemparent"));
                // press the first own virus, drag over the other two onto the enemy, release: each sends half
                s.Do("drag itemparent/0 1100 0 22");
                Assert.Equal(new[] { "50", "50", "50", "100" }, s.Texts("main/itemparent"));
                // a tap on an own virus after that sends nothing, not to the dragged-to enemy
                s.Do("click itemparent/1");
                Assert.Equal(new[] { "50", "50", "50", "100" }, s.Texts("main/itemparent"));
                // a cell that reached its target is taken off the list at once, before the pool hands it out again
                GameVirusConfig virus = s.Shown("GameVirusParent").GetComponent<GameVirusConfig>();
                // 300 checks, 0.02 seconds apart, cover 6 seconds of cells travelling.
                for (int frame = 0; frame < 300; frame++)
                {
                    s.Do("wait 0.02");
                    Assert.DoesNotContain(Session.Field<System.Collections.Generic.List<GameVirusCell>>(virus, "celllist"), c => c.canRemove);
                }
                s.Do("wait 9");
                Assert.Equal("texture/game/cleanstar/cleanst_pass cleanst_nextlevel", Result(s));
                s.Do("click result/nextBtn");
                Assert.Equal("第2关", s.Text("main/levellabel"));
                Assert.False(s.IsShown("main/result"));

                // left alone, the AI takes an empty virus, then the player's only one
                Assert.Equal(2, s.Texts("main/itemparent").Count);
                s.Do("wait 8");
                Assert.Equal(3, s.Texts("main/itemparent").Count);
                s.Do("wait 90");
                Assert.Equal("texture/game/cleanstar/cleanst_failed cleanst_replay", Result(s));
                s.Do("click result/nextBtn");
                // Replay restarts level 2 with both viruses back at 100.
                Assert.Equal(new[] { "第2关", "100", "100" }, s.Texts("main"));

                // the level is kept in PlayerPrefs: closed and opened again, the game starts at level 2
                s.Do("click GameCanvas/CloseBtn");
                s.Do("click @病毒战争");
                s.Do("click startbtn");
                Assert.Equal("第2关", s.Text("main/levellabel"));
            }
        }
    }
}
