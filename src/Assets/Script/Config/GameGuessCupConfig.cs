/*
 * Runs a cup-and-coin guessing game. Three cups are laid out over a background with a coin under
 * the middle one; the cups then cover the coin and swap places a growing number of times before
 * the player picks one. CreateInnerCompont must run before CreateTex, because InitData writes the
 * level label it creates. The start button leads to DragInCup, which lowers the cups and starts
 * StartMove; ClickCup then reveals the pick, and OnClickFinish allows the next start. The coin is
 * parented to cup 1 while the cups move, so a pick is right only when that cup is chosen.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;

public class GameGuessCupConfig : BaseConfig
{
	private Transform _parent;
	private MonoBehaviour _Mono;
	private UITexture _BgTex;
	private int _BgWidth;
	private Transform[] _cupArry = new Transform[3];
	/// <summary>
	/// Each cup's starting position; ClickCup reads only its y, as the height a lifted cup returns
	/// to.
	/// </summary>
	private Vector3[] _TempPos = new Vector3[3];
	/// <summary>
	/// Destination each cup is tweening toward, indexed by cup.
	/// </summary>
	private Vector3[] _MoveArry=new Vector3[3];
	private int _MoveNum;
	private Transform _guessitem;
	private UILabel LevelLabel;
	private UILabel TipLabel;
	private int _Level = 1;
	private bool _canTouch;
	private bool _gamePlaying;
	/// <summary>
	/// Result of the last pick; StartMove raises the level only when it is true.
	/// </summary>
	private bool _nowright;

	private void InitData()
	{
		_Level = 1;
		LevelLabel.text = _Level.ToString();
		_canTouch = false;
		_gamePlaying = false;
	}
	public void CreateTex(Transform parent,MonoBehaviour mono)
	{
		
		InitData();
		TipLabel = parent.Find("TipLabel").GetComponent<UILabel>();
		_Mono = mono;
		_parent = parent;
		_BgTex = _parent.Find("bg").GetComponent<UITexture>();
		_BgWidth = _BgTex.width;
		// With a width of 700, the margins are 100, the gap is 70 and each cup is
		// floor((700-200-140)/3)=120 wide, which puts the cup centres at -190, 0 and 190.
		float leftrightspace = _BgTex.width/7f;
		float space = _BgTex.width/10f;
		float startx = -_BgWidth/2f+leftrightspace;
		int itemY = _BgTex.height/3;
		int itemwidth = Mathf.FloorToInt((_BgWidth - 2 * leftrightspace - 2 * space)/3);
		
		for (int i = 0; i < 3; i++)
		{
			Transform item = NGUITools.AddChild(_BgTex.gameObject,PathologicalGames.PoolManager.Pools["GamePool"].prefabs["GameGuessCupItem"].gameObject).transform;
			UISprite cupwidget = item.GetComponent<UISprite>();
			UIEventListener.Get(item.gameObject).onClick = ClickCup;
			// The name stores the cup index, which ClickCup parses to judge the pick.
			item.name = i.ToString();
			cupwidget.width = itemwidth;
			item.transform.localPosition = new Vector3(startx + itemwidth / 2 + i * (itemwidth + space),itemY,0);
			_TempPos[i] = item.transform.localPosition;
			_cupArry[i] = item;
			cupwidget.depth = 8;
			if (i == 1)
			{
				_guessitem = NGUITools.AddChild(_BgTex.gameObject, PathologicalGames.PoolManager.Pools["GamePool"].prefabs["GameGuessItem"].gameObject).transform;
				// The coin sits one cup height below the middle cup and is drawn one depth lower,
				// so the cups hide it once lowered.
				_guessitem.localPosition = new Vector3(item.transform.localPosition.x,item.transform.localPosition.y-cupwidget.height,0);
				_guessitem.GetComponent<UISprite>().depth = cupwidget.depth-1;
			}

		}
		TipLabel.text = "请点击开始游戏,并观察杯子里硬币的动向。";
	}

	public void CreateInnerCompont(UIRelativeGrid grid)
	{
		GameObject item_obj1 = NGUITools.AddChild(grid.gameObject, PathologicalGames.PoolManager.Pools["MenuePool"].prefabs["Number_Item"].gameObject);
		item_obj1.transform.transform.Find("Title").GetComponent<UILabel>().text = "当前关卡：";
		LevelLabel = item_obj1.transform.Find("Number").GetComponent<UILabel>();
		GameObject item_obj2 = NGUITools.AddChild(grid.gameObject, PathologicalGames.PoolManager.Pools["MenuePool"].prefabs["Button_Item"].gameObject);
		item_obj2.transform.transform.Find("Label").GetComponent<UILabel>().text = "开始游戏";
		UIEventListener.Get(item_obj2).onClick = ClickStart;
		grid.repositionNow = true;
		grid.Reposition();
	}

	void ClickStart(GameObject obj)
	{
		if (!_gamePlaying)
		{
			DragInCup();
		}
	}

	void DragInCup()
	{
		_gamePlaying = true;
		int guessHeight = _guessitem.GetComponent<UISprite>().height+10;
		int cupHeight = _cupArry[0].GetComponent<UISprite>().height;
		for (int i = 0; i < _cupArry.Length; i++)
		{
			// Puts the cup centre (cupHeight - coinHeight - 10)/2 above the coin; a 100-high cup
			// over a 40-high coin ends 25 above it.
			float guessy =_guessitem.localPosition.y + (cupHeight/2f-guessHeight/2f);
			Vector3 target = new Vector3(_cupArry[i].localPosition.x,guessy,_cupArry[i].localPosition.z);
			// Each finished tween parents the coin to cup 1, so the coin follows that cup through
			// the swaps.
			TweenPosition.Begin(_cupArry[i].gameObject, 1 , target, false)
				.SetTweenFinished(DisActiveGuess);

		}
		_Mono.StartCoroutine(StartMove());
	}

	IEnumerator StartMove()
	{
		if (_nowright)
		{
			_Level++;
			LevelLabel.text=_Level.ToString();
		}
		TipLabel.text = "请观察包含硬币的杯子";
		// Level 1 gives 5 swaps, and each level adds one.
		_MoveNum = _Level + 4;
		_canTouch = false;
		yield return new WaitForSeconds(1);
		// Taken after a one-second wait, which matches the one-second lowering tween.
		_MoveArry = new[] { _cupArry[0].localPosition, _cupArry[1].localPosition,_cupArry[2].localPosition };
		for (int i = 0; i < _MoveNum; i++)
		{

			yield return new WaitForSeconds(0.5f);
			// A random ordering of 0, 1 and 2; its first two entries are always two different
			// cups.
			int[] DisOrg = Enumerable.ToArray(Enumerable.OrderBy(Enumerable.ToArray(Enumerable.Range(0, 3)), x => Guid.NewGuid()));
			Vector3 to1 = _MoveArry[DisOrg[0]];
			Vector3 to2 = _MoveArry[DisOrg[1]];
			// Targets come from _MoveArry, not from the cups' current positions, and are swapped
			// there so the next step sees where each cup will end up.
			ChangeTemp(DisOrg[0], DisOrg[1]);
			TweenPosition.Begin(_cupArry[DisOrg[0]].gameObject, 0.5f, to2, false);
			TweenPosition.Begin(_cupArry[DisOrg[1]].gameObject, 0.5f, to1, false);
		}
		yield return new WaitForSeconds(0.5f);
		_canTouch = true;
		TipLabel.text = "请点击选择正确杯子";
		Debug.Log("canTouch");
	}
	void ChangeTemp(int one,int two)
	{
		Vector3 temp = _MoveArry[one];
		_MoveArry[one] = _MoveArry[two];
		_MoveArry[two] = temp;
	}

	void ClickCup(GameObject obj)
	{
		if (!_canTouch)
			return;
		// The coin goes back to the background, so it stays in place while its cup lifts.
		_guessitem.parent = _BgTex.transform;
		_canTouch = false ;
		Vector3 _dragpos = new Vector3(obj.transform.localPosition.x, _TempPos[0].y, obj.transform.localPosition.z);
		Vector3 _enmptypos = new Vector3(_cupArry[1].transform.localPosition.x, _TempPos[0].y, _cupArry[1].transform.localPosition.z);
		TweenPosition.Begin(obj.gameObject, 0.5f, _dragpos, false).SetTweenFinished(OnClickFinish);
		int result = int.Parse(obj.name);
		// Only cup 1 carries the coin.
		_nowright = result == 1;
		if (!_nowright)
		{
			TipLabel.text = "抱歉，您选错了，点击重新开始游戏";
			// On a miss, cup 1 is lifted too, to show where the coin was.
			TweenPosition.Begin(_cupArry[1].gameObject, 0.5f, _enmptypos, false);

		}
		else
		{
			TipLabel.text = "恭喜，您选对了，点击开始游戏开始下一轮游戏";
		}
	}

	void OnClickFinish(GameObject obj)
	{
		// Ends the round, so ClickStart accepts a new start.
		_gamePlaying = false;
	}

	
	void ActiveGuess(GameObject obj)
	{
		_guessitem.gameObject.SetActive(true);
	}

	void DisActiveGuess(GameObject obj)
	{
		_guessitem.parent = _cupArry[1];
	}
	void Update()
	{

	}
}
