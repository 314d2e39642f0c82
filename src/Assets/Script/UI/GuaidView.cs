/*
 * Builds the guide menu, adds an about item from the CanvasPool prefab under
 * ProblemCanvas/Container, anchors it to that container, and fills its scrolling label with the
 * logged-in user's about text.
 */
using UnityEngine;
using PathologicalGames;


public class GuaidView : BaseView {

	// Use this for initialization
	void Start () {
		menue = new GuaidMenue ();
		menue.Init (transform);
		this.InitMenueView ();
		GameObject container = transform.Find ("ProblemCanvas/Container").gameObject;
		GameObject instance = NGUITools.AddChild(container, PoolManager.Pools["CanvasPool"].prefabs["GuaidIntrouceItem_about"].gameObject);
		instance.GetComponent<UIAnchor> ().container = container;
		SetAboutText(instance);
	}

	private void SetAboutText(GameObject item)
	{
		// With no user info or an empty about text, the prefab's own label text stays.
		string about = Globe.Constans._userinfo == null ? string.Empty : Globe.Constans._userinfo._about;
		if (string.IsNullOrEmpty(about))
			return;
		UILabel label = item.transform.Find ("Scroll View/Label").GetComponent<UILabel> ();
		if (label != null)
		{
			label.text = about;
			label.ProcessText();
			UIPanel panel = item.transform.Find("Scroll View").GetComponent<UIPanel>();
			if (panel != null)
				panel.Refresh();
		}
	}

	void Update () {
	
	}
}
