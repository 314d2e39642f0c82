/*
 * Runs a rotate-the-pieces connection puzzle whose levels are hard-coded in GameLianJieSetting.
 * CreateTex reads the saved level index from GameRecord and spawns one pooled GameLianjieItem per
 * token of that level's DefaulInfo. A click turns a piece's sp child; TestSuccess, handed to every
 * item as a callback, compares the pieces' rotation ids with rightInfo and on a match fades the
 * panel out and in and advances. ReTrain wraps the level index, saves it and rebuilds the grid,
 * both after a level change and after a timeout.
 */
using UnityEngine;
using PathologicalGames;
/// <summary>
/// 游戏的逻辑处理
/// </summary>
public class GameLianJieConfig:BaseConfig
{

	private int currentLevel;
	private Transform _parent;
	private GameSettingItem _GameSettingItem;
	private GameLianJieSetting lianjiesetting=new GameLianJieSetting();
	/// <summary>
	/// Cleared while the level-change fade runs, so clicks are ignored until ReTrain rebuilds the
	/// grid.
	/// </summary>
	private bool canTouch=true;//是否可点击
	public GameLianJieConfig ()
	{
	}
	public void CreateTex(Transform parent,GameSettingItem gamesettingitem){
		currentLevel = GameRecord.instance().LianJieLevel;
		_GameSettingItem=gamesettingitem;
		_parent = parent;
		lianjiesetting.CreateLevel();
		LianJieLevelInfo info=lianjiesetting.lianjielist[currentLevel];
		CreateLianJieItem(info.DefaulInfo,parent.transform.Find("Grid"));
	}
	public void OnPassTime(){
		_parent.Find("Next").gameObject.SetActive(true);
		_parent.Find("Next/Label").GetComponent<UILabel>().text="您已超时，按继续重新开始";
		_parent.Find("Next/Label").GetComponent<UILabel>().color=Color.red;
		UIEventListener.Get(_parent.Find("Next/btn").gameObject).onClick=ReTrain;
	}
	/// <summary>
	/// 创建一颗颗小的连接元素
	/// </summary>
	private void CreateLianJieItem(string info,Transform grid){
		_parent.Find("Next").gameObject.SetActive(false);
		_GameSettingItem.InitProgress();
		// Example: level 1's DefaulInfo splits into eight tokens, giving eight pieces in grid
		// order.
		string[] singleinfo=info.Split('.');
		for(int i=0;i<singleinfo.Length;i++){
			GameLianjieItem item=NGUITools.AddChild(grid.gameObject,PoolManager.Pools["Graph_Group1"].prefabs["GameLianjieItem"].gameObject).GetComponent<GameLianjieItem>();
			item.SetSp(singleinfo[i],TestSuccess);
			UIEventListener.Get(item.gameObject).onClick=OnPressImage;
		}
	}
	/// <summary>
	/// 测试成功
	/// </summary>
	/// <returns><c>true</c>, if success was tested, <c>false</c> otherwise.</returns>
	private bool TestSuccess(){
		LianJieLevelInfo info=lianjiesetting.lianjielist[currentLevel];
		GameLianjieItem[] allitem=_parent.Find("Grid").GetComponentsInChildren<GameLianjieItem>();
		string nowinfolist=string.Empty;
		for(int i=0;i<allitem.Length;i++){
			// Pieces reporting id 0 add nothing, so the string can be shorter than the piece
			// count; level 1 has eight pieces but a seven-digit answer.
			if(allitem[i].nowRotationID!=0){
				nowinfolist=nowinfolist+allitem[i].nowRotationID.ToString();
			}
		}
		// Exact match in child order: ids 1, 2, 0, 3 build "123", which matches only a rightInfo
		// of "123".
		bool testresult=nowinfolist.CompareTo(info.rightInfo)==0;
		if(testresult){
			NextTrain();
		}
		return testresult;
	}
	private void OnPressImage(GameObject obj){
		if(!_GameSettingItem.GameStart){
			return;
		}
		if(!canTouch){
			return;
		}
		iTween tween=obj.GetComponent<iTween>();
		if(tween!=null){
			return;
		}
		GameLianjieItem lanjieitem=obj.transform.GetComponent<GameLianjieItem>();
		if(lanjieitem._ljtype!=LianJieType.straight){
			// iTween RotateBy amounts are fractions of a full turn, so about -0.25 is roughly a
			// 90-degree step; OverRotation is sent to the item when the tween ends.
			iTween.RotateBy(obj.transform.Find("sp").gameObject, iTween.Hash("z",-0.250245f,"time",0.2f,"oncomplete", "OverRotation","oncompletetarget",obj));
		}
		else{
			// Straight pieces turn the negative way only when at id 1 and the positive way
			// otherwise, while all other pieces always turn the negative way.
			int f=lanjieitem.nowRotationID==1?-1:1;
			iTween.RotateBy(obj.transform.Find("sp").gameObject, iTween.Hash("z",f*0.250245f,"time",0.2f,"oncomplete", "OverRotation","oncompletetarget",obj));
		}
	}
	/// <summary>
	/// 进行下一关
	/// </summary>
	private void NextTrain(){
		canTouch=false;
		// Fades the whole panel to alpha 0 over 0.4 seconds before the level switches.
		TweenAlpha.Begin(_parent.gameObject,0.4f,0,0).SetTweenFinished(NextTrainFinish);
	}
	/// <summary>
	/// 下一关处理完毕后的回调
	/// </summary>
	private void NextTrainFinish(GameObject OBJ)
	{
		// Fades back in while the next level is built underneath.
		TweenAlpha.Begin(_parent.gameObject,0.4f,1,0).SetTweenFinished(null);
		currentLevel++;
		ReTrain(null);
	}
	private void ReTrain(GameObject obj){
		// Example: after the last of 17 entries, index 17 wraps to 0; after a timeout the index is
		// unchanged and the same level is rebuilt.
		currentLevel %= lianjiesetting.lianjielist.Count;
		GameRecord.instance().LianJieLevel = currentLevel;
		NGUITools.DestroyChildren(_parent.transform.Find("Grid"));
		LianJieLevelInfo info=lianjiesetting.lianjielist[currentLevel];
		CreateLianJieItem(info.DefaulInfo,_parent.transform.Find("Grid"));
		_parent.transform.Find("Grid").GetComponent<UIGrid>().Reposition();
		canTouch=true;
	}
}
/// <summary>
/// 关卡对应的数据
/// </summary>
public class LianJieLevelInfo{
	/// <summary>
	/// 1-based level number; the list is indexed from 0, so level 1 sits at index 0.
	/// </summary>
	public int level;
	/// <summary>
	/// Expected concatenation of the pieces' non-zero rotation ids, checked by TestSuccess.
	/// </summary>
	public string rightInfo;
	/// <summary>
	/// '.'-separated piece tokens for the starting layout, one GameLianjieItem each.
	/// </summary>
	public string DefaulInfo;
	public LianJieLevelInfo(int l,string right,string defaul){
		level=l;
		rightInfo=right;
		DefaulInfo=defaul;
	}
}
/// <summary>
/// 游戏关卡的具体数据
/// </summary>
public class GameLianJieSetting{
	public System.Collections.Generic.List<LianJieLevelInfo> lianjielist=new System.Collections.Generic.List<LianJieLevelInfo>();
	public GameLianJieSetting(){
		
	}
	/// <summary>
	/// 创建全部关卡
	/// </summary>
	public void CreateLevel(){
		// Appends to lianjielist without clearing it, and CreateTex calls this on every start.
		LianJieLevelInfo info=new LianJieLevelInfo(1,"1231243","e2.b.c2.c3.c1.s2.c4.e2");
		lianjielist.Add(info);
		info=new LianJieLevelInfo(2,"2323114311231414","c1.c2.c4.c1.s2.c3.c1.e1.s1.e2.c1.c3.c4.c1.c2.c3");
		lianjielist.Add(info);
		info=new LianJieLevelInfo(3,"42232324114122322243","e2.s1.s2.c2.c2.c1.c1.c1.s2.c2.c2.b.c2.s2.s2.c1.c1.s1.s1.c1.e2.b.b.b");
		lianjielist.Add(info);
		info=new LianJieLevelInfo(4,"2222423124111111414","b.c1.s1.e1.c1.c1.c1.c2.s2.c2.c2.s2.s2.s1.e2.s1.c2.c1.c2.c2");
		lianjielist.Add(info);
		info=new LianJieLevelInfo(5,"222314311113443","c2.s1.s2.c1.s2.e1.c1.s1.s1.b.s2.s2.e1.e1.c1.e1");
		lianjielist.Add(info);
		info=new LianJieLevelInfo(6,"112413123111111414","b.e1.e2.b.c2.c1.c1.c1.s1.c1.c1.s2.s1.s2.s2.s1.c2.c1.c1.c2");
		lianjielist.Add(info);
		info=new LianJieLevelInfo(7,"2323141423231414","c4.c1.c3.c1.c2.c3.c4.c1.c2.c1.c3.c2.c1.c1.c2.c1");
		lianjielist.Add(info);
		info=new LianJieLevelInfo(8,"222312242211314311143","c4.s1.s1.c1.c2.s2.s2.c1.b.c2.e3.e4.b.c2.c1.s2.e3.c2.s2.s1.b.c1.c2.e1");
		lianjielist.Add(info);
		info=new LianJieLevelInfo(9,"222244312241123132414","b.c1.s1.e2.c2.c2.e1.c2.s1.c2.s2.c1.s1.c1.s1.c2.c1.c2.c2.c2.b.c2.c1.b");
		lianjielist.Add(info);
		info=new LianJieLevelInfo(10,"122311241413422423311231223","e1.c2.s1.c4.s1.s2.c1.c3.c1.c3.c2.c4.e2.e4.c3.c2.c4.c2.e4.b.s1.c3.s2.c4.c1.s1.e2.e3");
		lianjielist.Add(info);
		info=new LianJieLevelInfo(11,"432224131431121122331222","e1.c2.c1.e1.c1.c1.c1.c1.s1.e1.c2.s1.c1.e2.s2.s2.c1.e1.e1.e1.c2.s1.s2.e1");
		lianjielist.Add(info);
		info=new LianJieLevelInfo(12,"42232224122311113441222","e2.s1.s2.c1.c2.s2.s1.c2.s2.c1.s2.c2.s1.s2.b.s2.s2.e2.e2.c1.c1.s2.s2.e1");
		lianjielist.Add(info);
		info=new LianJieLevelInfo(13,"2221223144422231241424","c1.s1.e1.b.s2.c1.s2.c1.c1.c1.e2.c2.c1.e2.c1.c2.c2.s2.c2.s2.b.e1.s2.c1");
		lianjielist.Add(info);
		info=new LianJieLevelInfo(14,"1231141442314314442333","e1.c2.c1.e2.c1.c2.c2.c2.e1.s2.c2.e1.e1.c1.c2.c1.e1.c2.c2.c2.b.b.e1.e2");
		lianjielist.Add(info);
		info=new LianJieLevelInfo(15,"1223113112434323111111411224","e1.c2.s1.c2.s2.c1.c1.s2.c2.s2.c1.e1.e1.c1.c2.c1.e1.s1.s2.s2.s1.c1.c1.s2.c1.s2.s2.c1");
		lianjielist.Add(info);
		info=new LianJieLevelInfo(16,"422122243123241112414224","e2.s1.e2.e1.c1.s1.s1.c2.e2.e2.c2.c1.c1.c2.s1.s2.c1.s1.c1.s2.e1.s1.s2.c1");
		lianjielist.Add(info);
		info=new LianJieLevelInfo(17,"122311241413422423311231223","e1.c2.s1.c4.s1.s2.c1.c3.c1.c3.c2.c4.e2.e4.c3.c2.c4.c2.e4.b.s1.c3.s2.c4.c1.s1.e2.e3");
		lianjielist.Add(info);

	}
}
/// <summary>
/// Plain holder for two endpoints and an integer style.
/// </summary>
public class onelineinfo{
	public Vector2 PosOne;
	public Vector2 PosTwo;
	public int style;
	public onelineinfo(Vector2 one,Vector2 two,int st){
		PosOne=one;
		PosTwo=two;
		style=st;
	}
}
