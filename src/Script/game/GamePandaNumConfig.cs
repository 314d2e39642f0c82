/*
 * Runs a find-the-numbers game in which the player sweeps a magnifier over one of 15 backgrounds
 * and clicks on ten hidden digit sprites. CreateTex must run first: it looks up the child widgets,
 * registers OnMagnifyDown and OnMagnifyMove with the keyboard/mouse singleton, and has InitInfo
 * capture every level's reference layout. It then calls ChangeBg, which scales and tints the
 * current level's digits. Each click goes through ConstainNum, which marks at most one digit found
 * in FoundedArry, then InistanceTip for feedback. When all ten are found, the ChangeScene
 * coroutine advances currentIndex and wraps after the last level. CanTouch gates clicks while a
 * transition or timeout is showing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using System;
public class GamePandaNumConfig : BaseConfig {

	private int currentIndex = 0;
	private UITexture _Magnify,_Bg;
	private Transform _Parent;
	private UITexture _ChangeScene;
	private MonoBehaviour _mono;
	private UIGrid _Grid;
	private bool CanTouch;
	private GameSettingItem _gamesettingitem;
	/// <summary>
	/// One entry per level, indexed by currentIndex, holding each digit's tint, reference position
	/// and reference width.
	/// </summary>
	private PandaNumInfo[] pandanumarry = new PandaNumInfo[15];
	/// <summary>
	/// Found flags for the current level's digits, indexed like the children of the level's digit
	/// group and the children of _Grid; ChangeBg replaces it with a fresh all-false array.
	/// </summary>
	private bool[] FoundedArry = new bool[10];

	private void InitInfo() {
		// Tints are written as 0–255 components; ChangeBg divides them by 255 to get Unity's 0–1
		// range.
		pandanumarry [0] = new PandaNumInfo(new Color[] {
			new Color(184, 226, 230),
			new Color(71, 91, 114),
			new Color(90, 31, 35),
			new Color(175, 215, 142),
			new Color(36, 19, 11),
			new Color(36, 38, 56),
			new Color(62, 92, 102),
			new Color(234, 236, 235),
			new Color(65, 65, 63),
			new Color(135, 191, 211)
		});
		pandanumarry [1] = new PandaNumInfo(new Color[] {
			new Color(163, 103, 166),
			new Color(8, 40, 17),
			new Color(167, 132, 223),
			new Color(105, 104, 127),
			new Color(9, 60, 22),
			new Color(187, 155, 215),
			new Color(40, 40, 52),
			new Color(151, 125, 217),
			new Color(140, 115, 216),
			new Color(174, 126, 238)
		});
		pandanumarry [2] = new PandaNumInfo(new Color[] {
			new Color(106, 159, 190),
			new Color(6, 124, 192),
			new Color(28, 29, 23),
			new Color(111, 170, 116),
			new Color(2, 72, 125),
			new Color(8, 116, 164),
			new Color(6, 115, 161),
			new Color(176, 217, 223),
			new Color(228, 229, 218),
			new Color(97, 153, 156)
		});
		pandanumarry [3] = new PandaNumInfo(new Color[] {
			new Color(170, 205, 200),
			new Color(48, 40, 32),
			new Color(214, 196, 52),
			new Color(214, 202, 173),
			new Color(174, 190, 192),
			new Color(195, 196, 198),
			new Color(118, 181, 179),
			new Color(205, 207, 202),
			new Color(221, 218, 214),
			new Color(178, 193, 196)
		});
		pandanumarry [4] = new PandaNumInfo(new Color[] {
			new Color(233, 203, 153),
			new Color(21, 94, 90),
			new Color(117, 100, 93),
			new Color(28, 24, 23),
			new Color(127, 29, 10),
			new Color(249, 229, 192),
			new Color(6, 55, 58),
			new Color(50, 130, 156),
			new Color(100,5, 7),
			new Color(97,187,237)
		});
		pandanumarry [5] = new PandaNumInfo(new Color[] {
			new Color(92, 179, 228),
			new Color(1, 80, 152),
			new Color(0, 172, 201),
			new Color(84, 160, 90),
			new Color(41, 34, 45),
			new Color(168, 186, 199),
			new Color(13, 196, 226),
			new Color(232, 129, 82),
			new Color(111, 175, 212),
			new Color(227, 239, 243)
		});
		pandanumarry [6] = new PandaNumInfo(new Color[] {
			new Color(174, 174, 173),
			new Color(63, 50, 60),
			new Color(45, 7, 77),
			new Color(35, 35, 43),
			new Color(109, 133, 170),
			new Color(128, 179, 205),
			new Color(57, 72, 86),
			new Color(6, 71, 126),
			new Color(8, 17, 30),
			new Color(49, 9, 19)
		});
		pandanumarry [7] = new PandaNumInfo(new Color[] {
			new Color(228, 44, 26),
			new Color(61, 89, 93),
			new Color(54, 50, 54),
			new Color(40, 27, 35),
			new Color(180, 184, 185),
			new Color(163, 202, 215),
			new Color(163, 202, 219),
			new Color(88, 106, 121),
			new Color(133, 164, 181),
			new Color(199, 23, 17)
		});
		pandanumarry [8] = new PandaNumInfo(new Color[] {
			new Color(7, 36, 14),
			new Color(31, 169, 76),
			new Color(148, 166, 188),
			new Color(222, 216, 155),
			new Color(46, 133, 179),
			new Color(81, 160, 190),
			new Color(151, 221, 233),
			new Color(4, 178, 215),
			new Color(138, 25, 23),
			new Color(49, 218, 235)
		});
		pandanumarry [9] = new PandaNumInfo(new Color[] {
			new Color(123, 179, 239),
			new Color(9, 118, 202),
			new Color(75, 66, 118),
			new Color(87, 17, 59),
			new Color(171, 184, 210),
			new Color(102, 33, 27),
			new Color(12, 24, 35),
			new Color(232, 203, 182),
			new Color(93, 149, 206),
			new Color(162, 169, 116)
		});
		pandanumarry [10] = new PandaNumInfo(new Color[] {
			new Color(41, 47, 15),
			new Color(21, 48, 28),
			new Color(111, 72, 55),
			new Color(37, 24, 16),
			new Color(17, 17, 17),
			new Color(235, 214, 197),
			new Color(13, 30, 16),
			new Color(164, 146, 130),
			new Color(27, 39, 19),
			new Color(39, 38, 33)
		});
		pandanumarry [11] = new PandaNumInfo(new Color[] {
			new Color(121, 125, 41),
			new Color(108, 103, 97),
			new Color(236, 184, 125),
			new Color(110, 175, 135),
			new Color(176, 243, 251),
			new Color(167, 185, 201),
			new Color(75, 113, 75),
			new Color(30, 20, 18),
			new Color(30, 53, 45),
			new Color(18, 18, 16)
		});
		pandanumarry [12] = new PandaNumInfo(new Color[] {
			new Color(193, 232, 239),
			new Color(118, 145, 166),
			new Color(140, 125, 94),
			new Color(77, 114, 133),
			new Color(227, 217, 208),
			new Color(211, 197, 148),
			new Color(154, 138, 123),
			new Color(76, 10, 12),
			new Color(183, 186, 177),
			new Color(148, 186, 187)
		});
		pandanumarry [13] = new PandaNumInfo(new Color[] {
			new Color(99, 119, 125),
			new Color(66, 84, 70),
			new Color(188, 183, 163),
			new Color(47, 91, 32),
			new Color(95, 93, 105),
			new Color(237, 229, 217),
			new Color(216, 202, 185),
			new Color(193, 210, 167),
			new Color(30, 30, 30),
			new Color(70, 91, 84)
		});
		pandanumarry [14] = new PandaNumInfo(new Color[] {
			new Color(25, 32, 61),
			new Color(76, 92, 133),
			new Color(73, 105, 143),
			new Color(128, 99, 147),
			new Color(73, 66, 81),
			new Color(73, 77, 89),
			new Color(72, 83, 103),
			new Color(28, 26, 46),
			new Color(114, 103, 143),
			new Color(160, 32, 51)
		});

		//这里对bg中的每个数字的位置和大小赋初值
		for (int i = 0; i < pandanumarry.Length; i++) {
			for (int j = 0; j < 10; j++) {
				// Requires _Bg to have children named "1".."15", each with children named
				// "1".."10". Positions and widths are read once here, before ChangeBg rescales the
				// sprites. This lets later ChangeBg calls scale from the stored values rather than
				// compounding on already-scaled ones.
				pandanumarry [i].pos [j] = _Bg.transform.Find ((i + 1).ToString ()).Find ((j + 1).ToString ()).localPosition;
				pandanumarry [i].size [j] = _Bg.transform.Find ((i + 1).ToString ()).Find ((j + 1).ToString ()).GetComponent<UISprite> ().width;
			}
		}
	}

	public override void Clear ()
	{
		base.Clear ();
		_Magnify = null;
		_Bg = null;
		_Parent = null;
		_ChangeScene = null;
		_mono = null;
		_Grid = null;
		_gamesettingitem = null;
	}

	/// <summary>
	/// The order matters: _Bg must be found before InitInfo, and InitInfo must fill the pos/size
	/// tables before ChangeBg reads them.
	/// </summary>
	public void CreateTex(Transform parent,GameSettingItem gamesettingitem,MonoBehaviour mono) {
		_mono = mono;
		_Parent = parent;
		_gamesettingitem = gamesettingitem;
		_Magnify = _Parent.Find ("magnify").GetComponent<UITexture>();
		_Bg = _Parent.Find ("bg").GetComponent<UITexture> ();
		_Grid = _Parent.Find ("Grid").GetComponent<UIGrid> ();
		_ChangeScene = _Parent.Find ("ChangeScene").GetComponent<UITexture> ();
		OnKeyBoardToggle._instance.SetMouseLeftDelege (OnMagnifyDown);
		OnKeyBoardToggle._instance.SetSuccessDelehe (OnMagnifyMove);

		//关闭下一关按钮
		_Parent.Find ("Next").gameObject.SetActive (false);

		InitInfo ();
		CanTouch = true;
		ChangeBg (currentIndex);
	}
	/// <summary>
	/// Shown when time runs out. It blocks clicks and turns the Next button into a retry that
	/// rebuilds the same level, because currentIndex is left unchanged.
	/// </summary>
	public void OnPassTime() {
		CanTouch = false;
		_Parent.Find ("Next").gameObject.SetActive (true);
		_Parent.Find ("Next/Label").GetComponent<UILabel> ().text = "您已超时，按继续重新开始";
		_Parent.Find ("Next/Label").GetComponent<UILabel> ().color = Color.red;
		UIEventListener.Get (_Parent.Find ("Next/btn").gameObject).onClick = PassTimeReStart;
	}

	private void PassTimeReStart(GameObject obj) {
		_Parent.Find ("Next").gameObject.SetActive (false);
		ChangeBg (currentIndex);
		CanTouch = true;
	}

	/// <summary>
	/// 根据当前游戏关卡修改游戏背景
	/// </summary>
	/// <param name="index">Index.</param>
	public void ChangeBg(int index) {
		//重置计时器
		_gamesettingitem.InitProgress ();

		int width = 1500;
		int height = 844;
		// Layout data is stored against a 1500x844 reference background. With a 1200-wide _Bg,
		// rate is 0.8, so a digit stored at x=300 with width 100 is placed at x=240 with width 80.
		float rate = (float)_Bg.width / width;
		float rate2 = (float)_Bg.height / height;
		Texture2D mytex = Resources.Load ("texture/game/pandanum/" + (index + 1)) as Texture2D;
		_Bg.mainTexture = mytex;
		for (int i  = 0; i < _Bg.transform.childCount; i++) {
			// Keeps only the digit group whose sibling index equals the level. The group is later
			// found by name (index+1), so both lookups agree only if the child at sibling index i
			// is named i+1.
			_Bg.transform.GetChild (i).gameObject.SetActive (_Bg.transform.GetChild (i).GetSiblingIndex () == index);
		}
		Transform curNumTF = _Bg.transform.Find ((index + 1).ToString());
		_Grid.gameObject.SetActive (true);
		for (int i = 0; i < curNumTF.childCount; i++) {
			PandaNumInfo myinfo = pandanumarry [index];
			UISprite mysprite = curNumTF.GetChild (i).GetComponent<UISprite> ();
			// Dividing a Color divides alpha too, so alpha becomes 1/255; the next line restores
			// full opacity.
			mysprite.color = pandanumarry [index].color [i] / 255;
			mysprite.alpha = 1;
			mysprite.transform.localPosition = new Vector3 (rate * myinfo.pos [i].x, rate2 * myinfo.pos [i].y, 0);
			mysprite.width = Mathf.FloorToInt (rate * myinfo.size [i]);
			mysprite.gameObject.SetActive (true);
			// Re-shows every hint entry in the grid, including those hidden by ConstainNum when it
			// was found on an earlier attempt.
			_Grid.GetChild (i).gameObject.SetActive (true);
			_Grid.GetChild (i).GetComponent<UILabel> ().color = Color.black;
		}
		//重制找到的数字
		FoundedArry = new bool[10];
	}
	/// <summary>
	/// 判断当前放大镜中是否包含数字
	/// </summary>
	/// <returns>如果有包含的数字，则返回下标，如果没有返回-1.</returns>
	public int ConstainNum() {
		// The hit radius is 1% of the screen width, floored (19 at 1920 pixels). It is compared
		// with a distance measured in the magnifier's local space.
		int distance = Mathf.FloorToInt(Screen.width * 0.01f);
		Transform parent = _Bg.transform.Find ((currentIndex + 1).ToString());
		for (int i = 0; i < parent.childCount; i++) {
			Transform childTrans = parent.GetChild (i);
			// Only the first unfound digit within range is taken, so one click reveals at most one
			// digit; digits already found are skipped.
			if (_Magnify.transform.InverseTransformPoint (childTrans.position).magnitude < distance && !FoundedArry[i]) {
				FoundedArry[i] = true;
				_Grid.GetChild (i).gameObject.SetActive (false);
				childTrans.gameObject.SetActive (false);
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// num is the digit index from ConstainNum, shown 1-based, or -1 for a miss. A miss also takes
	/// 2 seconds off the timer.
	/// </summary>
	private void InistanceTip(int num) {
		bool isFind = num != -1;
		Transform tipTrans = NGUITools.AddChild (_Magnify.gameObject, PoolManager.Pools ["Graph_Group1"].prefabs ["GameZimu_TipLabel"].gameObject).transform;
		UILabel label = tipTrans.GetComponent<UILabel>();
		label.text = isFind ? "找到数字" + (num + 1) : "未找到 -2s";
		label.color = isFind ? Color.green : Color.red;
		label.depth = 100;
		// The tip drifts up and fades out over half a second; OnTipTweenFinish destroys it once
		// the position tween ends.
		TweenPosition.Begin (tipTrans.gameObject,0.5f, new Vector3 (0, 30, 0), false).SetTweenFinished (OnTipTweenFinish);
		TweenAlpha.Begin (tipTrans.gameObject,0.5f, 0, 0);
		if (!isFind) {
			_gamesettingitem.CutTime (2);
		}
	}

	private void OnTipTweenFinish(GameObject obj) {
		NGUITools.Destroy (obj);
	}

	public void OnMagnifyMove() {
		Vector3 pos = _Bg.transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint (Input.mousePosition));
		_Magnify.transform.position = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		// The magnifier follows the mouse but is hidden whenever the pointer, in _Bg's local
		// space, falls outside the background's half-width or half-height.
		_Magnify.gameObject.SetActive (Mathf.Abs(pos.x) <= _Bg.width / 2 && Mathf.Abs(pos.y) <= _Bg.height / 2);
	}

	public void OnMagnifyDown() {
		// A hidden magnifier, for example one outside the background, makes the click do nothing.
		if (!_Magnify.isVisible) {
			return;
		}
		if (!CanTouch) {
			return;
		}
		int num = ConstainNum();
		InistanceTip (num);
		// isSuccess needs all ten flags set, so the level only completes after ten distinct digits
		// are found.
		if (isSuccess ()) {
			Debug.Log ("成功找到所有数字");
			_mono.StartCoroutine (ChangeScene ());
		}
	}

	/// <summary>
	/// 切换背景，让小熊切换背景
	/// </summary>
	/// <returns>The scene.</returns>
	private IEnumerator ChangeScene() {
		//在过渡的过程中禁止点击
		CanTouch = false;
		//临时停止计时
		_gamesettingitem.StopProgress ();
		// The transition tween gets the index of the level just completed, before it is
		// incremented.
		_ChangeScene.GetComponent<PandaNumChangeScene> ().StartTween(currentIndex);
		yield return new WaitForSeconds (.1f);
		currentIndex++;
		// Levels 0–14 cycle, so finishing the fifteenth starts again from the first.
		if (currentIndex > 14) {
			currentIndex = 0;
		}
		ChangeBg (currentIndex);
		yield return new WaitForSeconds (1f);
		// ChangeBg already reset the timer; it is reset again here so the countdown starts only
		// after the one-second transition.
		CanTouch = true;
		//成功切换背景则开始计时
		_gamesettingitem.InitProgress ();
	}

	public bool isSuccess() {
		for (int i = 0; i < FoundedArry.Length; i++) {
			if (!FoundedArry[i]) {
				return false;
			}
		}
		return true;
	}

	private void StartChangeScene() {
		_mono.StartCoroutine (ChangeScene ());
	}

	void Update () {
	}
}
