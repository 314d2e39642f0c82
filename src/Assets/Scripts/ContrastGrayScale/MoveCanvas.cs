/*
 * Builds and drives a moving-target training view. SetSingleMoveCanvas or SetDoubleMoveCanvas
 * fades in the container and settings panel, loads defaults into settingitem, and fills Container
 * with pooled NGUI items tracked in Graph_list. The setting callbacks bound in Start restyle those
 * items or rescale Container, and the start callbacks hand Container and settingitem.settinginfo
 * to fullcanvas. One _collect_started flag and a realtime timestamp span from the first start
 * until fullcanvas's OnClosed or OnDestroy, which reports elapsed seconds and progress through
 * TrainCollect. Each setup method sets the other mode field to none, so the report names only the
 * mode last set up.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoveCanvas : MonoBehaviour
{

	/// <summary>
	/// Current single-target mode. GetCollectSubCategory checks it before movedouble_type when
	/// naming the report.
	/// </summary>
	private Globe.Train_Move_Single_Type movesingle_type;
	private Globe.Train_Move_Double_Type movedouble_type;

	public SettingItem settingitem;
	public FullScreenCanvas fullcanvas;

	// ================================================================
	// 训练采集上报
	// ================================================================
	private const string Collect_Category = "视觉刺激";
	// 单视标 / 双视标 都用同一个一级"视觉刺激",二级用前缀区分开
	private const string Collect_Sub_Prefix_Single = "单视标运动";
	private const string Collect_Sub_Prefix_Double = "双视标运动";
	// 完成进度按此时长计算, 单位: 秒
	private const float Collect_Full_Seconds = 900f;
	// 本训练没有点击概念, 固定上报 0。
	private const int Collect_ClickCount = 0;
	// 固定上报 1。
	private const float Collect_Accuracy = 1f;
	// 标记是否已经真正"开始训练", UI 切换面板阶段不算
	private bool _collect_started;
	/// <summary>
	/// realtimeSinceStartup keeps counting while Time.timeScale is 0, so paused time is included in
	/// the reported duration.
	/// </summary>
	private float _collect_starttime;

	/// <summary>
	/// config serves the single mode and also Create_Double_Move_E, which uses its grid counts and
	/// ChangeIndex. The text and Chinese grids use doubleConfig.
	/// </summary>
	private MoveConfig config = new MoveConfig();
	private MoveDoubleConfig doubleConfig = new MoveDoubleConfig();

	public void SetSingleMoveCanvas(int index)
	{
		// Alpha is zeroed first so that the 0.3 s tweens fade both panels up to 1 from invisible.
		Container.GetComponent<UIWidget>().alpha = 0;
		settingitem.GetComponent<UIPanel>().alpha = 0;
		TweenAlpha.Begin(Container.gameObject, 0.3f, 1, 0);
		TweenAlpha.Begin(settingitem.gameObject, 0.3f, 1, 0);

		config.Init();

		movesingle_type = (Globe.Train_Move_Single_Type)index;
		settingitem.SetRestTrain(OnRestSingleMoveTrain);
		settingitem.LoadMoveSingle_DefaultSetting(index);

		// Create_Single_Move reads settingitem.settinginfo, so it runs after the defaults for this
		// index are loaded.
		settingitem.CreateSingleMoveSetting(StartSingleTrain);
		
		Create_Single_Move(movesingle_type);
		movedouble_type = Globe.Train_Move_Double_Type.none;

		// 绑定关闭训练的回调
		if (fullcanvas != null)
			fullcanvas.OnClosed = OnMoveTrainClosed;
	}
	/// <summary>
	/// The reset reloads defaults for the current mode and pushes fog colour and move type onto the
	/// existing items without rebuilding them.
	/// </summary>
	void OnRestSingleMoveTrain()
	{
		settingitem.LoadMoveSingle_DefaultSetting((int)movesingle_type);
		SetFogBackGround(settingitem.settinginfo.FogColor);
		SetMoveTypeChange(settingitem.settinginfo.MoveTypeIndex);
	}

	public void SetDoubleMoveCanvas(int index)
	{
		Container.GetComponent<UIWidget>().alpha = 0;
		settingitem.GetComponent<UIPanel>().alpha = 0;
		TweenAlpha.Begin(Container.gameObject, 0.3f, 1, 0);
		TweenAlpha.Begin(settingitem.gameObject, 0.3f, 1, 0);
		doubleConfig.Init();

		settingitem.LoadMoveDouble_DefaultSetting(index);
		settingitem.SetRestTrain(OnRestDoubleMoveTrain);
		settingitem.CreateDoubleMoveSetting(StartDoubleTrain);

		movedouble_type = (Globe.Train_Move_Double_Type)index;
		CreateDoubleMoveCanvas(movedouble_type);
		movesingle_type = Globe.Train_Move_Single_Type.none;

		// 绑定关闭训练的回调
		if (fullcanvas != null)
			fullcanvas.OnClosed = OnMoveTrainClosed;
	}
	/// <summary>
	/// For double modes, the reset reapplies only the fog colour to the current grid.
	/// </summary>
	void OnRestDoubleMoveTrain()
	{
		settingitem.LoadMoveDouble_DefaultSetting((int)movedouble_type);
		SetFogBackGround(settingitem.settinginfo.FogColor);
	}

	/// <summary>
	/// Any other value, including none, leaves Container and Graph_list untouched, because no
	/// builder or DestoryItem runs.
	/// </summary>
	void CreateDoubleMoveCanvas(Globe.Train_Move_Double_Type type)
	{
		switch (type)
		{
			case Globe.Train_Move_Double_Type.MoveDouble_E:
				Create_Double_Move_E();
				break;
			case Globe.Train_Move_Double_Type.MoveDouble_Text:
				Create_Double_Move_Text();
				break;
			case Globe.Train_Move_Double_Type.MoveDouble_China:
				Create_Double_Move_China();
				break;
			default:
				break;
		}
	}
	void Start()
	{
		BindSetting();
		UIEventListener.Get(Container.gameObject).onClick = OnClickContainer;
	}
	/// <summary>
	/// A click rebuilds the graph and number single modes, and each rebuild advances ChangeIndex to
	/// the next symbol. Dot mode is not rebuilt. The double dispatch then rebuilds whichever double
	/// grid is set.
	/// </summary>
	void OnClickContainer(GameObject obj)
    {
		if (movesingle_type == Globe.Train_Move_Single_Type.MoveSingle_Graph || 
			movesingle_type == Globe.Train_Move_Single_Type.MoveSingle_Number)
        {
			Create_Single_Move(movesingle_type);
        }
		CreateDoubleMoveCanvas(movedouble_type);
	}
	/// <summary>
	/// Holds every object created under Container. DestoryItem empties it before each rebuild, and
	/// the brightness and fog callbacks walk it.
	/// </summary>
	List<GameObject> Graph_list = new List<GameObject>();
	void DestoryItem()
	{
		for (int i = 0; i < Graph_list.Count; i++)
		{
			Destroy(Graph_list[i]);
		}
		Graph_list.Clear();
	}

	public void BindSetting()
    {
		settingitem.FogColorChange = SetFogBackGround;
		settingitem.BgColorChange = SetBackGround;
		settingitem.BriteChange = SetBrightChange;
		settingitem.SizeChange = SetSizeChange;
		settingitem.MoveTagSizeChange = SetTagSizeChange;
		settingitem.MoveDirectChange = SetMoveDirectChange;
		settingitem.MoveTypeChange = SetMoveTypeChange;
	}

	/// <summary>
	/// The user check and the timestamp apply only to the first start. Later starts in the same
	/// session skip both, so the reported time runs from the first start to the close.
	/// </summary>
	void StartSingleTrain()
	{
		// 训练开始时先确认已选择用户
		if (!_collect_started && !TrainCollect.EnsureSelectedUser())
		{
			return;
		}

		fullcanvas.StartMove(Container, settingitem.settinginfo, config);
		if (!_collect_started)
		{
			_collect_started = true;
			_collect_starttime = Time.realtimeSinceStartup;
		}
	}

	void StartDoubleTrain()
	{
		if (!_collect_started && !TrainCollect.EnsureSelectedUser())
		{
			return;
		}

		fullcanvas.StartDoubleMove(Container, settingitem.settinginfo);
		if (!_collect_started)
		{
			_collect_started = true;
			_collect_starttime = Time.realtimeSinceStartup;
		}
	}

	void SetSizeChange(float size)
	{
		// size / 15 maps 0..15 linearly onto a scale of 0.5..7, and Mathf.Lerp clamps t, so values
		// outside that range give 0.5 or 7. For example, size 7.5 gives 3.75.
		float scale= Mathf.Lerp(0.5f, 7f, size / 15f);
		Container.localScale = new Vector3(scale, scale, 0);
	}
	void SetBrightChange(float alpha)
    {
		// Every listed object, the oval included, is read through its Graph_Train_Item component.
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

	void SetTagSizeChange(float size)
	{
		// move_graph is assigned only by Create_Single_Move, so this scales the single-mode moving
		// symbol.
		move_graph.transform.localScale = new Vector3(size, size, 0);
	}

	void SetMoveDirectChange(int index)
	{
		config.UpdateBaziInfo(index);
	}

	/// <summary>
	/// Index 0 loads the "tuoyuan" texture and any other index loads "8zi". Only index 1 also
	/// resets config from the current settings.
	/// </summary>
	void SetMoveTypeChange(int index)
	{
		if (move_yuan != null)
		{
			string move_str = index == 0 ? "tuoyuan" : "8zi";
			move_yuan.mainTexture = Resources.Load("texture/Move/" + move_str) as Texture;
		}
		if (index == 1)
        {
			config.Rest(settingitem.settinginfo);
		}
	}

	UIWidget move_yuan;
	Graph_Train_Item move_graph;
	public Transform Container;
	/// <summary>
	/// Builds two items: the oval track at the origin and the moving symbol at (-153, 40). The
	/// oval's half width and half height become config's radii.
	/// </summary>
	public void Create_Single_Move(Globe.Train_Move_Single_Type type)
	{
		DestoryItem();

		move_yuan = NGUITools.AddChild(Container.gameObject, PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["Graph_Move_Tuoyuan"].gameObject).GetComponent<UIWidget>();
		move_yuan.transform.localPosition = new Vector3(0, 0, 0);
		move_yuan.GetComponent<Graph_Train_Item>().FullScreenCanvasShow = false;
		move_yuan.color = settingitem.settinginfo.FogColor;
		SetMoveTypeChange(settingitem.settinginfo.MoveTypeIndex);
		Graph_list.Add(move_yuan.gameObject);

		string prefab_name = type == Globe.Train_Move_Single_Type.MoveSingle_Number ? "Graph_Move_Item_number" : "Graph_Move_Item";
		move_graph = NGUITools.AddChild(Container.gameObject, PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs[prefab_name].gameObject).GetComponent<Graph_Train_Item>();
		move_graph.transform.localPosition = new Vector3(-153, 40, 0);
		move_graph.SetCAS(settingitem.settinginfo.FogColor, settingitem.settinginfo.Bright, settingitem.settinginfo.MoveTagBig);
		Graph_list.Add(move_graph.gameObject);


		config.SetOvalSize(move_yuan.width / 2, move_yuan.height / 2);
		config.Rest(settingitem.settinginfo);
		if (type == Globe.Train_Move_Single_Type.MoveSingle_Dot)
		{
			move_graph.SetValue("dot");
		}
		else if (type == Globe.Train_Move_Single_Type.MoveSingle_Graph)
			move_graph.SetValue("graph_test_" + (config.ChangeIndex++ % 10 + 1));
		else
			move_graph.SetValue("number_" + (config.ChangeIndex++ % 10));

		// Same 0.5..7 mapping as SetSizeChange, applied from the saved Big value.
		float scale = Mathf.Lerp(0.5f, 7f, settingitem.settinginfo.Big / 15f);
		Container.localScale = new Vector3(scale, scale, 0);
	}

	/// <summary>
	/// Builds a 2x2 grid. index++ % 4 gives each cell a different Graph_Rotation value 0..3, and
	/// all four cells share the letter leterstr[config.ChangeIndex], which must be 0 or 1.
	/// </summary>
	public void Create_Double_Move_E()
	{
		DestoryItem();
		config.Vertical_Numbers = 2;
		config.Horizontal_Numbers = 2;
		int index = 0;
		string[] leterstr = new string[2] { "E_Graph", "C_Graph" }; 

		for (int i = 0; i < config.Vertical_Numbers; i++)
		{
			for (int j = 0; j < config.Horizontal_Numbers; j++)
			{
				GameObject obj = NGUITools.AddChild(Container.gameObject, PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["Graph_Item_E"].gameObject);
				obj.GetComponent<Graph_Train_Item>().SetItem((Globe.Graph_Rotation)(index++ % 4));
				obj.GetComponent<Graph_Train_Item>().SetValue(leterstr[config.ChangeIndex]);
				obj.GetComponent<Graph_Train_Item>().SetCAS(settingitem.settinginfo.FogColor, settingitem.settinginfo.Bright);
				// Centres the grid on Container. With 2 columns, j = 0 sits at -0.5 ×
				// Horizontal_Space and j = 1 at +0.5. Row 0 is at the top because y decreases as i
				// grows.
				obj.transform.localPosition = new Vector3((j - (config.Horizontal_Numbers - 1) / 2f) * config.Horizontal_Space, ((config.Vertical_Numbers - 1) / 2f - i) * config.Vertical_Space, 0);
				Graph_list.Add(obj);
			}
		}
		// Toggles between 0 and 1, so the next build switches the letter between E_Graph and
		// C_Graph.
		config.ChangeIndex = (config.ChangeIndex + 1) % 2;
	}

	/// <summary>
	/// 移动 文字
	/// </summary>
	public void Create_Double_Move_Text()
	{
		DestoryItem();
		doubleConfig.Vertical_Numbers = 2;
		doubleConfig.Horizontal_Numbers = 5;
		for (int i = 0; i < doubleConfig.Vertical_Numbers; i++)
		{
			for (int j = 0; j < doubleConfig.Horizontal_Numbers; j++)
			{
				GameObject obj = NGUITools.AddChild(Container.gameObject, PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["Graph_Item_Number"].gameObject);
				obj.transform.localPosition = new Vector3((j - (doubleConfig.Horizontal_Numbers - 1) / 2f) * doubleConfig.Horizontal_Space, ((doubleConfig.Vertical_Numbers - 1) / 2f - i) * doubleConfig.Vertical_Space, 0);
				// Row-major numbering over the 2x5 grid gives number_0 through number_9.
				obj.GetComponent<Graph_Train_Item>().SetValue("number_" + (i * doubleConfig.Horizontal_Numbers + j));
				obj.GetComponent<Graph_Train_Item>().SetCAS(settingitem.settinginfo.FogColor, settingitem.settinginfo.Bright);
				Graph_list.Add(obj);
			}
		}
		// Modulo 1 leaves ChangeIndex at 0 after every build. This grid does not read it.
		doubleConfig.ChangeIndex = (doubleConfig.ChangeIndex + 1) % 1;
	}

	/// <summary>
	/// 移动 汉字
	/// </summary>
	public void Create_Double_Move_China()
	{
		DestoryItem();
		doubleConfig.Vertical_Numbers = 2;
		doubleConfig.Horizontal_Numbers = 4;
		for (int i = 0; i < doubleConfig.Vertical_Numbers; i++)
		{
			for (int j = 0; j < doubleConfig.Horizontal_Numbers; j++)
			{
				GameObject obj = NGUITools.AddChild(Container.gameObject, PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["Graph_Item_Number"].gameObject);
				obj.transform.localPosition = new Vector3((j - (doubleConfig.Horizontal_Numbers - 1) / 2f) * doubleConfig.Horizontal_Space, ((doubleConfig.Vertical_Numbers - 1) / 2f - i) * doubleConfig.Vertical_Space, 0);
				// ChangeIndex selects the set and the cell picks the entry. For example,
				// ChangeIndex 2 yields text2_0 through text2_7.
				obj.GetComponent<Graph_Train_Item>().SetValue("text" + doubleConfig.ChangeIndex + "_" + ((i * doubleConfig.Horizontal_Numbers + j))); 
				obj.GetComponent<Graph_Train_Item>().SetCAS(settingitem.settinginfo.FogColor, settingitem.settinginfo.Bright);
				Graph_list.Add(obj);
			}
		}
		// Cycles through five sets, 0 to 4, one per rebuild.
		doubleConfig.ChangeIndex = (doubleConfig.ChangeIndex + 1) % 5;
	}

	// ----------------------------------------------------------------
	// TrainCollect 上报
	// 全屏画布关闭时触发 OnClosed 回调, 本方法就是收尾上报。
	// 本训练没有"正确率"概念,固定上报允许误差 1、点击次数 0。
	// ----------------------------------------------------------------
	void OnMoveTrainClosed()
	{
		// The flag is cleared before reporting, so a close followed by OnDestroy produces only one
		// report.
		if (!_collect_started)
			return;
		_collect_started = false;

		float seconds = Time.realtimeSinceStartup - _collect_starttime;
		if (seconds < 0f)
			seconds = 0f;

		// For example, 300 s gives 300 / 900 ≈ 0.333, and any run of 900 s or more reports 1.
		float progress = (seconds >= Collect_Full_Seconds)
			? 1f
			: seconds / Collect_Full_Seconds;

		TrainCollect.Report(
			Collect_Category,
			GetCollectSubCategory(),
			Collect_ClickCount,
			seconds,
			Collect_Accuracy,
			progress);
	}

	// 把 enum(单视标 / 双视标)转成带前缀的字符串
	// 没有对应显示名时回退到枚举名
	string GetCollectSubCategory()
	{
		// The single mode is checked first. For example, MoveSingle_Number yields the single
		// prefix followed by "数字". The fallback name is used only when both modes are none.
		if (movesingle_type != Globe.Train_Move_Single_Type.none)
			return Collect_Sub_Prefix_Single + GetSingleMoveName(movesingle_type);
		if (movedouble_type != Globe.Train_Move_Double_Type.none)
			return Collect_Sub_Prefix_Double + GetDoubleMoveName(movedouble_type);
		return "未命名训练";
	}
	static string GetSingleMoveName(Globe.Train_Move_Single_Type t)
	{
		switch (t)
		{
			case Globe.Train_Move_Single_Type.MoveSingle_Dot:    return "反差光点";
			case Globe.Train_Move_Single_Type.MoveSingle_Number: return "数字";
			case Globe.Train_Move_Single_Type.MoveSingle_Graph:  return "特殊图形";
			default:                                             return t.ToString();
		}
	}
	static string GetDoubleMoveName(Globe.Train_Move_Double_Type t)
	{
		switch (t)
		{
			case Globe.Train_Move_Double_Type.MoveDouble_E:      return "E字标";
			case Globe.Train_Move_Double_Type.MoveDouble_Text:   return "字符标";
			case Globe.Train_Move_Double_Type.MoveDouble_China:  return "汉字标";
			default:                                             return t.ToString();
		}
	}

	// 销毁时如果还在训练中, 兜底上报一次, 避免丢数
	void OnDestroy()
	{
		// OnClosed is cleared only if it still points at this handler, so a handler installed by
		// another owner is kept.
		if (fullcanvas != null && fullcanvas.OnClosed == OnMoveTrainClosed)
			fullcanvas.OnClosed = null;
		if (_collect_started)
			OnMoveTrainClosed();
	}
}
