/*
 * Plays five picture games on the game canvas through a Session, using text commands ("click",
 * "drag", "wait") and checking labels and board state afterward. Each test opens its game with
 * GameTests.OpenGame, finishes or fails a round on purpose, moves on with the Next button, and
 * then waits past the time limit to check the timeout text. Board gathers live components under a
 * shown path, so later asserts on the same array see positions, ids and rotations as the commands
 * change them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>拼图, 旋转, 图片大师, 寻图大师 and 火星钞票 on the GameCanvas.</summary>
    public class GamesPictureTests
    {
        /// <summary>
        /// GetComponentsInChildren skips inactive objects by default, so only pieces that are
        /// active when this runs are returned; the array keeps pointing at the same components
        /// afterward.
        /// </summary>
        static T[] Board<T>(Session s, string path) where T : Component
        {
            return s.Shown(path).GetComponentsInChildren<T>();
        }

        [Fact]
        public void JigsawPiecesDroppedOnTheirPlacesMakeThePicture()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 1, "拼图");
                // a piece shows its part of the picture (_imageid); _id is the place it is in
                itemInfo[] pieces = Board<itemInfo>(s, "GamePingtuParent/Grid");
                // The drag offset is the screen-space vector from the dragged piece to the target
                // piece, so the drag ends over the target: a target at (500, 300) and a piece at
                // (400, 350) give "drag <path> 100 -50".
                System.Func<itemInfo, itemInfo, string> drop = (piece, onto) =>
                {
                    Vector3 d = UICamera.mainCamera.WorldToScreenPoint(onto.transform.position) - UICamera.mainCamera.WorldToScreenPoint(piece.transform.position);
                    return "drag " + Session.PathOf(piece) + " " + d.x + " " + d.y;
                };
                // The invalid drop needs a piece that is not already in its own place (Equel
                // false).
                itemInfo wrong = pieces.First(p => !p.Equel());
                Vector3 home = wrong.transform.localPosition;
                // Dragging 2000 pixels down ends off the board, and the assert expects the piece
                // to spring back to its starting local position.
                s.Do("drag " + Session.PathOf(wrong) + " 0 -2000");
                Assert.Equal(home, wrong.transform.localPosition);
                // The loop assumes twelve places, with _imageid 0..11. Each piece whose picture
                // part belongs at the place is dropped onto whichever piece holds that place now,
                // and the assert expects the dropped piece to take over that _id.
                for (int place = 0; place < 12; place++)
                {
                    itemInfo piece = pieces.First(p => p._imageid == place);
                    if (piece._id != place) s.Do(drop(piece, pieces.First(p => p._id == place)));
                    Assert.Equal(place, piece._id);
                }
                Assert.Equal("恭喜您,拼图成功,点击按钮可以进入下一张图片", s.Text("GamePingtuParent/Next/Label"));
                s.Do("click GamePingtuParent/Next/btn");
                Assert.Equal("", s.Text("GamePingtuParent/Next/Label"));
                // Next reuses the same piece components for the new picture, and at least one of
                // them starts out of place.
                Assert.Contains(pieces, p => !p.Equel());
                // A 321-second wait runs out the round clock.
                s.Do("wait 321");
                Assert.Equal("非常遗憾,时间结束,拼图未成功,点击按钮可以重新开始哦", s.Text("GamePingtuParent/Next/Label"));
                s.Do("click GamePingtuParent/Next/btn");
                Assert.False(s.IsShown("GamePingtuParent/Next/btn"));
            }
        }

        [Fact]
        public void TilesTurnedUprightMakeThePicture()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 1, "旋转");
                UITexture[] tiles = Board<UITexture>(s, "GameXuanZhuanParent/Grid");
                // Each click is followed by 0.3 seconds so the turn animation settles before the
                // next click or read.
                System.Action<UITexture, int> turn = (tile, times) =>
                {
                    for (int i = 0; i < times; i++)
                    {
                        s.Do("click " + Session.PathOf(tile));
                        s.Do("wait 0.3");
                    }
                };
                // A tile counts as upright when its z angle is under 1 degree.
                UITexture upright = tiles.First(t => t.transform.localEulerAngles.z < 1);
                turn(upright, 1);
                Assert.InRange(upright.transform.localEulerAngles.z, 89, 91);
                // three more turns bring it upright again, and so on round after round
                turn(upright, 15);
                foreach (UITexture tile in tiles)
                    turn(tile, (4 - Mathf.RoundToInt(tile.transform.localEulerAngles.z / 90f) % 4) % 4);
                Assert.Equal("恭喜您,拼接成功,点击按钮可以进入下一张图片", s.Text("GameXuanZhuanParent/Next/Label"));
                s.Do("click GameXuanZhuanParent/Next/btn");
                Assert.Equal("", s.Text("GameXuanZhuanParent/Next/Label"));
                // The next picture starts with at least one tile turned.
                Assert.Contains(tiles, t => t.transform.localEulerAngles.z > 1);
                s.Do("wait 401");
                Assert.Equal("非常遗憾,时间结束,拼接未成功,点击按钮可以重新开始哦", s.Text("GameXuanZhuanParent/Next/Label"));
                // After the timeout a click must leave the tile's angle unchanged.
                float z = tiles[0].transform.localEulerAngles.z;
                turn(tiles[0], 1);
                Assert.Equal(z, tiles[0].transform.localEulerAngles.z);
            }
        }

        /// <summary>
        /// A picture is identified by its texture name, so it can be matched wherever its item sits
        /// in a grid.
        /// </summary>
        static string Picture(Transform item) { return item.Find("Tex").GetComponent<UITexture>().mainTexture.name; }

        [Fact]
        public void PicturesClickedInTheRememberedOrderAreARightMemory()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 2, "图片大师");
                // Round 0 repeats the remembered order and expects the success text. Round 1
                // clicks the reverse order and expects the failure text.
                for (int round = 0; round < 2; round++)
                {
                    // The sample order is read before the Tip button moves on to the shuffled
                    // grid.
                    List<string> order = Board<itemInfo>(s, "flow1/SampleGrid").Select(i => Picture(i.transform)).ToList();
                    s.Do("click GameXTDSParent/Tip/btn");
                    Assert.Equal("按照前面的顺序点击以下的图片", s.Text("GameXTDSParent/Tip"));
                    itemInfo[] shuffled = Board<itemInfo>(s, "flow2/GameGrid");
                    // AsEnumerable is needed because List<T>.Reverse reverses in place and returns
                    // void, whereas LINQ Reverse returns a new sequence.
                    List<string> clicks = round == 0 ? order : order.AsEnumerable().Reverse().ToList();
                    // Picks one picture and then clicks the frame grid, after which the game grid
                    // is expected to hold five pictures.
                    s.Do("click " + Session.PathOf(shuffled.First(i => Picture(i.transform) == clicks[1])));
                    s.Do("click flow2/FrameGrid");
                    Assert.Equal(5, Board<itemInfo>(s, "flow2/GameGrid").Length);
                    // Items are looked up by texture name in the array captured before the picks,
                    // so moving items between grids does not change which item each click finds.
                    foreach (string picture in clicks)
                        s.Do("click " + Session.PathOf(shuffled.First(i => Picture(i.transform) == picture)));
                    Assert.Equal(clicks, Board<itemInfo>(s, "flow2/FrameGrid").Select(i => Picture(i.transform)));
                    s.Do("click GameXTDSParent/Tip/btn");
                    Assert.Equal(round == 0 ? "恭喜你记忆成功!点击继续重新开始" : "抱歉,记忆失败!点击继续重新开始", s.Text("GameXTDSParent/Tip"));
                    s.Do("click GameXTDSParent/Tip/btn");
                    // A third click on the Tip button brings back the memorize prompt, which
                    // starts the next round.
                    Assert.Equal("按照顺序记住以上图片排列后点击继续", s.Text("GameXTDSParent/Tip"));
                }
                s.Do("wait 61");
                Assert.Equal("您已经超时,点击继续重新开始", s.Text("GameXTDSParent/Tip"));
            }
        }

        [Fact]
        public void EveryPairTurnedUpFinishesTheBoard()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 2, "寻图大师");
                itemInfo[] cards = Board<itemInfo>(s, "GameTPDSParent/Grid");
                // Turns up two cards with different _id values, a mismatch.
                s.Do("click " + Session.PathOf(cards[0]));
                s.Do("click " + Session.PathOf(cards.First(c => c._id != cards[0]._id)));
                // Two seconds later every card is expected to be face down again.
                s.Do("wait 2");
                Assert.All(cards, c => Assert.False(c.isShow));
                // Cards that share an _id are clicked one right after another, so every pick
                // completes a match.
                foreach (IGrouping<int, itemInfo> pair in cards.GroupBy(c => c._id))
                    foreach (itemInfo c in pair) s.Do("click " + Session.PathOf(c));
                Assert.Equal("恭喜,成功完成,点击继续可以进入下一局", s.Text("GameTPDSParent/Next/Label"));
                s.Do("click GameTPDSParent/Next/btn");
                // A short wait lets the Next panel hide before the check.
                s.Do("wait 0.1");
                Assert.False(s.IsShown("GameTPDSParent/Next"));
                s.Do("wait 181");
                Assert.Equal("您已超时，按继续重新开始", s.Text("GameTPDSParent/Next/Label"));
            }
        }

        static int Pile(Session s, string side)
        {
            // Each money sprite's second character, '1', '2' or '3', indexes into {2, 3, 5}. For
            // example, second characters '1', '3', '3' give 2 + 5 + 5 = 12. Any other character
            // throws IndexOutOfRangeException.
            return Board<UISprite>(s, "item/" + side + "/money").Sum(m => new[] { 2, 3, 5 }[m.spriteName[1] - '1']);
        }

        [Fact]
        public void TheLargerPileIsTheRightChoice()
        {
            using (Session s = new Session(true))
            {
                GameTests.OpenGame(s, 3, "火星钞票");
                // Only two failure texts exist (left larger, right larger), so the set is full
                // once both have come up. The loop stops there or after 20 rounds.
                HashSet<string> failures = new HashSet<string>();
                for (int round = 0; failures.Count < 2 && round < 20; round++)
                {
                    bool leftLarger = Pile(s, "leftbg") > Pile(s, "rightbg");
                    // The first round picks the larger pile and expects success. Every later round
                    // picks the smaller pile and expects a failure text naming the larger side.
                    if (round == 0)
                    {
                        s.Do("click item/" + (leftLarger ? "leftbg" : "rightbg") + "/btn");
                        Assert.Equal("恭喜!选择成功.", s.Text("GameHXParent/Next/Label"));
                    }
                    else
                    {
                        s.Do("click item/" + (leftLarger ? "rightbg" : "leftbg") + "/btn");
                        Assert.Equal("抱歉选择失败," + (leftLarger ? "左边" : "右边") + "数额比较大.", s.Text("GameHXParent/Next/Label"));
                        failures.Add(s.Text("GameHXParent/Next/Label"));
                    }
                    // Next deals fresh piles, and the half-second wait lets them appear before
                    // Pile reads them again.
                    s.Do("click GameHXParent/Next/btn");
                    s.Do("wait 0.5");
                }
                // Within 20 rounds, each side must have been the larger one at least once.
                Assert.Equal(2, failures.Count);
                s.Do("wait 61");
                Assert.Equal("您已超时，按继续重新开始", s.Text("GameHXParent/Next/Label"));
            }
        }
    }
}
