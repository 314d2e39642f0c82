/*
 * Builds and runs nine training modes on one canvas, picking the mode by casting the canvas index
 * to Globe.Train3D_TS_Type. Each OnCreate* builder clears the previous items with DestoryItem,
 * opens a statistics session if none is open, adds pooled prefabs under Container and records them
 * in Graph_list. Click, drag and answer callbacks feed TS_AddClick and TS_RoundDone, and TS_Report
 * closes the session by sending clicks, duration, accuracy and completion to TrainCollect.
 * Settings-panel callbacks change grid sizes and rebuild the current mode, while OnQuit and
 * OnDestroy report partial progress through TS_ExitCompletion.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using PathologicalGames;

public class ThreeD_TS_Canvas : BaseThreeDCanvas
{
    /// <summary>
    /// Category label passed to every TrainCollect.Report call; the nine labels below it name the
    /// mode and are stored in _ts_sub when a session starts.
    /// </summary>
    private const string TS_Category = "同时视";
    private const string TS_Sub_Line = "同时视1";
    private const string TS_Sub_Number = "同时视2";
    private const string TS_Sub_Frame = "同时视3";
    private const string TS_Sub_Connect = "同时视4";
    private const string TS_Sub_Clock = "同时视5";
    private const string TS_Sub_FZ = "同时视6";
    private const string TS_Sub_Find = "同时视7";
    private const string TS_Sub_Move = "同时视8";
    private const string TS_Sub_Ball = "同时视9";
    /// <summary>
    /// Rounds a session needs before TS_RoundDone reports full completion and opens a fresh
    /// session.
    /// </summary>
    private const int TS_Round_Target = 3;
    /// <summary>
    /// Session state shared by all modes: _ts_started gates all counting and reporting, and the
    /// timer and counters are reset together in TS_StartSession.
    /// </summary>
    private bool _ts_started = false;
    private float _ts_starttime = 0f;
    private int _ts_clicks = 0;
    private int _ts_correct = 0;
    private int _ts_rounds = 0;
    /// <summary>
    /// Tiles still on screen in the connect mode, and how many the grid started with;
    /// TS_ExitCompletion turns the two into a fraction.
    /// </summary>
    private int _ts_connect_left = 0;
    private int _ts_connect_total = 0;
    TS_Line_Config tslineconfig = new TS_Line_Config();
    Number_3D_Config number_3d_config = new Number_3D_Config();
    private threeDsettingInfo settinginfo = new threeDsettingInfo();
    private Ts_Frame_Config ts_frameConfig = new Ts_Frame_Config();
    TS_ConnectConfig ts_connectconfig = new TS_ConnectConfig();
    TS_Clock_Config tsclockconfig = new TS_Clock_Config();
    TS_FZ_Config ts_fz_config = new TS_FZ_Config();
    TS_Find_Config ts_find_config = new TS_Find_Config();
    TS_Move_Config ts_move_config = new TS_Move_Config();
    TS_QQ_Config ts_qq_config = new TS_QQ_Config();
    private string _ts_sub = string.Empty;
    /// <summary>
    /// First pick of a pending pair in the connect mode; -1 in both means no pick is waiting.
    /// </summary>
    private int LastChooseId = -1;
    private int LastChooseIndex = -1;
    /// <summary>
    /// An index with no matching case only runs the base setup and builds nothing.
    /// </summary>
    public override void SetCanvas(int index)
    {
        base.SetCanvas(index);
        switch (((Globe.Train3D_TS_Type)index))
        {
            case Globe.Train3D_TS_Type.TS_Line:
                OnCreateTSLine(tslineconfig.EdgeNum);
                break;
            case Globe.Train3D_TS_Type.TS_Number:
                OnCreateTSNumber(number_3d_config.EdgeNum);
                break;
            case Globe.Train3D_TS_Type.TS_Frame:
                OnCreateTSFrame();
                break;
            case Globe.Train3D_TS_Type.TS_Connect:
                OnCreateTSConnect(ts_connectconfig.EdgeNum);
                break;
            case Globe.Train3D_TS_Type.TS_Clock:
                OnCreateTSClock();
                break;
            case Globe.Train3D_TS_Type.TS_FZ:
                OnCreateTsFz();
                break;
            case Globe.Train3D_TS_Type.TS_FIND:
                OnCreateTsFind();
                break;
            case Globe.Train3D_TS_Type.TS_Move:
                OnCreateTSMove();
                break;
            case Globe.Train3D_TS_Type.TS_Ball:
                OnCreateTSBall();
                break;
        }
    }
    /// <summary>
    /// Builds the settings panel for the current mode with its callbacks; the clock, FZ and find
    /// modes share one panel that only offers quitting.
    /// </summary>
    public override void OnClickSettingButton()
    {
        base.OnClickSettingButton();
        switch (((Globe.Train3D_TS_Type)_trainIndex))
        {
            case Globe.Train3D_TS_Type.TS_Line:
                threedsettingitem.CreateTs_Line(OnTS_LineNextTrain, OnQuit, OnTS_LineSlider, settinginfo);
                break;
            case Globe.Train3D_TS_Type.TS_Number:
                threedsettingitem.CreateTs_Num(OnTS_NumberNextTrain, OnQuit, OnTS_NumberSlider, settinginfo);
                break;
            case Globe.Train3D_TS_Type.TS_Frame:
                threedsettingitem.CreateTs_Frame(OnCreateTSFrame, OnTS_FrameNextTrain, OnQuit, OnTS_FrameSizeChange, settinginfo);
                break;
            case Globe.Train3D_TS_Type.TS_Connect:
                threedsettingitem.CreateTs_Connect(OnTS_ConnectStartTrain, OnQuit, OnTS_ConnectSlider, settinginfo);
                break;
            case Globe.Train3D_TS_Type.TS_Clock:
            case Globe.Train3D_TS_Type.TS_FZ:
            case Globe.Train3D_TS_Type.TS_FIND:
                threedsettingitem.CreateTs_Clock(OnQuit);
                break;
            case Globe.Train3D_TS_Type.TS_Move:
                threedsettingitem.CreateTs_Move(OnTSMoveRetrain, OnQuit);
                break;
            case Globe.Train3D_TS_Type.TS_Ball:
                threedsettingitem.CreateTs_Ball(OnQuit);
                break;
        }
    }

    public override void OnQuit()
    {
        // Only reports when something happened. TS_Report clears _ts_started, so the OnDestroy
        // check that follows when the object is destroyed finds no open session and does not
        // report twice.
        if (_ts_clicks > 0 || _ts_rounds > 0)
        {
            TS_Report(TS_ExitCompletion());
        }
        settinginfo.Init();
        DestoryItem();
        ts_move_config.Clear();
        OnKeyBoardToggle._instance.ClearDelege();
        NGUITools.Destroy(this.gameObject);
        Resources.UnloadUnusedAssets();
    }

    void OnTS_LineNextTrain()
    {
        OnCreateTSLine(tslineconfig.EdgeNum);
    }
    void OnTS_LineSlider(Transform trans, float value)
    {
        settinginfo.Ts_Linelevelvalue = value;
        Transform lab = trans.Find("Thumb/InputLabel");
        // Lerp maps the slider's 0..1 onto 3..9 and the cast truncates, so 0.5 gives 6, 0.9 gives
        // 8.4 and then 8, and only a value of 1 reaches 9.
        int showvalue = (int)Mathf.Lerp(3, 9, value);
        if (lab != null)
        {
            lab.GetComponent<UILabel>().text = showvalue.ToString();
        }
        // The new size only takes effect when OnCreateTSLine next runs, for example through the
        // next-train button.
        tslineconfig.EdgeNum = showvalue;
    }
    void OnCreateTSLine(int ednum)
    {
        DestoryItem();
        // Starts a session only if none is open, so rebuilding a picture keeps the running counts.
        TS_EnsureSession(TS_Sub_Line);
        GameObject obj = NGUITools.AddChild(Container.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["TSlineParent"].gameObject);
        // Both textures are anchored to Container before the config draws into them and takes the
        // click and picture-done callbacks.
        obj.transform.Find("tex").GetComponent<UIAnchor>().container = Container.gameObject;
        obj.transform.Find("bg").GetComponent<UIAnchor>().container = Container.gameObject;
        this.tslineconfig.CreateTs_LineCanvas(ednum, obj.transform.Find("tex").GetComponent<UITexture>(), obj.transform.Find("bg").GetComponent<UITexture>(), TS_LineClick, TS_LinePictureDone);
        Graph_list.Add(obj);
    }
    void TS_LineClick(bool correct)
    {
        TS_AddClick(correct);
    }
    void TS_LinePictureDone()
    {
        TS_RoundDone(TS_Sub_Line);
    }
    void OnTS_NumberNextTrain()
    {
        OnCreateTSNumber(number_3d_config.EdgeNum);
    }
    void OnTS_NumberSlider(Transform trans, float value)
    {
        settinginfo.Ts_Numberlevelvalue = value;
        Transform lab = trans.Find("Thumb/InputLabel");
        // Same mapping as the line slider but over 4..9: 0.5 gives 6.5 and then 6.
        int showvalue = (int)Mathf.Lerp(4, 9, value);
        if (lab != null)
        {
            lab.GetComponent<UILabel>().text = showvalue.ToString();
        }
        number_3d_config.EdgeNum = showvalue;
    }

    /// <summary>
    /// GetAnswerArry is treated as the value expected next. A match counts a correct click,
    /// advances CurrentIndex and hides the tile, and a wrong tile only counts a wrong click and
    /// stays visible.
    /// </summary>
    public void OnTS_NumberClick(GameObject obj)
    {
        var item = obj.GetComponent<ThreeD_TS_Number_Item>();
        if (item == null) return;
        bool correct = item._value == number_3d_config.GetAnswerArry();
        TS_AddClick(correct);
        if (correct)
        {
            number_3d_config.CurrentIndex++;
            obj.SetActive(false);
            // -1 from GetAnswerArry means every value has been found, so the round is counted and
            // a new grid is built.
            if (number_3d_config.GetAnswerArry() == -1)
            {
                TS_RoundDone(TS_Sub_Number);
                OnCreateTSNumber(number_3d_config.EdgeNum);
            }
        }
    }

    public void OnCreateTSNumber(int ednum)
    {
        DestoryItem();
        TS_EnsureSession(TS_Sub_Number);

        number_3d_config.Init();
        number_3d_config.SetSpace(ednum, Screen.width, Screen.height);

        // Ordering by a fresh Guid shuffles 1..100, so every tile gets a distinct number; the
        // largest grid (9 by 9 = 81) stays within the 100 values.
        var arry = Enumerable.Range(1, 100).ToArray().OrderBy(x => Guid.NewGuid()).ToArray();

        int[] finalArry = new int[number_3d_config.EdgeNum * number_3d_config.EdgeNum];

        GameObject AllContain = NGUITools.AddChildNew(Container.gameObject, new GameObject());
        Graph_list.Add(AllContain);
        for (int i = 0; i < number_3d_config.EdgeNum; i++)
        {
            for (int j = 0; j < number_3d_config.EdgeNum; j++)
            {
                GameObject obj = NGUITools.AddChild(AllContain, PoolManager.Pools["Graph_Group1"].prefabs["ThreeD_TS_Number_Item"].gameObject);
                // The integer Random.Range excludes its upper bound, so this yields 0 or 1 and
                // picks red or blue at even odds.
                Color randomcolor = UnityEngine.Random.Range(0, 2) % 2 == 0 ? Color.red : new Color(0, 0.5f, 1);
                obj.GetComponent<ThreeD_TS_Number_Item>().SetInfo(arry[i * number_3d_config.EdgeNum + j], randomcolor, number_3d_config.fontSize);
                UIEventListener.Get(obj).onClick = OnTS_NumberClick;
                finalArry[i * number_3d_config.EdgeNum + j] = arry[i * number_3d_config.EdgeNum + j];

                // Jitter of up to a third of the font size in each direction; with fontSize 60 the
                // offset falls in -20..19.
                int offsetY = UnityEngine.Random.Range(-number_3d_config.fontSize / 3, number_3d_config.fontSize / 3);
                int offsetX = UnityEngine.Random.Range(-number_3d_config.fontSize / 3, number_3d_config.fontSize / 3);
                // Centres the grid on the container: for EdgeNum 4 the columns sit at -1.5, -0.5,
                // 0.5 and 1.5 spacings, and rows are mirrored so row 0 is at the top.
                obj.transform.localPosition = new Vector3((j - (number_3d_config.EdgeNum - 1) / 2.0f) * number_3d_config.Horizontal_Space + offsetX, ((number_3d_config.EdgeNum - 1) / 2.0f - i) * number_3d_config.Vertical_Space + offsetY, 0);
            }
        }
        // Sorting the shown numbers ascending gives the answer sequence the clicks are checked
        // against.
        Array.Sort(finalArry);
        number_3d_config.SetAnswerArry(finalArry);
    }

    /// <summary>
    /// A solved frame counts as a round and is replaced by a new one.
    /// </summary>
    void TS_FrameOnSuccess()
    {
        TS_RoundDone(TS_Sub_Frame);
        OnCreateTSFrame();
    }
    void TS_FrameKeyClick(bool correct)
    {
        TS_AddClick(correct);
    }

    void OnTS_FrameNextTrain()
    {
        // The config is advanced before the frame is rebuilt, so the rebuild uses the new state.
        ts_frameConfig.NextTrain();
        OnCreateTSFrame();
    }

    void OnTS_FrameSizeChange(int index)
    {
        // SetWidth only runs when the chosen size actually changes, but the index is stored either
        // way.
        if (settinginfo.Ts_FrameSizeIndex != index)
        {
            ts_frameConfig.SetWidth(index);
        }
        settinginfo.Ts_FrameSizeIndex = index;
    }

    public void OnCreateTSFrame()
    {
        DestoryItem();
        TS_EnsureSession(TS_Sub_Frame);
        GameObject obj = NGUITools.AddChild(Container.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["Graph_Item_Frame"].gameObject);
        ts_frameConfig.SetTex(obj.transform.Find("staticTex").GetComponent<UITexture>(), obj.transform.Find("moveTex").GetComponent<UITexture>(), TS_FrameOnSuccess, TS_FrameKeyClick);
        Graph_list.Add(obj);
    }

    /// <summary>
    /// Two-click pairing. The first pick counts as correct and blinks, and the second either
    /// removes a matching pair or counts as wrong. Picking the same tile twice fails the index
    /// check and counts as wrong. item._index is the row-major position i*EdgeNum+j, the same order
    /// in which tiles are appended to Graph_list, so it is used as the list index.
    /// </summary>
    public void ChooseConnect(GameObject obj)
    {
        var item = obj.GetComponent<ThreeD_TS_Connect_Item>();
        if (item == null) return;
        int id = item._id;
        if (LastChooseIndex == -1)
        {
            TS_AddClick(true);
            // A zero-length tween retargeted to ping-pong makes the first pick blink until the
            // pair resolves.
            var tw = TweenAlpha.Begin(obj, 0.1f, 0, 0);
            tw.style = UITweener.Style.PingPong;
        }
        else
        {
            if (LastChooseIndex != item._index && LastChooseId == id)
            {
                TS_AddClick(true);
                NGUITools.Destroy(Graph_list[LastChooseIndex]);
                NGUITools.Destroy(Graph_list[item._index]);
                // Each match removes two tiles. At zero the session is reported as complete and
                // the dialog's callback can rebuild the grid.
                _ts_connect_left -= 2;
                if (_ts_connect_left <= 0)
                {
                    TS_Report(1f);
                    MessageDlg.ShowMessage("训练完成，是否重新开始训练？", null, OnTS_ConnectStartTrain);
                }
                Debug.Log("LastChooseId: " + LastChooseId + "thisid: " + id);
            }
            else
            {
                TS_AddClick(false);
                // On a mismatch the first pick's blink is stopped and its alpha restored to fully
                // visible.
                var lasttw = Graph_list[LastChooseIndex].GetComponent<TweenAlpha>();
                if (lasttw != null)
                {
                    lasttw.enabled = false;
                    lasttw.GetComponent<UITexture>().alpha = 1;
                }
            }

            // Both outcomes of a second pick clear the pending pick, so the next click starts a
            // new pair.
            LastChooseId = -1;
            LastChooseIndex = -1;
            return;
        }
        LastChooseId = id;
        LastChooseIndex = item._index;
    }
    public void OnTS_ConnectStartTrain()
    {
        OnCreateTSConnect(ts_connectconfig.EdgeNum);
        // Clearing the pending pick keeps a stale index from the old grid from being used against
        // the new one.
        LastChooseId = -1;
        LastChooseIndex = -1;
    }
    void OnTS_ConnectSlider(Transform trans, float value)
    {
        settinginfo.Ts_Connectlevelvalue = value;
        Transform lab = trans.Find("Thumb/InputLabel");
        // Truncation gives 2 or 3, and 4 only at exactly 1. Doubling gives 4, 6 or 8 per side, so
        // the tile count is even and every tile has a partner.
        int showvalue = (int)Mathf.Lerp(2, 4, value);
        if (lab != null)
        {
            lab.GetComponent<UILabel>().text = showvalue.ToString();
        }
        ts_connectconfig.EdgeNum = showvalue * 2;
    }
    public void OnCreateTSConnect(int edgenum)
    {
        DestoryItem();
        TS_EnsureSession(TS_Sub_Connect);
        ts_connectconfig.SetSpace(edgenum, Screen.width, Screen.height);
        // Stored before building so TS_ExitCompletion can compute progress; for EdgeNum 4 both
        // become 16.
        _ts_connect_left = edgenum * edgenum;
        _ts_connect_total = _ts_connect_left;

        TS_ConnectConfig drawConfig = ts_connectconfig;
        int[] oriArry = new int[drawConfig.EdgeNum * drawConfig.EdgeNum];
        // t/2+1 writes each value twice: 1,1,2,2,…, so 16 cells hold values 1..8 once per pair
        // before the shuffle.
        for (int t = 0; t < oriArry.Length; t++) { oriArry[t] = t / 2 + 1; }
        var drawArry = oriArry.OrderBy(x => Guid.NewGuid()).ToArray();

        // One slot per pair value. XOR with the value flips the slot from 0 to the value on the
        // first occurrence and back to 0 on the second. For value 3 the first tile sees 3 and gets
        // variant 1, and its partner sees 0 and gets variant 0, so each pair shows both variants.
        int[] JudgeAnms = new int[drawArry.Length / 2];
        for (int i = 0; i < drawConfig.EdgeNum; i++)
        {
            for (int j = 0; j < drawConfig.EdgeNum; j++)
            {
                GameObject obj = NGUITools.AddChild(Container.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["ThreeD_TS_Connect_Item"].gameObject);
                var item = obj.GetComponent<ThreeD_TS_Connect_Item>();
                int value = drawArry[i * drawConfig.EdgeNum + j];
                UIEventListener.Get(obj).onClick = ChooseConnect;

                if ((JudgeAnms[value - 1] ^= value) == 0)
                {
                    item.SetTex(drawConfig.SpWidth, 0, value, i * drawConfig.EdgeNum + j);
                }
                else
                {
                    item.SetTex(drawConfig.SpWidth, 1, value, i * drawConfig.EdgeNum + j);
                }
                obj.transform.localPosition = new Vector3((j - (drawConfig.EdgeNum - 1) / 2.0f) * drawConfig.Horizontal_Space, ((drawConfig.EdgeNum - 1) / 2.0f - i) * drawConfig.Vertical_Space, 0);
                Graph_list.Add(obj);
            }
        }
    }
    /// <summary>
    /// Judges the typed answer, counts the click, and counts a round only when it is right. A new
    /// clock is scheduled either way, and the result is returned to the clock item that called.
    /// </summary>
    bool OnTSClockEnuser(string inputcontex)
    {
        bool result = tsclockconfig.JugeInput(inputcontex);
        TS_AddClick(result);
        if (result) TS_RoundDone(TS_Sub_Clock);
        StartCoroutine(TS_Clock_Restart());
        return result;
    }

    /// <summary>
    /// After a one-second pause a new random time is shown; the integer ranges give hours 1..12 and
    /// minutes 0..59. The session is reopened if a report closed it.
    /// </summary>
    IEnumerator TS_Clock_Restart()
    {
        yield return new WaitForSeconds(1.0f);
        TS_EnsureSession(TS_Sub_Clock);
        tsclockconfig.ClockToAngle(UnityEngine.Random.Range(1, 13), UnityEngine.Random.Range(0, 60));
        // Skips the update when the items were cleared during the pause, for example after
        // quitting.
        if (Graph_list.Count > 0)
            Graph_list[0].GetComponent<TS_Clock_Parent>().SetArrowAngel(tsclockconfig.HourAngle, tsclockconfig.MinuteAngle);
    }
    public void OnCreateTSClock()
    {
        DestoryItem();
        TS_EnsureSession(TS_Sub_Clock);
        TS_Clock_Parent obj = NGUITools.AddChild(Container.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["TS_Clock_Parent"].gameObject).GetComponent<TS_Clock_Parent>();
        obj.Init(OnTSClockEnuser);
        tsclockconfig.ClockToAngle(UnityEngine.Random.Range(1, 13), UnityEngine.Random.Range(0, 60));
        obj.SetArrowAngel(tsclockconfig.HourAngle, tsclockconfig.MinuteAngle);
        Graph_list.Add(obj.gameObject);
    }
    /// <summary>
    /// Ignores clicks once ts_fz_config reports a choice was made. The clicked item's sibling index
    /// is the answer. A wrong pick marks the clicked item with an error icon, and a right pick
    /// marks the fzgroup child whose index is answer[3]. After two seconds the pieces are
    /// reshuffled.
    /// </summary>
    void FzChooseAnswer(GameObject obj)
    {
        if (ts_fz_config.hasChoosed) return;
        int index = obj.transform.GetSiblingIndex();
        bool result = ts_fz_config.IsTrue(index);
        TS_AddClick(result);
        if (result) TS_RoundDone(TS_Sub_FZ);
        if (!result)
        {
            GameObject photWrong = NGUITools.AddChild(obj, PoolManager.Pools["Graph_Group1"].prefabs["resultItem"].gameObject);
            photWrong.GetComponent<UISprite>().spriteName = "icon_error";
            var tw = TweenAlpha.Begin(photWrong.gameObject, 0.5f, 0, 0);
            tw.style = UITweener.Style.Loop;
        }
        else
        {
            Transform right = Graph_list[0].transform.Find("fzgroup").GetChild(ts_fz_config.answer[3]);
            GameObject photRight = NGUITools.AddChild(right.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["resultItem"].gameObject);
            photRight.GetComponent<UISprite>().spriteName = "icon_ok";
            var tw = TweenAlpha.Begin(photRight.gameObject, 0.5f, 0, 0);
            tw.style = UITweener.Style.Loop;
        }
        StartCoroutine(TS_FZ_Restor());
    }
    /// <summary>
    /// Reshuffles the pieces on Graph_list[0], the FZ parent that OnCreateTsFz added.
    /// </summary>
    IEnumerator TS_FZ_Restor()
    {
        yield return new WaitForSeconds(2.0f);
        OnTsFzReTrain(Graph_list[0]);
    }
    public void OnCreateTsFz()
    {
        DestoryItem();
        TS_EnsureSession(TS_Sub_FZ);
        GameObject obj = NGUITools.AddChild(Container.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["TS_FZ_Parent"].gameObject);
        Transform fzgroup = obj.transform.Find("fzgroup");
        ts_fz_config.Init();
        Graph_list.Add(obj);

        // Layout scales from a 1920-wide reference. At 1920x1080: gridWidth 256, Spacing
        // (1920-300-256)/3 = 454, px -682, py (1080-256-100)/2 = 362, textureHeight (362-85)*2 =
        // 554, textureWidth 1720. Children 0..3 then sit at x -682, -228, 226 and 680.
        int gridWidth = Mathf.RoundToInt(256f * Screen.width / 1920f);
        int Spacing = (Screen.width - 300 - gridWidth) / 3;
        int px = -(Screen.width - 300 - gridWidth) / 2;
        int py = (Screen.height - gridWidth - 100) / 2;
        int textureHeight = (py - gridWidth / 3) * 2;
        int textureWidth = Screen.width - 200;
        obj.transform.Find("Texture").GetComponent<UITexture>().width = textureWidth;
        obj.transform.Find("Texture").GetComponent<UITexture>().height = textureHeight;
        fzgroup.localPosition = new Vector3(0, py, 0);
        for (int i = 0; i < fzgroup.childCount; i++)
        {
            fzgroup.GetChild(i).localPosition = new Vector3(px + i * Spacing, 0, 0);
            UIEventListener.Get(fzgroup.GetChild(i).gameObject).onClick = FzChooseAnswer;
        }
        OnTsFzReTrain(obj);
    }
    /// <summary>
    /// Gives the pieces a new random assignment of the five textures f1..f5, so fzgroup can hold at
    /// most five children. Each piece is made pixel-perfect and then scaled by Screen.width/1920,
    /// and any result icon left from the last answer is removed before the main texture is set
    /// again.
    /// </summary>
    public void OnTsFzReTrain(GameObject obj)
    {
        TS_EnsureSession(TS_Sub_FZ);
        Transform fzgroup = obj.transform.Find("fzgroup");
        var randomarry = Enumerable.Range(1, 5).ToArray().OrderBy(x => Guid.NewGuid()).ToArray();
        for (int i = 0; i < fzgroup.childCount; i++)
        {
            fzgroup.GetChild(i).GetComponent<UITexture>().mainTexture = Resources.Load("texture/TS_FZ/f" + randomarry[i]) as Texture;
            fzgroup.GetChild(i).GetComponent<UITexture>().MakePixelPerfect();
            int w = fzgroup.GetChild(i).GetComponent<UITexture>().width;
            int h = fzgroup.GetChild(i).GetComponent<UITexture>().height;
            fzgroup.GetChild(i).GetComponent<UITexture>().width = Mathf.RoundToInt(w * (float)Screen.width / 1920f);
            fzgroup.GetChild(i).GetComponent<UITexture>().height = Mathf.RoundToInt(h * (float)Screen.width / 1920f);
            if (fzgroup.GetChild(i).childCount > 0) { GameObject.Destroy(fzgroup.GetChild(i).GetChild(0).gameObject); }
        }
        ts_fz_config.SetTex(obj.transform.Find("Texture").GetComponent<UITexture>());
    }
    public void OnCreateTsFind()
    {
        DestoryItem();
        TS_EnsureSession(TS_Sub_Find);
        GameObject obj = NGUITools.AddChild(Container.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["TS_Find_Parent"].gameObject);
        StartCoroutine(TsFindReTrain(obj));
        Graph_list.Add(obj);
    }
    /// <summary>
    /// Shows the noise screen and blocks answers for one second, then fills the grid with seven of
    /// the 22 shuffled images in alternating red and blue. A random one of those seven (index 0..6)
    /// is shown on the screen as the target, and answers are re-enabled at the end.
    /// </summary>
    IEnumerator TsFindReTrain(GameObject obj)
    {
        TS_EnsureSession(TS_Sub_Find);
        Transform Tv = obj.transform.Find("Tv");
        Tv.Find("noise").gameObject.SetActive(true);
        Tv.Find("mainTex").gameObject.SetActive(false);
        ts_find_config.CanTouchAnswer = false;
        yield return new WaitForSeconds(1.0f);
        var randomarry = Enumerable.Range(1, 22).ToArray().OrderBy(x => Guid.NewGuid()).ToArray();
        Transform grid = obj.transform.Find("Grid");
        ts_find_config.CurrentValue = UnityEngine.Random.Range(0, 7);
        // Clears last round's pieces and their result icons before adding new ones.
        NGUITools.DestroyChildren(grid);
        for (int i = 0; i < 7; i++)
        {
            GameObject go = NGUITools.AddChild(grid.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["Ts_find_graph"].gameObject);
            go.GetComponent<UITexture>().mainTexture = Resources.Load("texture/TS_Find/" + randomarry[i]) as Texture;
            go.GetComponent<UITexture>().color = (i % 2 == 0 ? Color.red : new Color(0.5f, 0.5f, 1.0f));
            UIEventListener.Get(grid.GetChild(i).gameObject).onClick = OnTsFindClick;
            grid.GetComponent<UIGrid>().Reposition();
        }
        Tv.Find("noise").gameObject.SetActive(false);
        Tv.Find("mainTex").gameObject.SetActive(true);
        Tv.Find("mainTex/bg").GetComponent<UITexture>().mainTexture = Resources.Load("texture/TS_Find/" + randomarry[ts_find_config.CurrentValue]) as Texture;
        ts_find_config.CanTouchAnswer = true;
    }
    /// <summary>
    /// Clicks are ignored while a round loads. The clicked item's sibling index is compared with
    /// the target index and marked with an ok or error icon. StartCoroutine runs TsFindReTrain up
    /// to its first yield at once, so CanTouchAnswer is false again before this method returns and
    /// extra clicks during the pause are dropped.
    /// </summary>
    void OnTsFindClick(GameObject obj)
    {
        if (!ts_find_config.CanTouchAnswer) return;
        int index = obj.transform.GetSiblingIndex();
        GameObject resultIcon = NGUITools.AddChild(obj, PoolManager.Pools["Graph_Group1"].prefabs["resultItem"].gameObject);
        bool result = index == ts_find_config.CurrentValue;
        TS_AddClick(result);
        if (result) TS_RoundDone(TS_Sub_Find);
        Debug.Log(index + " " + ts_find_config.CurrentValue);
        if (result)
        {
            resultIcon.GetComponent<UISprite>().spriteName = "icon_ok";
            var tw = TweenAlpha.Begin(resultIcon.gameObject, 0.5f, 0, 0);
            tw.style = UITweener.Style.Loop;
        }
        else
        {
            resultIcon.GetComponent<UISprite>().spriteName = "icon_error";
            var tw = TweenAlpha.Begin(resultIcon.gameObject, 0.5f, 0, 0);
            tw.style = UITweener.Style.Loop;
        }
        StartCoroutine(TsFindReTrain(Graph_list[0]));
    }
    void OnCreateTSMove()
    {
        DestoryItem();
        TS_EnsureSession(TS_Sub_Move);
        GameObject obj = NGUITools.AddChild(Container.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["TS_Move_Parent"].gameObject);
        // The config gets the row of target items and the success and click callbacks before the
        // first layout.
        ts_move_config.SetInfo(obj.transform.Find("guizi"), OnTSMoveTrainSuccess, TS_MoveClick);
        OnTSMoveRetrain(obj);
        Graph_list.Add(obj);
    }
    void TS_MoveClick(bool correct)
    {
        TS_AddClick(correct);
    }
    /// <summary>
    /// Every piece placed counts as full completion. The dialog receives OnQuit and OnTSMoveRetrain
    /// as its two callbacks.
    /// </summary>
    void OnTSMoveTrainSuccess()
    {
        TS_Report(1f);
        MessageDlg.ShowMessage("训练完成，是否重新开始训练？", OnQuit, OnTSMoveRetrain);
    }
    /// <summary>
    /// Parameterless form used by the settings panel and the dialog; it relays to the overload with
    /// the move parent stored as Graph_list[0].
    /// </summary>
    void OnTSMoveRetrain()
    {
        TS_EnsureSession(TS_Sub_Move);
        if (Graph_list.Count > 0)
        {
            OnTSMoveRetrain(Graph_list[0]);
        }
    }
    /// <summary>
    /// Lays out twelve targets and twelve floor pieces, so both the guizi and floor transforms need
    /// at least twelve children. randomarry is a permutation of 0..11, and only the first twelve
    /// entries of pxrandom are read. Target s gets id s, and floor piece s takes the id, pxrandom
    /// value and opposite colour of target randomarry[s]. For example, if randomarry[0] is 5, floor
    /// piece 0 carries id 5, pxrandom[5] and 1 - colorIndexes[5].
    /// </summary>
    void OnTSMoveRetrain(GameObject obj)
    {
        ts_move_config.Init();
        Transform gz = obj.transform.Find("guizi");
        Transform fl = obj.transform.Find("floor");
        var randomarry = Enumerable.Range(0, 12).ToArray().OrderBy(x => Guid.NewGuid()).ToArray();
        var pxrandom = Enumerable.Range(1, 30).ToArray().OrderBy(x => Guid.NewGuid()).ToArray();
        int[] colorIndexes = new int[12];
        for (int k = 0; k < colorIndexes.Length; k++)
        {
            colorIndexes[k] = UnityEngine.Random.Range(0, 2);
            // All twelve floor pieces are reactivated so a retrain starts with the full set
            // visible.
            fl.GetChild(k).gameObject.SetActive(true);
        }
        for (int s = 0; s < colorIndexes.Length; s++)
        {
            UITexture guiziTexture = gz.GetChild(s).GetComponent<UITexture>();
            UITexture floorTexture = fl.GetChild(s).GetComponent<UITexture>();
            guiziTexture.GetComponent<itemInfo>().SetInfo(s, pxrandom[s]);
            floorTexture.GetComponent<itemInfo>().SetInfo(randomarry[s], pxrandom[randomarry[s]]);
            ts_move_config.SetTex(guiziTexture, colorIndexes[s], pxrandom[s]);
            ts_move_config.SetTex(floorTexture, 1 - colorIndexes[randomarry[s]], pxrandom[randomarry[s]]);
            // Dragging and pressing floor pieces is handled entirely by ts_move_config.
            UIEventListener.Get(floorTexture.gameObject).onDrag = ts_move_config.OnDrag;
            UIEventListener.Get(floorTexture.gameObject).onPress = ts_move_config.OnPress;
        }
    }
    void OnCreateTSBall()
    {
        DestoryItem();
        TS_EnsureSession(TS_Sub_Ball);
        GameObject obj = NGUITools.AddChild(Container.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["TS_QQ_Contain"].gameObject);
        // The ball logic component is added at run time with the end and click callbacks, then
        // started by OnTSBallRetrain.
        obj.AddComponent<TS_QQLogic>().Init(OnEndTsBall, TS_BallClick);
        Graph_list.Add(obj);
        OnTSBallRetrain();
    }
    void TS_BallClick(bool correct)
    {
        TS_AddClick(correct);
    }
    void OnTSBallRetrain()
    {
        TS_EnsureSession(TS_Sub_Ball);
        if (Graph_list.Count > 0)
        {
            Graph_list[0].transform.GetComponent<TS_QQLogic>().StartAll();
        }
    }
    void OnEndTsBall()
    {
        TS_Report(1f);
        MessageDlg.ShowMessage("训练完成，是否重新开始训练？", OnQuit, OnTSBallRetrain);
    }
    /// <summary>
    /// Reports only if a session is still open; after OnQuit has reported, _ts_started is already
    /// false.
    /// </summary>
    void OnDestroy()
    {
        if (_ts_started && (_ts_clicks > 0 || _ts_rounds > 0))
        {
            TS_Report(TS_ExitCompletion());
        }
    }

    /// <summary>
    /// Resets all counters and the timer. realtimeSinceStartup keeps running regardless of
    /// Time.timeScale.
    /// </summary>
    void TS_StartSession(string sub)
    {
        _ts_sub = sub;
        _ts_started = true;
        _ts_starttime = Time.realtimeSinceStartup;
        _ts_clicks = 0;
        _ts_correct = 0;
        _ts_rounds = 0;
    }

    /// <summary>
    /// The mode label is only set when a new session opens; if a session is already open its label
    /// stays.
    /// </summary>
    void TS_EnsureSession(string sub)
    {
        if (!_ts_started)
        {
            TS_StartSession(sub);
        }
    }

    /// <summary>
    /// Clicks arriving with no open session, for example between a report and the next rebuild, are
    /// not counted.
    /// </summary>
    void TS_AddClick(bool correct)
    {
        if (!_ts_started) return;
        _ts_clicks++;
        if (correct) _ts_correct++;
    }

    /// <summary>
    /// Rounds one and two only count. The third reports full completion, shows a message and opens
    /// a new session under the given label with zeroed counters.
    /// </summary>
    void TS_RoundDone(string sub)
    {
        if (!_ts_started) return;
        _ts_rounds++;
        if (_ts_rounds < TS_Round_Target) return;
        TS_Report(1f);
        MessageDlg.ShowMessage("训练完成", null);
        TS_StartSession(sub);
    }

    /// <summary>
    /// Closes the session before reporting, so a second call returns early. Completion is clamped
    /// to 0..1, and accuracy is correct over total clicks, for example 7 of 10 gives 0.7, or 0 when
    /// there were no clicks.
    /// </summary>
    void TS_Report(float completion)
    {
        if (!_ts_started) return;
        _ts_started = false;
        float duration = Time.realtimeSinceStartup - _ts_starttime;
        if (duration < 0f) duration = 0f;
        if (completion < 0f) completion = 0f;
        if (completion > 1f) completion = 1f;
        float accuracy = _ts_clicks > 0 ? (float)_ts_correct / _ts_clicks : 0f;
        TrainCollect.Report(TS_Category, _ts_sub, _ts_clicks, duration, accuracy, completion);
    }

    /// <summary>
    /// Progress when leaving early. Round modes give rounds/3, and since the counter resets on the
    /// third round this is at most 2/3. Connect gives 1 - left/total, so 6 of 16 tiles left gives
    /// 0.625. Move gives placed pieces over the target count, for example 3/12 = 0.25. The ball
    /// mode asks its logic component for its progress.
    /// </summary>
    float TS_ExitCompletion()
    {
        switch (((Globe.Train3D_TS_Type)_trainIndex))
        {
            case Globe.Train3D_TS_Type.TS_Line:
            case Globe.Train3D_TS_Type.TS_Number:
            case Globe.Train3D_TS_Type.TS_Frame:
            case Globe.Train3D_TS_Type.TS_Clock:
            case Globe.Train3D_TS_Type.TS_FZ:
            case Globe.Train3D_TS_Type.TS_FIND:
                return _ts_rounds / (float)TS_Round_Target;
            case Globe.Train3D_TS_Type.TS_Connect:
                if (_ts_connect_total <= 0) return 0f;
                return Mathf.Clamp01(1f - (float)_ts_connect_left / _ts_connect_total);
            case Globe.Train3D_TS_Type.TS_Move:
                Transform gz = ts_move_config.GuiZi_Trans;
                if (gz == null || gz.childCount <= 0) return 0f;
                return Mathf.Clamp01((float)ts_move_config.successNumber / gz.childCount);
            case Globe.Train3D_TS_Type.TS_Ball:
                if (Graph_list.Count > 0 && Graph_list[0] != null)
                {
                    TS_QQLogic ball = Graph_list[0].transform.GetComponent<TS_QQLogic>();
                    if (ball != null) return ball.GetProgress();
                }
                return 0f;
            default:
                return 0f;
        }
    }
}
