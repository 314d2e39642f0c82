/*
 * Shows a vision-training screen that builds either a grid of optotype items or a single chart
 * item inside Container, depending on the selected training type, and keeps them in step with the
 * SettingItem controls. SetCanvas picks the type, loads the default settings and builds the items.
 * BindSetting routes setting changes to handlers that recolor, fade, rescale or rebuild those
 * items. StartTrain hands the container to FullScreenCanvas and starts a timed session; when that
 * canvas closes or this object is destroyed, OnTrainClosed reports the elapsed time through
 * TrainCollect once for that session.
 */
using UnityEngine;
using Globe;
using PathologicalGames;
using System;


public class TrainCanvas : BaseCanvas
{
    public SettingItem settingitem;
    public FullScreenCanvas fullcanvas;
    /// <summary>
    /// Cast from the int passed to SetCanvas; every builder and handler below branches on it.
    /// </summary>
    Train_Dis_Type dis_type;                        //当前的训练类型

    private const string Collect_Category = "视觉刺激";
    private const string Collect_Sub_Prefix = "调节训练";
    /// <summary>
    /// Session length that counts as a full score of 1 in OnTrainClosed.
    /// </summary>
    private const float  Collect_Full_Seconds = 15 * 60f;  // 15 分钟
    private const int    Collect_ClickCount = 0;
    private const float  Collect_Accuracy = 1f;            // 训练无对错，固定 1

    /// <summary>
    /// True from the first StartTrain until OnTrainClosed runs, so a session is reported at most
    /// once and its start time is not reset by later starts.
    /// </summary>
    private bool _collect_started;
    private float _collect_starttime;

    public TrainCanvas() : base()
    {
        
    }
    /// <summary>
    /// Kept for the object's lifetime so textindex keeps cycling across rebuilds.
    /// </summary>
    Train_E_Config Train_config = new Train_E_Config();
    void Start()
    {
        this.BindSetting();
        // Relies on Container already being set, as Init does.
        UIEventListener.Get(this.Container.gameObject).onClick = OnClickContainer;
    }

    public override void Init()
    {
        this.Container = transform.Find("Container");
        this.settingitem = transform.Find("SettingItem").GetComponent<SettingItem>();
    }
    void OnClickContainer(GameObject obj)
    {
        // Clicking regenerates the random grid for the grid types only; the single-item types keep
        // their one item.
        if (dis_type != Train_Dis_Type.Custom_Cross && dis_type != Train_Dis_Type.Asti_Panel)
        {
            Create_Train_E((Train_E_Config.RangeType)settingitem.settinginfo.EyeRangeIndex);
        }
    }
    public override void SetCanvas(int index)
    {
        // Both start fully transparent and fade in to 1 over 0.3 seconds.
        this.Container.GetComponent<UIWidget>().alpha = 0;
        this.settingitem.GetComponent<UIPanel>().alpha = 0;

        TweenAlpha.Begin(this.Container.gameObject, 0.3f, 1f, 0);
        TweenAlpha.Begin(this.settingitem.gameObject, 0.3f, 1f, 0);
        // Must be set before the defaults load and the items are built, because Create_Train_E and
        // Create_Train_One read dis_type.
        dis_type = (Train_Dis_Type)index;
        settingitem.SetRestTrain(OnRestTrain);
        settingitem.LoadTrain_DefaultSetting(index);
        if (fullcanvas != null)
        {
            // Lets the full-screen canvas end the reporting session when it closes.
            fullcanvas.OnClosed = OnTrainClosed;
        }
        switch (dis_type)
        {
            case Train_Dis_Type.E:
            case Train_Dis_Type.C:
            case Train_Dis_Type.Number:
            case Train_Dis_Type.Character:
            case Train_Dis_Type.Graph:
                settingitem.CreateGroup_Range();
                this.Create_Train_E((Train_E_Config.RangeType)settingitem.settinginfo.EyeRangeIndex);
                break;
            case Train_Dis_Type.Custom_Cross:
            case Train_Dis_Type.Asti_Panel:
                settingitem.CreateGroup_NoRange();
                this.Create_Train_One();
                break;
        }
    }
    void OnRestTrain()
    {
        // A reset reloads the defaults for the current type, reapplies the fog color and rebuilds
        // the grid at the default range, except for the single-item types.
        this.settingitem.LoadTrain_DefaultSetting((int)dis_type);
        this.SetFogBackGround(this.settingitem.settinginfo.FogColor);
        if (dis_type != Train_Dis_Type.Asti_Panel && dis_type != Train_Dis_Type.Custom_Cross)
        {
            this.SetRangeChange(this.settingitem.settinginfo.EyeRangeIndex);
        }
        
    }
    public void RestSetting()
    {
    }
    public void BindSetting()
    {
        this.settingitem.FogColorChange = SetFogBackGround;
        this.settingitem.BgColorChange = SetBackGround;
        this.settingitem.BriteChange = SetBrightChange;
        this.settingitem.SizeChange = SetSizeChange;
        this.settingitem.OnStartTrain = StartTrain;
        this.settingitem.EyeRangeChange = SetRangeChange;
    }

    void StartTrain()
    {
        // The user check runs only when no session is open, so a second start within a session
        // skips it and keeps the original start time.
        if (!_collect_started && !TrainCollect.EnsureSelectedUser())
        {
            return;
        }
        fullcanvas.StartTrain(this.Container, this.settingitem.settinginfo);
        if (!_collect_started)
        {
            _collect_started = true;
            _collect_starttime = Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// Z scale is 0 here as in the builders, so only x and y matter.
    /// </summary>
    void SetSizeChange(float size)
    {
        this.Container.localScale = new Vector3(size, size, 0);
    }
    void SetBrightChange(float alpha)
    {
        // Applies to every tracked item, including the per-row value labels.
        for (int i = 0; i < Graph_list.Count; i++)
        {
            Graph_list[i].GetComponent<Graph_Train_Item>().SetAlpha(alpha);
        }
    }
    void SetFogBackGround(Color color)
    {
        for (int i = 0; i < Graph_list.Count; i++)
        {
            Graph_list[i].GetComponent<Graph_Train_Item>().SetColor(color);
        }
    }
    void SetBackGround(Color color)
    {
        fullcanvas.SetBackGroundColor(color);
    }
    /// <summary>
    /// 设置Range有变化的时候触发事件
    /// </summary>
    void SetRangeChange(int index)
    {
        this.Create_Train_E((Train_E_Config.RangeType)index);
    }


    #region 自适应力练习控制
    /// <summary>
    /// Rebuilds the grid: each row i has Horizontal_Numbers items plus one label showing
    /// showtext[i], so SetRangeType must return at least Vertical_Numbers strings. Rows shrink by
    /// Vertical_DampFac per row.
    /// </summary>
    public void Create_Train_E(Train_E_Config.RangeType rangetype)
    {

        this.DestoryItem();
        string[] showtext = Train_config.SetRangeType(rangetype);
        for (int i = 0; i < Train_config.Vertical_Numbers; i++)
        {
            for (int j = 0; j < Train_config.Horizontal_Numbers; j++)
            {
                bool isnumber = dis_type == Train_Dis_Type.Number || dis_type == Train_Dis_Type.Character;
                string prename = isnumber ? "Graph_Item_Number" : "Graph_Item_E";
                // With a damp factor of 0.1, row 2 gets 0.8, and the same factor narrows that
                // row's spacing below.
                float DampFac = 1f - Train_config.Vertical_DampFac * i;
                GameObject go1 = NGUITools.AddChild(this.Container.gameObject, PoolManager.Pools["Graph_Group1"].prefabs[prename].gameObject);
                Graph_Train_Item eitem = go1.GetComponent<Graph_Train_Item>();

                if (dis_type == Train_Dis_Type.E || dis_type == Train_Dis_Type.C)
                {
                    if (dis_type == Train_Dis_Type.C)
                    {
                        go1.GetComponent<UISprite>().spriteName = "C_Graph";
                    }
                    // Random.Range with int bounds excludes the upper one, so this gives rotations
                    // 0 to 3, graph ids 1 to 12, digits 0 to 9 and text indices 0 to 6.
                    eitem.SetItem((Graph_Rotation)UnityEngine.Random.Range(0, 4), DampFac);
                }
                else if (dis_type == Train_Dis_Type.Graph)
                {
                    eitem.SetItem(UnityEngine.Random.Range(1, 13), DampFac);
                }
                else if (dis_type == Train_Dis_Type.Number)
                {
                    eitem.SetItem("number_" + UnityEngine.Random.Range(0, 10), DampFac);
                }
                else
                {
                    // The text set is chosen by textindex, which advances after each rebuild.
                    eitem.SetItem("text" + Train_config.textindex.ToString() + "_" + UnityEngine.Random.Range(0, 7).ToString(), DampFac);
                }
                eitem.SetColor(settingitem.settinginfo.FogColor);
                eitem.SetAlpha(settingitem.settinginfo.Bright);
                // Centers the row: with 5 columns, j runs 0 to 4 and x runs from -2 to +2 spacings
                // times the damp factor. The rows are centered vertically the same way.
                go1.transform.localPosition = new Vector3((j - (Train_config.Horizontal_Numbers - 1) / 2f) * Train_config.Horizontal_Space * (1 - Train_config.Vertical_DampFac * i), ((Train_config.Vertical_Numbers - 1) / 2f - i) * Train_config.Vertical_Space, 0);
                Graph_list.Add(go1);
            }
            GameObject go = NGUITools.AddChild(this.Container.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["Graph_Item_E_Degree"].gameObject);
            // Placed at the last column's x and 50 units (scaled by the row factor) below that
            // row.
            go.transform.localPosition = new Vector3((Train_config.Horizontal_Numbers - 1 - (Train_config.Horizontal_Numbers - 1) / 2f) * Train_config.Horizontal_Space * (1 - Train_config.Vertical_DampFac * i), ((Train_config.Vertical_Numbers - 1) / 2f - i) * Train_config.Vertical_Space - 50 * (1 - Train_config.Vertical_DampFac * i), 0);
            Graph_Train_Item item = go.GetComponent<Graph_Train_Item>();
            item.SetValue(showtext[i]);
            item.SetColor(settingitem.settinginfo.FogColor);
            item.SetAlpha(settingitem.settinginfo.Bright);
            Graph_list.Add(go);
        }
        // Cycles the text set through 0 to 4 on each rebuild.
        Train_config.textindex = (Train_config.textindex + 1) % 5;
        this.Container.localScale = new Vector3(settingitem.settinginfo.Big, settingitem.settinginfo.Big, 0);


    }
    #endregion

    #region Custom_Cross
    /// <summary>
    /// Used for the two types that show a single fixed chart. It gets no brightness, so only color
    /// and size settings affect it.
    /// </summary>
    void Create_Train_One()
    {
        this.DestoryItem();
        string prename = dis_type == Train_Dis_Type.Custom_Cross ? "Graph_Item_Custom_Cross" : "Graph_Item_Asti_Panel";
        GameObject go = NGUITools.AddChild(this.Container.gameObject, PoolManager.Pools["Graph_Group1"].prefabs[prename].gameObject);
        Graph_list.Add(go);
        Graph_Train_Item item = go.GetComponent<Graph_Train_Item>();
        item.SetColor(settingitem.settinginfo.FogColor);
        this.Container.localScale = new Vector3(settingitem.settinginfo.Big, settingitem.settinginfo.Big, 0);
    }
    #endregion

    void OnTrainClosed()
    {
        // Without this guard, a close with no started session would report a bogus time.
        if (!_collect_started) { return; }
        _collect_started = false;

        float elapsed = Time.realtimeSinceStartup - _collect_starttime;
        if (elapsed < 0f) { elapsed = 0f; }
        // Progress is capped at 1: for example, 450 seconds gives 0.5 and 1200 seconds gives 1.
        float value = elapsed >= Collect_Full_Seconds ? 1f : elapsed / Collect_Full_Seconds;

        TrainCollect.Report(
            Collect_Category,
            Collect_Sub_Prefix + GetTrainName(dis_type),
            Collect_ClickCount,
            elapsed,
            Collect_Accuracy,
            value
        );
    }

    static string GetTrainName(Train_Dis_Type type)
    {
        switch (type)
        {
            case Train_Dis_Type.Custom_Cross: return "标准近交叉视标";
            case Train_Dis_Type.E:            return "E字标";
            case Train_Dis_Type.C:            return "C字标";
            case Train_Dis_Type.Number:       return "数字标";
            case Train_Dis_Type.Character:    return "文字标";
            case Train_Dis_Type.Graph:        return "图形视力表";
            case Train_Dis_Type.Asti_Panel:   return "散光盘";
            // Any other type reports its enum name.
            default:                          return type.ToString();
        }
    }

    void OnDestroy()
    {
        // Clears the callback only if it still points to this instance's handler, so a handler set
        // by someone else is left in place.
        if (fullcanvas != null && fullcanvas.OnClosed == (System.Action)OnTrainClosed)
        {
            fullcanvas.OnClosed = null;
        }
        // A session still open at destruction is reported here, since no close event will arrive.
        if (_collect_started)
        {
            OnTrainClosed();
        }
    }

}
