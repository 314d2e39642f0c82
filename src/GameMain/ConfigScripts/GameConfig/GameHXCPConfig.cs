/*
 * Builds a pick-the-larger-pile round: CreateTex fills a left and a right pile with randomly
 * chosen coin sprites, sums their values into leftvalue and rightvalue, and wires the pile and
 * Next buttons. Once GameSettingItem reports the game started, a pile click goes through
 * SetResult, which stops the progress timer, hides both pile buttons and shows a green or red
 * result message. OnPassTime shows the Next panel with a timeout message instead.
 */
using UnityEngine;

public class GameHXCPConfig:BaseConfig
{
	private Transform _parent;
	private GameSettingItem _GameSettingItem;
	private int leftvalue;
	private int rightvalue;
	/// <summary>
	/// Values of the three coin kinds; initMoney's random index 0..2 picks both the value here and
	/// the sprite m1..m3.
	/// </summary>
	private int[] pricearry=new int[]{2,3,5};
	private Vector2[] posarry=new Vector2[]{new Vector2(-0.8f,0.62068963f),new Vector2(0.8f,0.62068963f),
		new Vector2(-0.8f,-0.62068963f),new Vector2(0.8f,-0.62068963f),new Vector2(0f,1.3103448f),
		new Vector2(0f,-1.3103448f),new Vector2(1.6f,0),new Vector2(-1.6f,0),new Vector2(0.9444444f,-2.6551723f)
	};
	public GameHXCPConfig ()
	{
	}
	public void CreateTex(Transform parent,GameSettingItem settingitem,UIEventListener.VoidDelegate nextclick){
		_GameSettingItem=settingitem;
		_parent=parent;
		leftvalue=0;
		rightvalue=0;
		// Integer Range excludes the upper bound, so each pile starts with 3 to 9 coins.
		int leftcount=UnityEngine.Random.Range(3,10);
		int rightcount=UnityEngine.Random.Range(3,10);
		for(int i=0;i<leftcount;i++){
			leftvalue+=initMoney(parent.Find("item/leftbg/money"),i);
		}
		int temp=0;
		for(temp=0;temp<rightcount;temp++){
			rightvalue+=initMoney(parent.Find("item/rightbg/money"),temp);
		}
		Debug.Log(temp);
		// A tie is broken by one extra right coin worth at least 2, so afterwards the sums always
		// differ and SetResult never sees equal values.
		if(rightvalue==leftvalue){
			rightvalue+=initMoney(parent.Find("item/rightbg/money"),temp);
		}
		UIEventListener.Get(parent.Find("item/leftbg/btn").gameObject).onClick=OnLeftClick;
		UIEventListener.Get(parent.Find("item/rightbg/btn").gameObject).onClick=OnRightClick;
		UIEventListener.Get(parent.Find("Next/btn").gameObject).onClick=nextclick;
	}
	private void OnLeftClick(GameObject obj){
		if(!_GameSettingItem.GameStart){
			return;
		}
		SetResult(leftvalue,rightvalue);
	}
	public void OnPassTime(){
		_parent.Find("Next").gameObject.SetActive(true);
		_parent.Find("Next/Label").GetComponent<UILabel>().text="您已超时，按继续重新开始";
		_parent.Find("Next/Label").GetComponent<UILabel>().color=Color.red;
	}
	private void SetResult(int current,int other){
		_GameSettingItem.StopProgress();
		// With no ties, a non-winning click means current is the smaller sum; current equal to
		// leftvalue then marks a left click, so the message names the right side as larger.
		string tip=current>other?"恭喜!选择成功.":current==leftvalue?"抱歉选择失败,右边数额比较大.":"抱歉选择失败,左边数额比较大.";
		_parent.Find("item/leftbg/btn").gameObject.SetActive(false);
		_parent.Find("item/rightbg/btn").gameObject.SetActive(false);
		_parent.Find("Next").gameObject.SetActive(true);
		_parent.Find("Next/Label").GetComponent<UILabel>().text=tip;
		_parent.Find("Next/Label").GetComponent<UILabel>().color=current>other?Color.green:Color.red;
	}
	private void OnRightClick(GameObject obj){
		if(!_GameSettingItem.GameStart){
			return;
		}
		SetResult(rightvalue,leftvalue);
	}
	private int initMoney(Transform moneyparent,int index){
		Transform moneytrans=moneyparent.GetChild(0);
		int moneyindex = UnityEngine.Random.Range(0,3);
		UISprite sp=moneytrans.GetComponent<UISprite>();
		if(index==0){
			sp.spriteName="m"+(moneyindex+1);
		}
		else{
			GameObject money=NGUITools.AddChild(moneyparent.gameObject,moneytrans.gameObject);
			money.transform.GetComponent<UISprite>().spriteName="m"+(moneyindex+1);
			money.transform.GetComponent<UISprite>().width=Mathf.RoundToInt(90f*Screen.width/1920f);
			money.transform.GetComponent<UISprite>().height=Mathf.RoundToInt(58f*Screen.width/1920f);
			money.transform.GetComponent<UISprite>().depth=sp.depth-1;
			// Coin index i uses posarry[i-1] in units of one coin's size, scaled from a
			// 1920-pixel-wide reference; at 1920 wide, index 1 lands at (-72, 36).
			money.transform.localPosition=new Vector3(90f*Screen.width/1920f*posarry[index-1].x,58f*Screen.width/1920f*posarry[index-1].y,0);
		}
		return pricearry[moneyindex];
	}
}
