using UnityEngine;

public class ViewManage:MonoBehaviour  {

	// Use this for initialization
	void Start () {
        // On start, the LoginView prefab from the ViewPool pool is added as a child of this
        // object.
        NGUITools.AddChild(this.gameObject, PathologicalGames.PoolManager.Pools["ViewPool"].prefabs["LoginView"].gameObject);
    }

	// Update is called once per frame
	void Update () {
	
	}
}
