/*
 * Runs a 30-second balloon-tapping round. Init stores the screen size and callbacks, hooks
 * instanceUpBall to timequick's time-over event, and builds a full-screen background collider that
 * reports misses. StartAll zeroes the red and blue counters, resets the countdown and starts
 * timequick. Each Update ticks timequick, counts the clock down and moves every live balloon,
 * retiring those that leave the screen so AddBall can reuse them. Tapping a live balloon kills it
 * and adds to the blue or red count by its type; when time runs out, StopAll clears the balloons
 * and the over callback fires.
 */
using UnityEngine;
using System.Collections.Generic;

public class TS_QQLogic : MonoBehaviour
{
    public delegate void OnOver();

    /// <summary>
    /// Screen size captured in Init; used for spawn positions, the downward direction and the
    /// off-screen limits.
    /// </summary>
    int h;
    int w;

    public Transform ItemParent;//所有的气球摆放的位置

    UILabel RedText;
    UILabel BlueText;
    UILabel jifenText;
    int _Rednumber;
    int _Bluenumber;
    /// <summary>
    /// Round length in seconds; StartTime counts down from it.
    /// </summary>
    const float TotalTime = 30;
    bool _IsStart;
    bool _IsOver;
    OnOver _overplay;
    System.Action<bool> _onClick;
    GameObject _clickbg;

    /// <summary>
    /// Update calls timequick.Update every frame, and Init hooks its time-over event to
    /// instanceUpBall.
    /// </summary>
    Timer timequick = new Timer(1);
    Timer timeslow = new Timer(5);
     float StartTime = TotalTime;
    /// <summary>
    /// Balloon pool; dead entries stay in the list and AddBall reuses them through FindDeadBall.
    /// </summary>
    public List<BallItem> ball_list = new List<BallItem>();

    void Awake()
    {
        // Replaces any inspector value with the balllist child, which is where balloons are
        // parented.
        ItemParent = this.transform.Find("balllist");

        RedText = transform.Find("panel/red/number").GetComponent<UILabel>();
        BlueText = transform.Find("panel/blue/number").GetComponent<UILabel>();
        jifenText = transform.Find("panel/jifen/Label").GetComponent<UILabel>();
    }

    public void Init(OnOver over,System.Action<bool> onclick = null)
    {
        w = Screen.width;
        h = Screen.height;

        timequick.SetTimeOverEvent( new Timer.EventHandler(instanceUpBall));
        _overplay = over;
        _onClick = onclick;
        CreateClickBg();
    }

    void CreateClickBg() {

        // Built only once, so repeated Init calls do not stack colliders.
        if (_clickbg != null)
        {
            return;
        }

        _clickbg = new GameObject("clickbg");
        _clickbg.layer = gameObject.layer;
        _clickbg.transform.parent = transform;
        _clickbg.transform.localPosition = Vector3.zero;
        _clickbg.transform.localRotation = Quaternion.identity;
        _clickbg.transform.localScale = Vector3.one;
        BoxCollider boxcollider = _clickbg.AddComponent<BoxCollider>();
        boxcollider.center = Vector3.zero;
        // Screen-sized in local units with depth 10, covering the screen to catch taps on empty
        // space.
        boxcollider.size = new Vector3(Screen.width, Screen.height, 10);
        UIEventListener.Get(_clickbg).onClick = OnClickBg;
    }

   void OnClickBg(GameObject obj) {
        // Misses count only while a round is running.
        if (!_IsStart) {
            return;
        }

        if (_onClick != null)
        {
            _onClick(false);
        }
    }

    public float GetProgress() {
        if (_IsOver) {
            return 1;
        }
        // Fraction of the round elapsed: with 12 s left, 1 - 12/30 = 0.6; clamping covers
        // StartTime dropping below 0.
        return Mathf.Clamp01(1-StartTime / TotalTime);
    }

    //开始游戏
    public void StartAll()
    {
        _Rednumber = 0;
        _Bluenumber = 0;
        // Formats counts with three digits, so 7 shows as 007.
        RedText.text = _Rednumber.ToString("000");
        BlueText.text = _Bluenumber.ToString("000");
        StartTime = TotalTime;
        _IsOver = false;
        timequick.Start();
        _IsStart = true;
    }

    //结束游戏
    public void StopAll()
    {
        // The list is cleared before the objects are destroyed so the movement loop in Update
        // never touches destroyed balloons.
        ball_list.Clear();
        NGUITools.DestroyChildren(transform.Find("balllist"));
        timequick.Stop();
        Resources.UnloadUnusedAssets();
        _IsStart = false;
    }

    //查找死掉的球
    BallItem FindDeadBall()
    {
        //查找是否有已经死掉的球，如果有则复活使用，以此节省内存开销
        for (int i = 0; i < ball_list.Count; i++)
        {
            if (ball_list[i].isDead)
            {
                return ball_list[i];
            }
        }

        return null;
    }

    public BallItem AddBall()
    {

        // Spawns nothing while two or more balloons are alive.
        if (!CoutBallActiveCout()) {
            return null;
        }

        Globe.MotionType motion_type = (Globe.MotionType)UnityEngine.Random.Range(0, 1);
        // Integer Random.Range excludes the upper bound, so the type is 1 or 2, which also selects
        // sprite qiqiu_1 or qiqiu_2.
        Globe.BallType Balltype = (Globe.BallType)UnityEngine.Random.Range(1, 3);

        BallItem ballitem = FindDeadBall();
        //没有找到之前死掉的球
        if (null == ballitem)
        {
            // No reusable balloon, so the QQ_item prefab from pool Graph_Group1 is instantiated
            // under ItemParent and kept in ball_list.
            var go = NGUITools.AddChild(ItemParent.gameObject, PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["QQ_item"].gameObject);
            ballitem = go.GetComponent<BallItem>();
             ball_list.Add(ballitem);
        }

        // Random x at least 100 units from either edge (-860 to 860 on a 1920-wide screen) and y
        // 350 below the bottom, inside the -h/2-500 limit in Update so the balloon is not retired
        // at once.
        ballitem.SetStPos(new Vector3(UnityEngine.Random.Range(-w / 2 + 100f,  w / 2 - 100f), -h / 2-350, 0));

        ballitem.gameObject.SetActive(true);
        UISprite ballsprite = ballitem.GetComponent<UISprite>();
        ballsprite.spriteName = "qiqiu_" +  ((int)Balltype).ToString();
        ballsprite.MakePixelPerfect();

        // Resets the state of a reused balloon before it moves again.
        ballitem.isDead = false;
        ballitem.speed = UnityEngine.Random.Range(100, 300);
        ballitem.MotionType = motion_type;
        ballitem.ItemType = Balltype;
        // Uses onPress rather than onClick; ClickPress ignores the pressed flag.
        UIEventListener.Get(ballitem.gameObject).onPress = ClickPress;

        return ballitem;
    }

    public bool CoutBallActiveCout() {
        // With fewer than two balloons in the pool, fewer than two can be alive, so the scan is
        // skipped.
        if (ball_list == null) {
            return true;
        }
        if (ball_list.Count < 2) {
            return true;
        }
        int activecout = 0;
        for (int i = 0; i < ball_list.Count;i++) {
            if (!ball_list[i].isDead) {
                activecout++;
            }
        }

        // Example: three pooled balloons with two alive returns false.
        return activecout < 2;
    }

    public void instanceUpBall()
    {
        AddBall();
    }

    public void instanceDownBall()
    {
        BallItem batitem = AddBall();
        if (batitem != null) {
            // Moves the new balloon to the left edge, 100 above the top, so it travels down and to
            // the right.
            batitem.SetStPos(new Vector3(-w / 2,  h / 2 +100, 0));
            batitem.MotionType = Globe.MotionType.DownWard;
        }
    }

    //按下状态
   public void ClickPress(GameObject obj, bool state)
    {
        BallItem ballitem = obj.GetComponent<BallItem>();
        // The press already killed the balloon, so the matching release event returns here.
        if (ballitem == null || ballitem.isDead)
        {
            return;
        }

        if (!_IsStart) {
            return;
        }

        //设置当前球为死亡状态
        ballitem.SetBallDead();
        if (_onClick != null)
        {
            _onClick(true);
        }

        // ballGreen adds to the blue count; every other type adds to red.
        if (ballitem.ItemType == Globe.BallType.ballGreen)
        {
            _Bluenumber++;
            BlueText.text = _Bluenumber.ToString("000");
        }
        else {
            _Rednumber++;
            RedText.text = _Rednumber.ToString("000");
        }
    }

    void Update()
    {
        timequick.Update();
        if (_IsStart) {
            // The label shows whole minutes and seconds, so 29.7 s left shows 00:29; the (int)
            // cast applies to StartTime before dividing.
            StartTime -= Time.deltaTime;
            int minuce = (int)StartTime / 60;
            int second= (int)StartTime % 60;
            jifenText.text =  minuce.ToString("00") + ":" + second.ToString("00");
            if (StartTime <= 0) {
                _IsOver = true;
                // StopAll sets _IsStart to false, so the countdown ends and the over callback runs
                // once.
                StopAll();
                if (_overplay != null)
                {
                    _overplay();
                }
            }
        }

        //球移动
        for (int i = 0; i < ball_list.Count; i++)
        {
            BallItem ballitem = ball_list[i];
            //只对活着的球做移动操作
            if (!ballitem.isDead)
            {
                switch (ballitem.MotionType)
                {
                    case Globe.MotionType.UpWard:
                        ballitem.transform.localPosition += Vector3.up * Time.deltaTime * ballitem.speed;
                        break;
                    case Globe.MotionType.SMove:
                        var y = ball_list[i].transform.localPosition.y + Time.deltaTime * ballitem.speed;
                        // SMove climbs like UpWard and sways 300 units either side of the spawn x,
                        // with its phase t advancing by speed/100 radians per second.
                        ballitem.t += Time.deltaTime * ballitem.speed/100;
                        ballitem.transform.localPosition = new Vector3(Mathf.Sin(ballitem.t) * 300 + ballitem.GetStPos().x, y, 0);
                        break;
                    case Globe.MotionType.DownWard:
                        ballitem.t += Time.deltaTime*ballitem.speed/100;
                        // DownWard moves along the screen diagonal from top-left to bottom-right
                        // at ten times the speed.
                        ballitem.transform.localPosition += new Vector3(w,-h,0).normalized * Time.deltaTime * ballitem.speed*10;
                        break;
                }

                //如果球已经移出屏幕上下范围
                if ((ballitem.transform.localPosition.y > h / 2+500) || (ballitem.transform.localPosition.y < -h/2-500))
                {

                    // Beyond 500 units past the top or bottom edge, the balloon is hidden and
                    // marked dead for reuse.
                    ballitem.isDead = true;
                    ballitem.gameObject.SetActive(false);
                }
            }
        }
    }
}
