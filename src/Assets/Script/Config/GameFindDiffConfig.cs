/*
 * Runs a spot-the-difference game over twenty levels of five spots each, with an original image on
 * the left and an image on the right whose child widgets mark the clickable spots. CreateTex
 * caches every level's spot positions and sizes, registers OnClickEvent with OnKeyBoardToggle, and
 * shows level 0 through ChangeBg. CreateInnerCompont must run first, because ChangeBg writes the
 * progress label it creates. Each click goes through OnClickEvent, which hit-tests the current
 * level's spots, records finds in FoundedArry and starts NextLevel once all five are found.
 * ChangeBg is the shared reset point for a level change, a restart after timeout and a full
 * replay.
 */
using UnityEngine;
using System.Collections;

public class GameFindDiffConfig : BaseConfig
{


	private MonoBehaviour _Mono;
	private UITexture _RightBg;
	private UITexture _LeftBg;
	private GameSettingItem _gamesettingitem;
	private int currentIndex;
	private int currentFindedNum;
	private Transform _parent;
	private UILabel JinduLabel;
	private bool canTouch;
	/// <summary>
	/// One entry per level, filled by InitInfo from the unscaled layout. ChangeBg rescales from
	/// this same base each time, so repeated calls never compound earlier scaling.
	/// </summary>
	FindDiffInfo[] finddifarry = new FindDiffInfo[20];
	/// <summary>
	/// Found flag per spot of the current level, indexed like the spot children (0 to 4); ChangeBg
	/// replaces it with a fresh all-false array.
	/// </summary>
	bool[] FoundedArry = new bool[5];

	UIWidget _ChangeScene;
	public void CreateTex(Transform parent, GameSettingItem gamesettingItem, MonoBehaviour mono)
	{
		_gamesettingitem = gamesettingItem;
		_Mono = mono;
		_parent = parent;
		_parent.Find("Next").gameObject.SetActive(false);
		_ChangeScene = _parent.Find("ChangeScene").GetComponent<UIWidget>();
		_ChangeScene.gameObject.SetActive(false);
		InitInfo();
	}


	private void InitInfo()
	{
		_LeftBg = _parent.Find("leftbg").GetComponent<UITexture>();
		_RightBg = _parent.Find("rightbg").GetComponent<UITexture>();
		for (int i = 0; i < finddifarry.Length; i++)
		{
			finddifarry[i] = new FindDiffInfo();
			for (int j = 0; j < 5; j++)
			{
				// The container for level i is named i+1 and its spots are named 1 to 5, so the
				// hierarchy needs containers 1 to 20, each with spots 1 to 5.
				finddifarry[i].pos[j] = _RightBg.transform.Find((i + 1).ToString()).Find((j + 1).ToString()).localPosition;
				finddifarry[i].size[j] = new Vector2(_RightBg.transform.Find((i + 1).ToString()).Find((j + 1).ToString()).GetComponent<UIWidget>().width, _RightBg.transform.Find((i + 1).ToString()).Find((j + 1).ToString()).GetComponent<UIWidget>().height);
			}

		}
		OnKeyBoardToggle._instance.SetMouseLeftDelege(OnClickEvent);
		// currentIndex is still 0 here, so the first level is shown.
		ChangeBg(currentIndex);
	}

	public int SpotUnderMouse()
	{
		Vector3 pos = Input.mousePosition;
		// The mouse is taken into world space and then into each spot's local space, so the test
		// assumes spot widgets are centred on their pivot.
		Vector3 result = Camera.main.ScreenToWorldPoint(pos);
		// After the last level NextLevel leaves currentIndex at 20, which has no container, so
		// every click reports no spot.
		if (currentIndex > 19)
		{
			return -1;
		}
		Transform tran = _RightBg.transform.Find((currentIndex + 1).ToString());
		for (int i = 0; i < tran.childCount; i++)
		{
			UIWidget wid = tran.GetChild(i).GetComponent<UIWidget>();
			{
				Vector3 local = wid.transform.InverseTransformPoint(result);
				// Half sizes use integer division; a 41-wide spot accepts |x| < 20. The returned
				// child index is used directly as the FoundedArry index.
				if (Mathf.Abs(local.x) < wid.width / 2 && Mathf.Abs(local.y) < wid.height / 2)
				{
					return i;
				}
			}
		}
		return -1;
	}

	public void CreateInnerCompont(UIRelativeGrid grid)
	{
		GameObject item_obj1 = NGUITools.AddChild(grid.gameObject, PathologicalGames.PoolManager.Pools["MenuePool"].prefabs["TargetNumber_Item"].gameObject);
		item_obj1.transform.transform.Find("Title").GetComponent<UILabel>().text = "已找到：";
		JinduLabel = item_obj1.transform.Find("Number").GetComponent<UILabel>();
		JinduLabel.color = Color.blue;
		grid.repositionNow = true;
		grid.Reposition();
	}

	public bool isInRightBG()
	{
		Vector3 pos = Input.mousePosition;
		Vector3 result = Camera.main.ScreenToWorldPoint(pos);
		Transform tran = _RightBg.transform;
		UIWidget wid = tran.GetComponent<UIWidget>();
		Vector3 local = wid.transform.InverseTransformPoint(result);
		if (Mathf.Abs(local.x) < wid.width / 2 && Mathf.Abs(local.y) < wid.height / 2)
		{
			return true;
		}
		return false;


	}

	public void OnClickEvent()
	{
		if (!canTouch)
			return;
		int result = -1;
		if ((result = SpotUnderMouse()) != -1)
		{
			// Re-clicking a spot already found skips this block, so it neither counts again nor
			// costs time.
			if (!FoundedArry[result])
			{
				InistanceCirl(_RightBg.transform.GetChild(currentIndex).GetChild(result).gameObject);
				// Set before InistanceTip so that on the fifth find isSuccess inside the tip
				// already returns true and the final tip text is chosen.
				FoundedArry[result] = true;
				currentFindedNum++;
				JinduLabel.text = currentFindedNum + "/5";
				InistanceTip(2);
			}

			if (isSuccess())
			{
				_Mono.StartCoroutine(NextLevel());
			}

		}
		else
		{
			// A miss outside the right image only shows a hint, while a miss on it costs 2 seconds
			// through InistanceTip(0).
			if (!isInRightBG())
			{
				Debug.Log("false");
				InistanceTip(1);
			}
			else
			{
				InistanceTip(0);
				
			}
		}
	}

	void InistanceTip(int errorNum)
	{
		// errorNum 2 means a find, 0 a miss on the right image, and 1 a click elsewhere.
		bool suc = errorNum == 2;
		Vector3 posInLocal = _parent.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
		UILabel label = NGUITools.AddChild(_parent.gameObject, PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["GameZimu_TipLabel"].gameObject).GetComponent<UILabel>();
		string tip = isSuccess()? "恭喜过关！" : "找到一处不同";
		label.transform.localPosition = posInLocal;
		label.text = suc ? tip : errorNum==0?"未点中-2s":"请在右图点击";
		label.color = suc ? Color.green : Color.red;
		label.depth = 100;
		if (errorNum == 0)
		{
			_gamesettingitem.CutTime(2f);
		}
		// The label rises 30 units and fades over one second, and the finish callback destroys it,
		// so tips do not pile up.
		TweenPosition.Begin(label.gameObject, 1, posInLocal + new Vector3(0, 30f, 0), false).SetTweenFinished(OnTipTweenFinish);
		TweenAlpha.Begin(label.gameObject, 1, 0, 0);

	}

	void OnTipTweenFinish(GameObject obj)
	{
		NGUITools.Destroy(obj);
	}
	void ShowChangeScene()
	{
		_ChangeScene.gameObject.SetActive(true);
		_ChangeScene.alpha = 1;
		UITexture _changeleft = _ChangeScene.transform.Find("leftbg").GetComponent<UITexture>();
		UITexture _changeright = _ChangeScene.transform.Find("rightbg").GetComponent<UITexture>();
		// currentIndex has not yet advanced, so the overlay gets the images of the level just
		// solved.
		Texture2D tempo = Resources.Load("texture/game/finddiff/" + (currentIndex + 1) + "o") as Texture2D;
		Texture2D tempspot = Resources.Load("texture/game/finddiff/" + (currentIndex + 1) + "s") as Texture2D;
		_changeleft.mainTexture = tempo;
		_changeright.mainTexture = tempspot;
		for (int i = 0; i < 5; i++)
		{
			// Moves each spot's first child, the circle added by InistanceCirl, onto the overlay
			// so the marks stay visible while it fades. NextLevel runs only after all five finds,
			// so every spot has a circle here.
			_RightBg.transform.GetChild(currentIndex).GetChild(i).GetChild(0).parent = _changeright.transform;
		}
	}

	IEnumerator NextLevel()
	{
		_gamesettingitem.StopProgress();
		ShowChangeScene();
		// Advanced after ShowChangeScene, so ChangeBg loads the next level beneath the overlay
		// while the overlay still shows the solved one.
		currentIndex++;
		if (currentIndex <= 19)
		{
			ChangeBg(currentIndex);
			TweenAlpha.Begin(_ChangeScene.gameObject, 1, 0, 0).SetTweenFinished(OnSceneChangeOver);
		}
		else
		{
			MessageDlg.ShowMessage("恭喜已经全部通关,是否重新开始", OnQuit, OnResetLevel);
		}
		yield return null;

	}
	void OnSceneChangeOver(GameObject obj)
	{
		// Removes the circles moved onto the overlay once its fade ends.
		NGUITools.DestroyChildren(_ChangeScene.transform.Find("rightbg"));
	}

	/// <summary>
	/// _Mono must be a GameCanvas, or the cast throws.
	/// </summary>
	void OnQuit()
	{
		((GameCanvas)_Mono).OnQuit(null);

	}

	void OnResetLevel()
	{
		// Reset before ChangeBg because its CleanCirl reads currentIndex, and index 20 has no
		// container.
		currentIndex = 0;
		ChangeBg(currentIndex);
		TweenAlpha.Begin(_ChangeScene.gameObject, 1, 0, 0).SetTweenFinished(OnSceneChangeOver);
	}
	void InistanceCirl(GameObject obj)
	{
		Transform trancircle = NGUITools.AddChild(obj, PathologicalGames.PoolManager.Pools["GamePool"].prefabs["GameFindDiffCircle"].gameObject).transform;
		trancircle.GetComponent<UISprite>().fillAmount = 0;
		TweenFill.Begin(trancircle.gameObject, 0.5f, 1f, 0f);
	}

	public void OnPassTime()
	{
		canTouch = false;
		_parent.Find("Next").gameObject.SetActive(true);
		_parent.Find("Next/Label").GetComponent<UILabel>().text = "您已超时，按继续重新开始";
		_parent.Find("Next/Label").GetComponent<UILabel>().color = Color.red;
		UIEventListener.Get(_parent.Find("Next/btn").gameObject).onClick = PassTimeReStart;
	}

	void PassTimeReStart(GameObject obj)
	{
		_parent.Find("Next").gameObject.SetActive(false);
		// Replays the same level; ChangeBg restarts progress and sets canTouch again.
		ChangeBg(currentIndex);

	}

	public bool isSuccess()
	{
		for (int i = 0; i < FoundedArry.Length; i++)
		{
			if (FoundedArry[i] == false)
				return false;
		}
		return true;
	}

	void CleanCirl()
	{
		for (int i = 0; i < 5; i++)
		{
			// Clears the circles under each spot of whichever level currentIndex holds when this
			// is called.
			NGUITools.DestroyChildren(_RightBg.transform.GetChild(currentIndex).GetChild(i));

		}
	}
	public void ChangeBg(int index)
	{
		_gamesettingitem.InitProgress();
		CleanCirl();
		int changewidth = 750;
		int changehight = 850;
		// Spot layout is authored for a 750x850 image. A right image 600 wide gives Rate 0.8, so a
		// spot cached at x=100 with width 50 becomes x=80 with width 40.
		float Rate = (float)_RightBg.width / changewidth;
		float HRate = (float)_RightBg.height / changehight;
		Texture2D tempo = Resources.Load("texture/game/finddiff/" + (index + 1) + "o") as Texture2D;
		Texture2D tempspot = Resources.Load("texture/game/finddiff/" + (index + 1) + "s") as Texture2D;
		_LeftBg.mainTexture = tempo;
		_RightBg.mainTexture = tempspot;
		FoundedArry = new bool[5];
		for (int i = 0; i < _RightBg.transform.childCount; i++)
		{
			// The visible container is chosen by sibling position, but the spots below are looked
			// up by name, so the containers must sit in name order.
			_RightBg.transform.GetChild(i).gameObject.SetActive(_RightBg.transform.GetChild(i).GetSiblingIndex() == index);
		}
		Transform target = _RightBg.transform.Find((index + 1).ToString());
		for (int i = 0; i < target.childCount; i++)
		{
			FindDiffInfo resultInfo;
			resultInfo = finddifarry[index];
			UIWidget target1 = target.GetChild(i).GetComponent<UIWidget>();
			target1.transform.localPosition = new Vector3(Rate * resultInfo.pos[i].x, HRate * resultInfo.pos[i].y, 0);
			target1.width = Mathf.FloorToInt(Rate * resultInfo.size[i].x);
			target1.height = Mathf.FloorToInt(HRate * resultInfo.size[i].y);
			target1.gameObject.SetActive(true);
		}
		currentFindedNum = 0;
		JinduLabel.text = 0 + "/" + 5;
		canTouch = true;
		// Updated last, so the CleanCirl call above still saw the previous value.
		currentIndex = index;
	}
	void Update()
	{


	}
}
