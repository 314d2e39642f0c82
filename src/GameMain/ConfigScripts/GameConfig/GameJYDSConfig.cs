/*
 * Runs a spot-the-replaced-picture round over a grid of textures, moving through the JYDSFLOW
 * states. CreateTex shows 16 random pictures in Watch; Next then reshuffles them, swaps one slot
 * for a picture not among the 16 and enters Select. A picture click during Select stops the timer,
 * marks the answer through ShowTip and enters Result, after which Next clears the markers and
 * calls CreateTex again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;

public enum JYDSFLOW{
	Watch=0,
	Select=1,
	Result=2
}

public class GameJYDSConfig:BaseConfig
{
	private JYDSFLOW flowstate;
	private UITexture[] _texarry;
	private int[] _disturbarry=new int[16];
	private Transform _parent;
	private int TrueID;
	private int TrueIndex;
	private GameSettingItem _GameSettingItem;
	public GameJYDSConfig ()
	{
	}
	public void CreateTex(Transform obj,GameSettingItem settingitem){
		_GameSettingItem=settingitem;
		_parent=obj;
		_texarry=_parent.Find("Grid").GetComponentsInChildren<UITexture>();
		// Shuffles ids 1..79 by random Guid keys and keeps 16 distinct ones; the loop below
		// indexes this array, so the grid must hold no more than 16 textures.
		int[] needids=Enumerable.Range(1,79).ToArray().OrderBy(x => System.Guid.NewGuid()).Take(16).ToArray();
		// The same 16 ids in a new order, used as the layout once Next is pressed.
		_disturbarry=needids.OrderBy(x => System.Guid.NewGuid()).ToArray();
		for(int i=0;i<_texarry.Length;i++){
			Texture t=Resources.Load("texture/game/tupiandashi/"+needids[i]) as Texture;
			_texarry[i].transform.GetComponent<UITexture>().mainTexture=t;
		}
		_parent.transform.Find("Next").gameObject.SetActive(true);
		UIEventListener.Get(_parent.transform.Find("Next/btn").gameObject).onClick=NextClick;
		_parent.transform.Find("Next/Label").GetComponent<UILabel>().text="请先记住这些图片，点击继续后，其中的一张会被替换。请找出这张替换图片。";
		_parent.transform.Find("Next/Label").GetComponent<UILabel>().color=Color.black;
		flowstate=JYDSFLOW.Watch;
	}
	public override void Init ()
	{
		TrueID = 0;
		TrueIndex = 0;
	}
	public void OnPassTime(){
		flowstate=JYDSFLOW.Result;
		_parent.Find("Next/btn").gameObject.SetActive(true);
		_parent.Find("Next/Label").GetComponent<UILabel>().text="您已超时，按继续重新开始";
		_parent.Find("Next/Label").GetComponent<UILabel>().color=Color.red;
	}
	public override void Clear ()
	{
		_parent = null;
		_texarry = null;
		_disturbarry = new int[16];
	}
	private void NextClick(GameObject obj){
		if(flowstate==JYDSFLOW.Watch){
			_GameSettingItem.InitProgress();
			//进入答题
			for(int i=0;i<_texarry.Length;i++){
				Texture t=Resources.Load("texture/game/tupiandashi/"+_disturbarry[i]) as Texture;
				_texarry[i].transform.GetComponent<UITexture>().mainTexture=t;
				// _id records which picture a slot shows, so OnClickImage can compare a click
				// against TrueID.
				_texarry[i].transform.GetComponent<itemInfo>()._id=_disturbarry[i];
				UIEventListener.Get(_texarry[i].gameObject).onClick=OnClickImage;
			}
			var shownids=new List<int>(_disturbarry);
			var allid=new List<int>(new int[79].Select<int,int>((x,i)=>(i+1)).ToArray());
			// The 63 ids not on screen; drawing from these keeps the replacement different from
			// every shown picture.
			var disid=allid.Except<int>(shownids).ToList();
			// Integer Range excludes 16, giving slots 0..15.
			TrueIndex=Random.Range(0,16);
			int currentindex=Random.Range(0,disid.Count);
			_texarry[TrueIndex].transform.GetComponent<UITexture>().mainTexture=Resources.Load("texture/game/tupiandashi/"+disid[currentindex]) as Texture;
			TrueID=disid[currentindex];
			_texarry[TrueIndex].transform.GetComponent<itemInfo>()._id=TrueID;
			_parent.transform.Find("Next/btn").gameObject.SetActive(false);
			_parent.transform.Find("Next/Label").GetComponent<UILabel>().text="请点击被替换的图片";
			flowstate=JYDSFLOW.Select;
		}
		else{
			// Reached from Result, including after OnPassTime, since the Next button is hidden
			// during Select.
			_GameSettingItem.InitProgress();
			for(int i=0;i<_texarry.Length;i++){
				// Removes the result icons ShowTip attached to the slots before the next round.
				if(_texarry[i].transform.childCount>0){
					NGUITools.DestroyChildren(_texarry[i].transform);
				}
			}
			CreateTex(_parent,_GameSettingItem);
		}
	}
	private void OnClickImage(GameObject obj){
		if(!_GameSettingItem.GameStart){
			return;
		}
		if(flowstate==JYDSFLOW.Select){
			_GameSettingItem.StopProgress();
			ShowTip(obj.transform.GetComponent<itemInfo>()._id==TrueID,obj);
			flowstate=JYDSFLOW.Result;
		}
	}
	private void ShowTip(bool right,GameObject obj){
		string tip=right?"恭喜,你做对了":"太遗憾了,你做错了";
		_parent.Find("Next/btn").gameObject.SetActive(true);
		_parent.Find("Next/Label").GetComponent<UILabel>().text=tip;
		_parent.Find("Next/Label").GetComponent<UILabel>().color=right?Color.green:Color.red;
		// The true slot always gets the ok icon, so a wrong answer shows both the replaced picture
		// and the wrongly picked one.
		GameObject item=NGUITools.AddChild(_texarry[TrueIndex].gameObject,PoolManager.Pools["Graph_Group1"].prefabs["resultItem"].gameObject);
		item.transform.GetComponent<UISprite>().spriteName="icon_ok";
		if(!right){
			GameObject errorobj=NGUITools.AddChild(obj.gameObject,PoolManager.Pools["Graph_Group1"].prefabs["resultItem"].gameObject);
			errorobj.transform.GetComponent<UISprite>().spriteName="icon_error";
		}

	}
}
