using UnityEngine;

/// <summary>
/// 三级菜单训练主页。
/// </summary>
public class TrainView : BaseView
{
    public TrainView()
    {
    }

    // Use this for initialization
    void Start()
    {
        menue = new TrainMenue();
        menue.Init(transform);
        InitMenueView();
        GameObject fullcanvas = transform.Find("Canvas").gameObject;
        GameObject guaidgo = NGUITools.AddChild(fullcanvas, PathologicalGames.PoolManager.Pools["CanvasPool"].prefabs["GuaidIntrouceItem_problem"].gameObject);
        // The guide item is anchored to this canvas, so it follows the canvas and not its prefab
        // default.
        guaidgo.GetComponent<UIAnchor>().container = fullcanvas;
    }    // Update is called once per frame
    void Update()
    {

    }
}
