/*
 * Each frame, moves its GameObject along a path computed from a shared MoveConfig, starting only
 * after StartMove supplies settings. MoveTypeIndex 1 selects the eight-path formula, which shifts
 * x by BaZiDistance. Any other index traces an oval OvalWidth wide and OvalHeight high.
 */
using UnityEngine;

public class MoveItem : MonoBehaviour
{
    private bool canmove = false;
    private SettigInfo Info;
    private MoveConfig Config;
    void Start () {
        
	}

    /// <summary>
    /// 启动方式
    /// </summary>
    /// <param name="info"></param>
    /// <param name="config"></param>
	public void StartMove(SettigInfo info,MoveConfig config)
    {
        this.Info = info;
        this.Config = config;
       canmove = true;
    }
    void Update () {
        // Nothing moves until StartMove has run with non-null info.
        if (canmove && Info != null)
        {
            if (Info.MoveTypeIndex == 1)
            {
                // Config is updated before NowAngle is read, so any change the update makes to the
                // angle shows in this frame's position.
                Config.UpdateEightPath();
                float x = Config.BaZiWidth * Mathf.Cos(Config.NowAngle* Mathf.Rad2Deg) + Config.BaZiDistance;
                float y = Config.BaZiWidth * Mathf.Sin(Config.NowAngle * Mathf.Rad2Deg) ;
                transform.localPosition = new Vector3( x, y, 0);
            }
            else
            {

                Config.UpdateTuoYuan();
                float x = Config.OvalWidth * Mathf.Cos(Config.NowAngle * Mathf.Rad2Deg);
                float y = Config.OvalHeight * Mathf.Sin(Config.NowAngle * Mathf.Rad2Deg);
                transform.localPosition = new Vector3(x, y , 0);
            }
        }
      
		
	}
}
