/*
 * Sets up the game menu and its parent-entry clicks: a click checks the user's permission,
 * highlights that entry and has the child GameChoose build that group's buttons.
 */
using UnityEngine;
using Globe;

public class GameView : BaseView {

	private GameChoose gamechoose;

	// Use this for initialization
	void Start () {
		menue = new GameMenue ();
		menue.Init (transform);
		this.InitMenueView ();
		this.BindEntryFunction ();
		gamechoose = transform.GetComponentInChildren<GameChoose> ();
	}

	private void BindEntryFunction(){
		// Stops one short of the end, so the last parent entry gets no click handler here.
		for (int i = 0; i < menue.ParentList.Count-1; i++) {
			UIEventListener.Get (menue.ParentList [i].trans.gameObject).onClick = OnCLickParent;			
		}
	}

//	0 强化训练 1 模拟实训 2 考试测评
	private void OnCLickParent(GameObject obj){
		int groupIndex = obj.transform.GetSiblingIndex();
		if (groupIndex >= 0) {
			// Index 0 needs TrainGameC1 and index 2 needs TrainGameC3, found by substring search
			// in the permission string.
			int group = groupIndex + 1;
			string permission = "TrainGameC" + group;
			if (!Globe.Constans._userinfo._MenuPermissions.Contains (permission)) {
				MessageDlg.ShowMessage (Globe.Constans.ErrorPermissionsNotice);
				return;
			}
		}
		for (int i = 0; i < menue.ParentList.Count; i++) {
			menue.ParentList [i].trans.GetComponent<UISprite> ().spriteName = obj.transform.GetSiblingIndex () == i ? "btns" : "btn";
			menue.ParentList [i].trans.Find ("Label").GetComponent<UILabel> ().color = obj.transform.GetSiblingIndex () == i ? new Color (5.0f / 255, 232.0f / 255, 232.0f / 255) : Color.white;
		}
		// The sibling index is cast straight to GameGroup, so hierarchy order must follow that
		// enum.
		gamechoose.InstanceBtnGroup ((GameGroup)obj.transform.GetSiblingIndex ());
	}
		
	void Update () {
	
	}
}
