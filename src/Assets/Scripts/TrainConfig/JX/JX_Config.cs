/*
 * Runs a colouring trainer. Outline textures for a level are loaded, and the user fills regions by
 * clicking (flood fill), by dragging between two points, or by free brushing. Painted pixels are
 * counted against the outline's opaque pixels, and NextPlay fires once coverage reaches 95%. A
 * stimulus background (stripes, expanding rings or a spin pattern) is also generated and rotated
 * or animated during training. Calls go in this order: SetLevel and SetType, then Init to load the
 * folder, LoadResourceTex to bind widgets and handlers, and StartTrain; Update animates the rings.
 * TexColorArry (paint) and TexColorBgArry (outline) are shared by all handlers and indexed as
 * y*texWidth+x.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//////////////////////////////////////////////////////////////
// 案例所用配置文件
// 可供游戏内和编辑器内使用
//////////////////////////////////////////////////////////////

public class JX_Config : BaseConfig
{

	/// <summary>
	/// point selects click flood fill, line selects drag-between-points, and render selects free
	/// brushing; point and line also read from the dot folder, while render reads from the graph
	/// folder.
	/// </summary>
	public enum BrushType
	{
		point = 0,
		render = 1,
		line = 2,
	}

	/// <summary>
	/// Callback that CheckComplete invokes at most once per Init.
	/// </summary>
	private NextPlay nextplay;

	/// <summary>
	/// Paint layer of texWidth*texWidth pixels, starting fully transparent; a painted pixel is set
	/// to green, so alpha &gt;= 0.1 means already painted.
	/// </summary>
	private Color[] TexColorArry;
	/// <summary>
	/// Pixels of the current outline texture; alpha above about 0.1 marks a pixel that counts as
	/// paintable.
	/// </summary>
	private Color[] TexColorBgArry;
	public delegate void NextPlay ();
	/// <summary>
	/// Receives the paint layer after click and line fills; tex2dbg receives it after brush
	/// strokes; ciji2bg is the stimulus texture rebuilt by LoadCijiTex.
	/// </summary>
	private Texture2D tex2dtemp;
	private Texture2D tex2dbg;
	private Texture2D ciji2bg;
	private UITexture _CanvasTexure;
	private UITexture _CijiTexure;
	private int texIndex = 1;
	public int texWidth = 512;
	/// <summary>
	/// Brush radius in pixels used by CopyDotToTex.
	/// </summary>
	private int Linewidth = 4;

	private Vector2 dragStart;
	private Vector2 dragover;
	/// <summary>
	/// Zero means there is no previous brush point, so RenderColor draws no segment for the first
	/// drag event.
	/// </summary>
	private Vector2 LastRenderPos = Vector2.zero;

	private bool canTrain;
	private BrushType _Brushtype;
	/// <summary>
	/// Density of stripes or rings; LoadResourceTex resets it to 4.
	/// </summary>
	private int _CijiNum = 4;
	/// <summary>
	/// One stimulus rotation lasts 10/speed seconds.
	/// </summary>
	private float speed = 1;
	private Color bgcolor = Color.black;
	private Color fgcolor = Color.white;
	private int _Level;
	private int _Fileindex;
	private int _CijiType;
	/// <summary>
	/// Radius offset of the rings, grown by Update so they move outward.
	/// </summary>
	private float radiodistance = 1f;
	/// <summary>
	/// Stripe and ring textures are built at 1/5 of the widget size, e.g. a 1000-wide widget gives
	/// a 200-pixel texture.
	/// </summary>
	private float scaleFac = 5;
	private UnityEngine.Object[] _TexureArry;
	/// <summary>
	/// Completion denominator (outline pixels) and numerator (painted outline pixels).
	/// </summary>
	private int _bgpiexlAllNumber = 0;
	private int _currentnumber = 0;

	// ============ 正确点击检测 ============
	private int _clickCount = 0;       // 总点击次数
	private int _correctCount = 0;     // 正确命中次数（点击点处是涂画区域）
	private const float Complete_Ratio = 0.95f; // 完成阈值: 当前涂色数 / 总涂色数
	/// <summary>
	/// Latch so completion fires only once; Init clears it.
	/// </summary>
	private bool _complete_fired = false;

	/// <summary>
	/// Clears only the click statistics; pixel counts and the completion latch are left alone.
	/// </summary>
	public void ResetCollect()
	{
		_clickCount = 0;
		_correctCount = 0;
	}

	/// <summary>
	/// 点击总数
	/// </summary>
	public int ClickCount { get { return _clickCount; } }

	/// <summary>
	/// 正确率 = 正确点击(点到涂画区域) / 总点击数
	/// </summary>
	public float AccuracyRate {
		// Zero clicks yield 0 instead of a division by zero; 8 correct of 10 clicks gives 0.8.
		get { return _clickCount > 0 ? (float)_correctCount / _clickCount : 0f; }
	}

	/// <summary>
	/// 完成度 = 当前涂色像素 / 总涂色像素
	/// </summary>
	public float CompletionRate {
		// For example, 9500 painted of 10000 outline pixels gives 0.95, which meets
		// Complete_Ratio.
		get { return _bgpiexlAllNumber > 0 ? Mathf.Clamp01((float)_currentnumber / _bgpiexlAllNumber) : 0f; }
	}

	/// <summary>
	/// 是否已完成涂色（CompletionRate >= Complete_Ratio）
	/// 为防止永久锁定，重新开始时（Init）将清除该标记
	/// </summary>
	public bool IsCompleted { get { return _complete_fired; } }

	/// <summary>
	/// Called after each click fill, each finished line and each brush release; it does nothing
	/// when no outline pixels were counted.
	/// </summary>
	private void CheckComplete()
	{
		if (_complete_fired) return;
		if (_bgpiexlAllNumber <= 0) return;
		if (CompletionRate < Complete_Ratio) return;
		_complete_fired = true;
		if (nextplay != null)
			nextplay();
	}

	
	public override void Clear ()
	{

	}

	/// <summary>
	/// Input handlers all return early until canTrain is set. Stripe and Spin start a looping
	/// rotation lasting 10/speed seconds, while Screw is animated by Update instead.
	/// </summary>
	public void StartTrain ()
	{

		canTrain = true;

		switch((CijiBgType)_CijiType)
		{

		case CijiBgType.Stripe:
		case CijiBgType.Spin:
			Quaternion quad = new Quaternion ();
			quad.eulerAngles = new Vector3 (0, 0, 359.99f);
			TweenRotation.Begin (_CijiTexure.gameObject, 10/speed, quad).style = UITweener.Style.Loop;
			break;
		}		
	}

	/// <summary>
	/// Disables the rotation tween and puts the stimulus back at zero rotation.
	/// </summary>
	public void StopTrain ()
	{
		canTrain = false;

		if (_CijiTexure != null)
		{
			TweenRotation t = _CijiTexure.GetComponent<TweenRotation> ();
			if(t != null)
			{
				t.enabled = false;
			}
			_CijiTexure.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 0));
		}

		


	}

	/// <summary>
	/// Each stimulus setter rebuilds the texture at once, so LoadResourceTex must already have
	/// assigned _CijiTexure.
	/// </summary>
	public void SetCijiNum (int num)
	{
		_CijiNum = num;
		LoadCijiTex ();
	}

	public void SetCijiType (int type)
	{
		_CijiType = type;
		LoadCijiTex ();
	}

	public void SetCijiSpeed (int index)
	{
		// index 0 gives speed 1 (10 s per turn); index 2 gives 5 (2 s per turn). A running tween
		// gets the new duration immediately.
		speed = 1 + index * 2;
		TweenRotation t = _CijiTexure.GetComponent<TweenRotation> ();
		if(t != null)
		{
			t.duration = 10 / speed;
		}
	}

	public void SetCijiBgColor (Color color)
	{
		bgcolor = color;
		LoadCijiTex ();
	}

	public void SetCijiFgColor (Color color)
	{
		fgcolor = color;
		LoadCijiTex ();
	}

	private void CreateStrip (Texture2D tex2d)
	{
		Color[] colorarry = new Color[ 2 ]{ bgcolor, fgcolor };

		Color[] colorbuffer = new Color[ tex2d.width * tex2d.height ];

		// Band height is height/(30-2.2222223*(10-_CijiNum)); with _CijiNum 4 and height 200 that
		// is 200/16.67, so 12 rows per band. Integer division i/linewidth then alternates the two
		// colours.
		int linewidth = Mathf.RoundToInt (tex2d.height / (30 - 2.2222223f * (10 - _CijiNum)) );

		for (int i = 0; i < tex2d.height; i++) {
			for (int j = 0; j < tex2d.width; j++) {
				colorbuffer [i * tex2d.width + j] =
					colorarry [i / linewidth % 2];
			}
		}

		tex2d.SetPixels (colorbuffer);
	}

	private void CreateScrew (Texture2D tex2d)
	{
		float linewidth = 10;
		Color[] colorarry = new Color[ 2 ]{ fgcolor,bgcolor };
		Color[] colorbuffer = new Color[ tex2d.width * tex2d.height ];



		// Ring count for _CijiNum 4 is round(10-3.33) = 7; with height 200 the rings are 28 pixels
		// apart.
		int linenum = Mathf.RoundToInt (10 - 0.5555556f * (10 - _CijiNum) );

		int distance = tex2d.height / linenum;
		for (int i = 0; i < tex2d.height; i++) {
			for (int j = 0; j < tex2d.width; j++) {
				float distanceToCenter = Vector2.Distance (new Vector2 (j, i), new Vector2 (tex2d.width / 2f, tex2d.height / 2f));

				colorbuffer [i * tex2d.width + j] = colorarry [1];

				for (int k = 0; k < linenum; k++) {

					// The radius wraps by the texture width, so rings pushed outward by a growing
					// radiodistance reappear at the centre.
					float nowlinewidth = (radiodistance + distance * k) % tex2d.width;

					if (distanceToCenter > nowlinewidth && distanceToCenter < nowlinewidth + linewidth) {

						// percent is 1 at the ring's middle (radius + 5) and falls to 0 at both
						// edges, blending the foreground into the background.
						float percent = 1 - Mathf.Abs ((nowlinewidth + linewidth / 2) - distanceToCenter) / (linewidth / 2);
						colorbuffer [i * tex2d.width + j] = new Color (colorarry [0].r * percent + (1 - percent) * colorarry [1].r, 
							colorarry [0].g * percent + (1 - percent) * colorarry [1].g, 
							colorarry [0].b * percent + (1 - percent) * colorarry [1].b
						);
						// The first ring containing the pixel decides its colour.
						break;
					}

				}
			}
		}

		tex2d.SetPixels (colorbuffer);
	}
	
	private void CreateSpin (Texture2D tex2d)
	{
		Color[] colorbuffer = new Color[ tex2d.width * tex2d.height ];
		Color[] colorarry = new Color[ 2 ]{ fgcolor,bgcolor };

		Texture2D tex = Resources.Load ("texture/jingxi/bg/spin") as Texture2D;
		// The resource's alpha blends foreground over background; indexing by tex2d.width assumes
		// the resource is 256 pixels wide, like the target.
		Color[] tmpcolorbuffer = tex.GetPixels ();

		for (int i = 0; i < tex2d.height; i++) {
			for (int j = 0; j < tex2d.width; j++) {
				colorbuffer [i * tex2d.width + j] = 
					tmpcolorbuffer[i * tex2d.width + j].a * colorarry[0]
					+ (1-tmpcolorbuffer[i * tex2d.width + j].a) * colorarry [1];
			}
		}

		tex2d.SetPixels (colorbuffer);

	}

	/// <summary>
	/// Only Screw animates here: the radius offset grows 20 per unit of time, wraps at 300000, and
	/// the whole texture is rebuilt on every call.
	/// </summary>
	public void Update (float time)
	{

		if (!canTrain)
			return;

		CijiBgType type = (CijiBgType)_CijiType;

		switch (type) {
		case CijiBgType.Screw:
			radiodistance += time * 20;
			if (radiodistance > 300000) {
				radiodistance = 0f;
			}
			LoadCijiTex ();
			break;

		}

	}

	private string GetfilePath ()
	{
		// Levels are 0-based but folders 1-based; level 0 in point mode reads
		// "texture/jingxi/dot/1/".
		if (_Brushtype == BrushType.line || _Brushtype == BrushType.point)
			return "texture/jingxi/dot/"+(_Level + 1)+"/";
		else
			return "texture/jingxi/graph/"+(_Level+1)+"/";
	}

	public void SetLevel (int level)
	{
		_Level = level;
		// A new level starts again from its first texture.
		_Fileindex = 0;
	}

	public void SetType (int type)
	{
		_Brushtype = (BrushType)type;
	}

	/// <summary>
	/// Both index steps wrap around the textures loaded by Init, so Init must come first.
	/// </summary>
	public void NextIndex ()
	{
		_Fileindex++;
		if (_Fileindex > _TexureArry.Length - 1) {
			_Fileindex = 0;
		}
	}

	public void LastIndex ()
	{
		_Fileindex--;
		if (_Fileindex < 0) {
			_Fileindex = _TexureArry.Length - 1;
		}
	}

	/// <summary>
	/// Reads level and brush type, so SetLevel and SetType must come before it. Resets the pixel
	/// counts and the completion latch, but not the click statistics.
	/// </summary>
	public void Init (NextPlay np)
	{
		_bgpiexlAllNumber = 0;
		_currentnumber = 0;
		_complete_fired = false;


		dragStart = Vector2.zero;
		dragover = Vector2.zero;

		_TexureArry = Resources.LoadAll (GetfilePath());

		Debug.Log ("_TexureArry"+_TexureArry.Length);

		// An index left out of range, for example from a folder with more textures, goes back to
		// 0.
		if(_TexureArry == null || _TexureArry.Length == 0 || _Fileindex<0 || _Fileindex > _TexureArry.Length - 1)
		{
			_Fileindex = 0;
		}

	
		nextplay = np;
	}


	/// <summary>
	/// Builds a blank paint layer over the chosen outline and attaches the input handlers for the
	/// current brush type. The canvas sits at depth 10 and the outline at 9, so paint draws over
	/// the outline.
	/// </summary>
	public void LoadResourceTex (UITexture uitex,UITexture bgtex,UITexture cjtex)
	{
		_CijiTexure = cjtex;
		_CijiNum = 4;
		tex2dtemp = new Texture2D(texWidth, texWidth, TextureFormat.RGBA32, true);

		if(_TexureArry == null || _TexureArry.Length == 0)
		{
			Debug.LogError("JX_Config: 没有找到贴图资源, path="+GetfilePath());
			return;
		}

		var tex2d = (Texture2D)_TexureArry[_Fileindex];
		bgtex.mainTexture = tex2d;
		// Later lookups use y*texWidth+x, so the source texture is expected to be texWidth pixels
		// square.
		TexColorBgArry = tex2d.GetPixels ();

		// Adds to _bgpiexlAllNumber, so each call needs a preceding Init to zero it; otherwise
		// pixels are counted twice.
		CountBgPiexl (TexColorBgArry);

		_CanvasTexure = uitex;
	
		// New Color arrays are all transparent black, so nothing starts painted.
		TexColorArry = new Color[texWidth*texWidth];
		tex2dbg = new Texture2D (texWidth, texWidth, TextureFormat.RGBA32, true);
		tex2dbg.SetPixels (TexColorArry);
		tex2dbg.Apply ();
		uitex.mainTexture = tex2dbg;

		if (_Brushtype == BrushType.point) {
			UIEventListener.Get (uitex.gameObject).onClick = OnClickPoint;
		} else if(_Brushtype == BrushType.line) {
			UIEventListener.Get (uitex.gameObject).onPress = OnPressPoint;
			UIEventListener.Get (uitex.gameObject).onDragEnd = OnDragLineEnd;
		} else
		{
			UIEventListener.Get (uitex.gameObject).onDrag = RenderColor;
			UIEventListener.Get (uitex.gameObject).onPress = OnRenderPress;
		}

		
		uitex.depth = 10;
		bgtex.depth = uitex.depth - 1;
	}

	private void CountBgPiexl (Color[] bgcolor)
	{
		for (int i = 0; i < bgcolor.Length; i++) {
			if (bgcolor [i].a > 0.1f) {
				_bgpiexlAllNumber++;
			}
		}

	}

	/// <summary>
	/// Spin uses a fixed 256 square; Stripe and Screw scale with the widget and reset its rotation.
	/// </summary>
	public void LoadCijiTex ()
	{
		//上一张刺激贴图是这里新建的，换新的之前销毁（扩散圆环每帧都会重建）
		if (ciji2bg != null)
			UnityEngine.Object.Destroy (ciji2bg);

		switch ((CijiBgType)_CijiType) {

		case CijiBgType.Stripe:
		
			ciji2bg = new Texture2D ((int)(_CijiTexure.width/scaleFac), (int)(_CijiTexure.height/scaleFac), TextureFormat.RGBA32, true);
			_CijiTexure.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 0));
			CreateStrip (ciji2bg);
			break;

		case CijiBgType.Screw:
			ciji2bg = new Texture2D ((int)(_CijiTexure.width/scaleFac), (int)(_CijiTexure.height/scaleFac), TextureFormat.RGBA32, true);
			_CijiTexure.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 0));
			CreateScrew (ciji2bg);
			break;

		case CijiBgType.Spin:
			ciji2bg = new Texture2D (256, 256, TextureFormat.RGBA32, true);
			CreateSpin (ciji2bg);
			break;

		}

		ciji2bg.Apply ();
		_CijiTexure.mainTexture = ciji2bg;
	}

	/// <summary>
	/// Counts the click, marks it correct when it lands on an outline pixel, flood fills from
	/// there, shows the paint layer on the clicked widget and checks completion.
	/// </summary>
	public void OnClickPoint (GameObject obj)
	{
		if (!canTrain)
			return;
		UITexture uitex = obj.transform.GetComponent<UITexture> ();
		if (uitex == null) {
			Debug.LogError ("JX_Config/OnClickPoint UITex is null");
			return;
		}
		if (TexColorArry == null) {
			Debug.LogError ("JX_Config/OnClickPoint TexColorArry is null");
			return;
		}
		Debug.Log ("OnClickPoint");
		var pos = GetMousePos (obj);


		_clickCount++;
		if(limitPos(pos))
		{
			_correctCount++;
		}
		ChangeLightPoint (pos);
		tex2dtemp.SetPixels (TexColorArry);
		tex2dtemp.Apply ();
		uitex.mainTexture = tex2dtemp;
		CheckComplete();
			
		Debug.Log ("OnClickPoint " + _bgpiexlAllNumber + " " + _currentnumber);
	}



	/// <summary>
	/// Press-down counts a click and scores it like OnClickPoint; release checks completion.
	/// </summary>
	public void OnRenderPress (GameObject obj,bool state)
	{
		if (!canTrain)
			return;
		
		LastRenderPos = GetMousePos (obj);


		if(state)
		{
			_clickCount++;
			if(limitPos(LastRenderPos))
			{
				_correctCount++;
			}
			return;
		}

		CheckComplete();
			
		Debug.Log ("OnClickPoint " + _bgpiexlAllNumber + " " + _currentnumber);
	}

	/// <summary>
	/// Each drag event paints a brush segment from the last point to the current one.
	/// </summary>
	public void RenderColor (GameObject obj,Vector2 dela)
	{

		if (!canTrain)
			return;

		UITexture uitex = obj.transform.GetComponent<UITexture> ();
		if (uitex == null) {
			Debug.LogError ("JX_Config/OnClickPoint UITex is null");
			return;
		}
		if (TexColorArry == null) {
			Debug.LogError ("JX_Config/OnClickPoint TexColorArry is null");
			return;
		}


		Vector2 pos = GetMousePos (obj);

		if(LastRenderPos != Vector2.zero)
		{
			LineTo(LastRenderPos,pos);
		}

		LastRenderPos = pos;
		
	}

	public void OnPressPoint (GameObject obj,bool state)
	{

		if (!canTrain)
			return;
		
		if (state) {
			Debug.Log ("OnPressPoint");
			// Only press-down stores the start point; the drag end reads it.
			Vector2 pos = GetMousePos (obj);
			dragStart = pos;
		}
	}

	public Vector2 GetMousePos (GameObject obj)
	{

		Vector3 mousepos = UICamera.mainCamera.ScreenToWorldPoint (Input.mousePosition);
			
		Vector3 pos = obj.transform.InverseTransformPoint (mousepos);

		// Local coordinates are shifted by half of texWidth so the widget centre maps to the
		// texture centre; with texWidth 512, local (-256,-256) becomes pixel (0,0). This matches
		// pixels only when the widget is texWidth units across.
		return new Vector2 (
			pos.x + texWidth / 2f, 
			pos.y + texWidth / 2f);

	}

	/// <summary>
	/// Four-neighbour flood fill over outline pixels that are not yet painted, counting each one it
	/// turns green. A start point outside the outline paints nothing.
	/// </summary>
	public void ChangeLightPoint (Vector2 pos)
	{
		//待填的点放在栈里，不用递归：大块区域每个像素递归一层会栈溢出
		Stack<Vector2> points = new Stack<Vector2> ();
		points.Push (pos);
		while (points.Count > 0) {
			pos = points.Pop ();
			int tx = (int)(pos.x);
			int ty = (int)(pos.y);

			if (tx < 0 || tx >= texWidth || ty < 0 || ty >= texWidth) {
				continue;
			}

			// Skipping painted pixels stops revisits, which is what makes the loop end.
			if (TexColorArry [ty * texWidth + tx].a >= 0.1f)
			{
				continue;
			}

			if (TexColorBgArry [ty * texWidth + tx].a >= 0.1f) {
				TexColorArry [ty * texWidth + tx] = Color.green;
				_currentnumber++;

				points.Push (new Vector2 (tx - 1, ty));
				points.Push (new Vector2 (tx, ty - 1));
				points.Push (new Vector2 (tx + 1, ty));
				points.Push (new Vector2 (tx, ty + 1));
			}
		}

	}

	public void OnDragLineEnd (GameObject obj)
	{
		UITexture uitex = obj.transform.GetComponent<UITexture> ();

		Debug.Log ("OnDragLineEnd");
		dragover = GetMousePos (obj);

		// The drag is counted as correct only when both ends lie on the outline.
		if (canTrain) {
			_clickCount++;
			if (limitPos (dragStart) && limitPos (dragover)) {
				_correctCount++;
			}
		}

		if (!canTrain || !limitPos (dragover) || !limitPos(dragStart)) {
			dragStart = Vector2.zero;
			dragover = Vector2.zero;
			return;
		}


		// Fills both end regions, then joins them with a green stroke; in line mode the stroke
		// pixels do not add to _currentnumber.
		ChangeLightPoint (dragStart);
		ChangeLightPoint (dragover);
		LineTo (dragStart, dragover);



		dragStart = Vector2.zero;
		dragover = Vector2.zero;
		tex2dtemp.SetPixels (TexColorArry);
		tex2dtemp.Apply ();
		uitex.mainTexture = tex2dtemp;
			
		CheckComplete();
	}

	/// <summary>
	/// Steps one unit along the direction until within 1 pixel of the end on both axes, stamping a
	/// disc at each step. From (0,0) to (10,0) it stamps x=1..9. Identical ends stamp nothing, and
	/// 5000 steps end the loop.
	/// </summary>
	private void LineTo (Vector2 start, Vector2 end)
	{
		int crashindex = 0;

		Vector2 Dot = new Vector2 (start.x, start.y);
		Vector2 Dir = (end - start).normalized;
		while (Mathf.Abs (Dot.x - end.x) >1 || Mathf.Abs (Dot.y - end.y) > 1) {
			if (crashindex++ > 5000){
				Debug.Log ("has pass crash index");
				return;
			}
				
			Dot.x = Dot.x + Dir.x;
			Dot.y = Dot.y + Dir.y;
			CopyDotToTex ((int)Dot.x, (int)Dot.y);

		}				

		// Brush and line strokes are shown through tex2dbg on the canvas widget.
		tex2dbg.SetPixels (TexColorArry);
		tex2dbg.Apply ();
		_CanvasTexure.mainTexture = tex2dbg;

	}


	/// <summary>
	/// Scans the square from centre-Linewidth up to centre+Linewidth-1 and keeps pixels within
	/// Linewidth of the centre. line mode paints them unconditionally; render mode paints only
	/// outline pixels and counts those not already green.
	/// </summary>
	public void CopyDotToTex (int centerx, int centery)
	{

		for (int i = centery - Linewidth; i < centery + Linewidth; i++) {
			for (int j = centerx - Linewidth; j < centerx + Linewidth; j++) {
				if (!limitPosD (new Vector2 (i, j)))
					continue;
				
				Vector2 center = new Vector2 (centerx, centery);
				Vector2 others = new Vector2 (j, i);
				float distanceToC = Vector2.Distance (others, center);

				if (distanceToC <= Linewidth) {

					if (_Brushtype == BrushType.line) {
						TexColorArry [i * texWidth + j] = Color.green;
					} else if (_Brushtype == BrushType.render) {
						if (TexColorBgArry [i * texWidth + j].a > 0.1f) {
							if (TexColorArry [i * texWidth + j] != Color.green) {
								_currentnumber++;
							}

							TexColorArry [i * texWidth + j] = Color.green;

						}
					}
				}

			}
		}
		
	}


	public bool limitPos (Vector2 pos)
	{
		// True only inside the texture and on an outline pixel.
		if (pos.x >= 0 && pos.y >= 0 && pos.x < texWidth && pos.y < texWidth
			&& TexColorBgArry [(int)pos.y * texWidth + (int)pos.x].a >= 0.1f) {
			return true;
		}
		return false;
	}

	public bool limitPosD (Vector2 pos)
	{
		// Bounds test only, without the outline check.
		if (pos.x >= 0 && pos.y >= 0 && pos.x < texWidth && pos.y < texWidth)
			return true;

		return false;
	}

}
