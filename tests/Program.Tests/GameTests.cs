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
            OpenGames(s, "TrainGameC" + group);
            s.Do("click @" + new[] { "观察训练", "记忆训练", "数字训练", "博弈训练" }[group - 1]);
            s.Do("click \"@" + game + "\"");
            s.Do("wait 0.5");
        }

        [Fact]
        public void AGroupOffersItsGamesAndAGameClosesBackToThem()
        {
            using (Session s = new Session(true))
            {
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
