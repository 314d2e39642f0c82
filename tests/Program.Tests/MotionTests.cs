/*
 * Opens MoveView's single-target and double-target menus with a selected trainee and the needed
 * permission strings. It changes settings through the side controls and checks three things: the
 * preview on TrainCanvas, the copies on FullScreenCanvas once training starts, and the record the
 * server holds after full screen closes. Items counts only active children, so hidden objects
 * under a container don't count.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>单视标运动 and 双视标运动: MoveView's motion trainings.</summary>
    public class MotionTests
    {
        static void OpenMenu(Session s, string menu, string permissions)
        {
            s.SelectTrainee("李明");
            // The permission string begins with the menu's own code, followed by the codes for the
            // menu's items.
            s.LogIn("Yqydxl," + permissions);
            s.Do("click MoveTrainBtn");
            s.Do("wait 1");
            s.Do("click @" + menu);
        }

        static List<Transform> Items(Session s, string path)
        {
            return s.Shown(path).transform.Cast<Transform>().Where(t => t.gameObject.activeInHierarchy).ToList();
        }

        [Fact]
        public void SingleTargetRunsAlongItsTrackFullScreenAndUploads()
        {
            using (Session s = new Session(true))
            {
                OpenMenu(s, "单视标运动", "YqydxlDsb1,YqydxlDsb2");
                s.Do("click @数字");
                s.Do("wait 0.5");
                Assert.Equal("number_0", s.Shown("TrainCanvas/Container/Graph_Move_Item_number").GetComponent<UISprite>().spriteName);
                // A click left of centre on the brightness slider lowers it. The next click on the
                // preview then turns number_0 into number_1 at alpha 0.1.
                s.Do("click " + s.Control("亮度", "Slider") + " -150 0");
                s.Do("click TrainCanvas/Container");
                Assert.Equal("number_1", s.Shown("TrainCanvas/Container/Graph_Move_Item_number").GetComponent<UISprite>().spriteName);
                Assert.Equal(0.1f, s.Shown("TrainCanvas/Container/Graph_Move_Item_number").GetComponent<UISprite>().alpha, 3);

                s.Do("click @反差光点");
                s.Do("wait 0.5");
                Transform track = s.Shown("TrainCanvas/Container/Graph_Move_Tuoyuan").transform;
                Assert.Equal("texture/Move/tuoyuan", track.GetComponent<UITexture>().mainTexture.name);
                s.Do("click " + s.Control("运动类型", "Popup"));
                s.Do("click @倒八字运动");
                Assert.Equal("texture/Move/8zi", track.GetComponent<UITexture>().mainTexture.name);
                s.Do("click @重置");
                Assert.Equal("texture/Move/tuoyuan", track.GetComponent<UITexture>().mainTexture.name);
                // A click at the slider's right end sets the target scale to 10.
                s.Do("click " + s.Control("视标大小", "Slider") + " 150 0");
                Assert.Equal(10f, s.Shown("Graph_Move_Item").transform.localScale.x, 2);

                s.Do("click @开始训练");
                Transform target = Assert.Single(Items(s, "FullScreenCanvas/Content"));
                Assert.Equal("dot", target.GetComponent<UISprite>().spriteName);
                s.Do("wait 3");
                Vector3 p = target.localPosition;
                float w = track.GetComponent<UIWidget>().width / 2f, h = track.GetComponent<UIWidget>().height / 2f;
                // After 3 s the dot lies on the ellipse whose half-axes are half the track
                // widget's width and height, so x²/w² + y²/h² = 1 to two places.
                Assert.Equal(1f, p.x * p.x / (w * w) + p.y * p.y / (h * h), 2);
                Vector3 q = p;
                s.Do("wait 1");
                // A second later it has moved, so the motion keeps running.
                Assert.NotEqual(q, target.localPosition);

                s.Do("click FullScreenCanvas/CloseBtn");
                s.Do("wait 0.1");
                TrainServer.CollectRecord r = Assert.Single(s.Server.Data.Records);
                Assert.Equal("单视标运动反差光点", r.TrainSubCategory);
                // About four seconds were spent in full screen (the 3 s and 1 s waits plus the
                // clicks), and that duration is what gets uploaded.
                Assert.InRange(r.TotalDurationSec, 3.9, 4.2);
            }
        }

        [Fact]
        public void DoubleTargetsChangeOnClickSpreadFullScreenAndUpload()
        {
            using (Session s = new Session(true))
            {
                OpenMenu(s, "双视标运动", "YqydxlSsb1,YqydxlSsb2");
                s.Do("click @字符标");
                s.Do("wait 0.5");
                List<Transform> digits = Items(s, "TrainCanvas/Container");
                Assert.Equal(10, digits.Count);
                // The ten character targets are laid out 150 units apart.
                Assert.Equal(150f, digits[1].localPosition.x - digits[0].localPosition.x, 2);

                s.Do("click @E字标");
                s.Do("wait 0.5");
                Assert.All(Items(s, "TrainCanvas/Container"), t => Assert.Equal("E_Graph", t.GetComponent<UISprite>().spriteName));
                s.Do("click " + s.Control("亮度", "Slider") + " -100 0");
                // Clicking the preview changes the E targets into four C targets and applies the
                // lowered brightness as alpha 0.25.
                s.Do("click TrainCanvas/Container");
                s.Do("wait 0.1");
                List<Transform> grid = Items(s, "TrainCanvas/Container");
                Assert.Equal(4, grid.Count);
                Assert.All(grid, t => Assert.Equal("C_Graph", t.GetComponent<UISprite>().spriteName));
                Assert.All(grid, t => Assert.Equal(0.25f, t.GetComponent<UISprite>().alpha, 3));

                s.Do("click @开始训练");
                List<Transform> copies = Items(s, "FullScreenCanvas/Content");
                Assert.Equal(4, copies.Count);
                float topLeft = copies[0].localPosition.x, bottomLeft = copies[2].localPosition.x;
                s.Do("wait 2");
                // Over two seconds the first copy moves left and the third moves right, so the
                // copies spread apart.
                Assert.True(copies[0].localPosition.x < topLeft);
                Assert.True(copies[2].localPosition.x > bottomLeft);

                s.Do("click FullScreenCanvas/CloseBtn");
                s.Do("wait 0.1");
                Assert.Equal("双视标运动E字标", Assert.Single(s.Server.Data.Records).TrainSubCategory);
            }
        }

        [Fact]
        public void IntroductionItemsShowTheirPanelAndTip()
        {
            using (Session s = new Session(true))
            {
                OpenMenu(s, "单视标运动", "YqydxlDsb1");
                s.Do("click @训练提示");
                Assert.True(s.IsShown("MoveView/Canvas/TrainIntrouceItem_move"));
                s.Do("click @反差光点");
                s.Do("wait 0.5");
                s.Do("click MoveView/Canvas/Tipbtn_item");
                // The tip text begins with the menu's name once an item is chosen.
                Assert.StartsWith("单视标运动", s.Text("TrainText/Label"));
            }
        }
    }
}
