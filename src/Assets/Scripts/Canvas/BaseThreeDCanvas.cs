/*
 * Base for the three-level visual training canvases. Init finds Container and wires the settings
 * button, SetCanvas stores the chosen training index for subclasses, and the button spawns a
 * pooled settings panel under this canvas. Init must run before the button works.
 */
using PathologicalGames;
using UnityEngine;

/// <summary>
/// 三级视功能训练（同时视、融合视、立体视）画布的基类：Container 为训练区，点“设置”按钮打开设置面板
/// </summary>
public class BaseThreeDCanvas : BaseCanvas
{
    /// <summary>
    /// Training index set by SetCanvas and read by subclasses.
    /// </summary>
    protected int _trainIndex;
    protected threeDSettingItem threedsettingitem;

    public override void Init()
    {
        Container = transform.Find("Container");
        UIEventListener.Get(transform.Find("SettingBtn").gameObject).onClick = delegate (GameObject obj) { OnClickSettingButton(); };
    }

    public override void SetCanvas(int index)
    {
        _trainIndex = index;
    }

    /// <summary>
    /// 打开一个新的设置面板（面板点按钮后会自己关掉）
    /// </summary>
    public virtual void OnClickSettingButton()
    {
        // Any panel still open is destroyed first, so this canvas holds at most one. A panel that
        // already closed itself compares equal to null under Unity's destroyed-object check and is
        // skipped.
        if (threedsettingitem != null)
            NGUITools.Destroy(threedsettingitem.gameObject);
        GameObject panel = NGUITools.AddChild(gameObject, PoolManager.Pools["CanvasPool"].prefabs["3DSettingItem"].gameObject);
        threedsettingitem = panel.GetComponent<threeDSettingItem>();
    }

    public virtual void OnQuit()
    {
    }
}
