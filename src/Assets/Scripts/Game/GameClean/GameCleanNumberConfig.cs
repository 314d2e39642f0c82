/*
 * Runs a number-bubble clearing puzzle on NGUI: a 12 by 12 grid of numbered balls is spawned under
 * the background widget, and the player selects balls whose values sum exactly to a target. Each
 * ball's number is stored in its GameObject name, which both the target picker and the click
 * handler parse. Each cleared group costs as many bubbles from the level's allowance; reaching
 * zero runs the coroutine that shows a tip, waits two seconds and rebuilds the grid.
 * CreateInnerCompont must run before CreateTex, because building the grid writes to the labels it
 * assigns.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

public class GameCleanNumberConfig : BaseConfig
{
	private Transform _parent;
	private UIWidget _BgTex;
	private MonoBehaviour _Mono;
	private GameSettingItem _gamesettingitem;
	private const int ballnum = 12;
	private UILabel lastStepNumText;
	private UILabel TargetNumText;
	private UILabel TipLabel;
	private UILabel levelLabel;

	private int _levelNum;
	private int _lastStepNum;
	private int _TargetNum;
	private int _CurrentNum;

	private bool canTouch = false;
	
	/// <summary>
	/// Unselected tint; ResetChoosedBall restores this, while selected balls are dimmed to half
	/// brightness.
	/// </summary>
	private Color DefaultColor=new Color(1,1,1,1);
	private Color ChoosedColor=new Color(0.5f,0.5f,0.5f,1);
	/// <summary>
	/// Balls selected toward the current target, in click order; its count is the bubble cost of a
	/// cleared group.
	/// </summary>
	List<GameObject> DeleteList=new List<GameObject>();
		
	#region "初始化"
	public void CreateTex(GameObject parent, GameSettingItem settingitem, MonoBehaviour mono)
	{
		_Mono = mono;
		_gamesettingitem = settingitem;
		_parent = parent.transform;
		_BgTex = _parent.Find("bg").GetComponent<UIWidget>();
		TipLabel = _parent.Find("TipLabel").GetComponent<UILabel>();
		TipLabel.gameObject.SetActive(false);
		_parent.Find("Next").gameObject.SetActive(false);

		_levelNum = 1;
		canTouch = false;

		InitBall();
	}

	public override void Clear ()
	{
		base.Clear ();
		_Mono = null;
		_BgTex = null;
		lastStepNumText = null;
		TargetNumText = null;
		TipLabel = null;
		levelLabel = null;
	    _parent = null;
		DeleteList.Clear ();
		DeleteList = null;
	}

	public void CreateInnerCompont(UIRelativeGrid grid)
	{
		GameObject tempObject = NGUITools.AddChild(grid.gameObject, PoolManager.Pools["MenuePool"].prefabs["Number_Item"].gameObject);
		tempObject.transform.Find("Title").GetComponent<UILabel>().text = "当前关卡：";
		levelLabel = tempObject.transform.Find("Number").GetComponent<UILabel>();

		tempObject = NGUITools.AddChild(grid.gameObject, PoolManager.Pools["MenuePool"].prefabs["Number_Item"].gameObject);
		tempObject.transform.Find("Title").GetComponent<UILabel>().text = "剩余泡泡：";
		lastStepNumText = tempObject.transform.Find("Number").GetComponent<UILabel>();

		tempObject = NGUITools.AddChild(grid.gameObject, PoolManager.Pools["MenuePool"].prefabs["TargetNumber_Item"].gameObject);
		TargetNumText = tempObject.transform.Find("Number").GetComponent<UILabel>();

		grid.repositionNow = true;
		grid.Reposition();		
	}	
	#endregion

	/// <summary>
	/// Spawns ballnum squared balls (144), each l wide with a 5-unit gap, starting at the widget's
	/// lower-left corner; a 600-wide background gives l = 50 and a 55-unit step.
	/// </summary>
	private void InitBall()
	{
		_gamesettingitem.InitProgress();
		levelLabel.text = _levelNum.ToString();

		int width=_BgTex.width;
		int height=_BgTex.height;
		int l=width/ballnum;
		Vector2 StartPoint=new Vector2(-width/2,-height/2);
		for(int a=0;a<ballnum;a++)
		{
			for(int b=0;b<ballnum;b++)
			{

				Transform ball=NGUITools.AddChild(_BgTex.gameObject, PoolManager.Pools["GamePool"].prefabs["GameCleanNumberItem"].gameObject).transform;
				ball.localPosition=new Vector3(StartPoint.x+a*(l+5),StartPoint.y+b*(l+5),0);
				ball.GetComponent<UISprite>().width=l;
				// Integer Random.Range excludes its upper bound, so sprites are named 1 to 8 and
				// numbers run 1 to 9.
				ball.GetComponent<UISprite>().spriteName=UnityEngine.Random.Range(1,9).ToString();
				int num=UnityEngine.Random.Range(1, 10);
				ball.GetComponentInChildren<UILabel>().text=num.ToString();
				// The name carries the value that ClickBall and SetTargetNum parse.
				ball.name=num.ToString();
				UIEventListener.Get(ball.gameObject).onClick=ClickBall;
			}
		}
		
		_BgTex.alpha=0;
		canTouch=true;
		// Bubble allowance grows by four per level: level 1 gets 9, level 30 gets 125.
		_lastStepNum= 5 + _levelNum * 4;
		SetTargetNum();
		SetLastStepNum(0);
		TweenAlpha.Begin(_BgTex.gameObject, 0.5f, 1, 0);
	}
	
	/// <summary>
	/// Picks a target that is reachable by construction: it shuffles child indices and sums the
	/// first 1 to NumCount-1 balls, so at most four values are added.
	/// </summary>
	private void SetTargetNum()
	{
		int NumCount=Mathf.Min(_BgTex.transform.childCount,5);
		// With a single ball left, Range(1,1) returns 1, so that ball alone becomes the target.
		int range=UnityEngine.Random.Range(1,NumCount);
		var orderArray = Enumerable.Range(0, _BgTex.transform.childCount).ToArray().OrderBy(x=>Guid.NewGuid()).ToArray();
		int num=0;
		for(int a=0;a<range;a++)
		{
			num+=int.Parse(_BgTex.transform.GetChild(orderArray[a]).name);
		}

		_TargetNum=num;
		_CurrentNum=_TargetNum;
		TargetNumText.text=_TargetNum.ToString();
	}
	
	private void SetLastStepNum(int num)
	{
		_lastStepNum -= num;
		if(_lastStepNum <= 0)
		{
			_lastStepNum = 0;
			_Mono.StartCoroutine(ReStartLevel(true));
		}
		lastStepNumText.text = _lastStepNum.ToString();
	}

	/// <summary>
	/// At level 30 a success raises the level to 31, so no grid is rebuilt and only the dialog's
	/// RestartGame or quit action continues play.
	/// </summary>
	private IEnumerator ReStartLevel(bool success)
	{
		DeleteAll();
		_gamesettingitem.StopProgress();
		if (_levelNum < 30) {
			TipLabel.text = success ? "恭喜成功完成，即将进入下一关" : "抱歉,任务失败,即将重新开始";
		} else {
			TipLabel.text = "恭喜已经通关";
			// The quit callback requires _Mono to be a GameCanvas.
			MessageDlg.ShowMessage ("恭喜已经通关,是否重新开始?", ((GameCanvas)_Mono).OnQuit, RestartGame);
		}
		TipLabel.gameObject.SetActive (true);
		yield return new WaitForSeconds (2);
		TipLabel.gameObject.SetActive (false);
		if (success) _levelNum++;
		if (_levelNum <= 30) {
			InitBall ();
		} 
	}

	void RestartGame()
	{
		_levelNum = 1;
		InitBall ();
	}
	
	#region "倒计时"

	/// <summary>
	/// Rebuilds the same level after a timeout, since _levelNum is not changed.
	/// </summary>
	private void PassTimeReStart(GameObject obj)
	{
		DeleteAll();
		TipLabel.gameObject.SetActive(false);
		InitBall();
		canTouch = true;
		_parent.Find("Next").gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Blocks ball clicks until the player presses the button that PassTimeReStart handles.
	/// </summary>
	public void OnPassTime()
	{
		canTouch = false;
		_parent.Find("Next").gameObject.SetActive(true);
		_parent.Find("Next/Label").GetComponent<UILabel>().text = "您已超时，按继续重新开始";
		_parent.Find("Next/Label").GetComponent<UILabel>().color = Color.red;
		UIEventListener.Get(_parent.Find("Next/btn").gameObject).onClick = PassTimeReStart;
	}


	#endregion

	#region "擦除泡泡"

	/// <summary>
	/// Subtracts each newly selected ball from the remaining target: reaching exactly zero clears
	/// the group and picks a new target, overshooting cancels the selection, and clicking an
	/// already selected ball also cancels the whole selection.
	/// </summary>
	private void ClickBall(GameObject obj)
	{
		if(!canTouch) return;
		int num;
		if(int.TryParse(obj.name,out num))
		{
			if(!DeleteList.Contains(obj))
			{
				obj.transform.GetComponent<UISprite>().color=ChoosedColor;
				DeleteList.Add(obj);

				_CurrentNum-=num;
				if(_CurrentNum==0)
				{
					// The allowance is charged before the balls are destroyed, while DeleteList
					// still holds them.
					SetLastStepNum(DeleteList.Count);
					DeleteChoosedBall();
					if(_BgTex.transform.childCount>0)
					{
						SetTargetNum();
					}
					else
					{
						ReStartLevel(true);
					}
				}
				else if(_CurrentNum<0)
				{
					ResetChoosedBall();
				}
			}
			else
			{
				ResetChoosedBall();
			}
		}
	}

	private void DeleteAll()
	{
		DeleteList.Clear();
		NGUITools.DestroyChildren(_BgTex.transform);
	}
	
	private void ResetChoosedBall()
	{
		for(int a=0;a<DeleteList.Count;a++)
		{
			DeleteList[a].GetComponent<UISprite>().color=DefaultColor;
		}
		DeleteList.Clear();
		
		// Cancelling restores the full target so the next selection starts fresh.
		_CurrentNum=_TargetNum;
	}
	
	private void DeleteChoosedBall()
	{
		for(int a=0;a<DeleteList.Count;a++)
		{
			NGUITools.Destroy(DeleteList[a]);
		}
		DeleteList.Clear();
	}
	#endregion	
}
