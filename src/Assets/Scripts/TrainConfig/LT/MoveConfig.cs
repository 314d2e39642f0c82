/*
 * Holds the angle state of a target moving on an ellipse or figure-eight path. UpdateTuoYuan
 * advances the angle continuously. UpdateEightPath sweeps it between limits, flipping BaZiDistance
 * and IsDirection at each end. Rest must be called first because both read the stored settings.
 */
using UnityEngine;

//////////////////////////////////////////////////////////////
// 案例所用配置文件
// 可供游戏内和编辑器内使用
//////////////////////////////////////////////////////////////

public class MoveConfig : BaseConfig
{
    public float NowAngle = 0;
    public int OvalWidth;
	public int OvalHeight;
	public int BaZiWidth = 64;
	public int BaZiDistance = -64;

	public float speedscale = 0.1f;

	public bool IsDirection = true;

	private SettigInfo settinginfo;

	//0代表是shunshize
	//min 1代表往左顺时针，max代往右逆时针 （0.60）-》（-0.36）（-0.36）-》（0.6）

	public void SetOvalSize (int w, int h)
	{
		OvalWidth = w;
		OvalHeight = h;

	}

	public void Rest (SettigInfo info)
	{
		settinginfo = info;
		UpdateBaziInfo (info.MoveDirectIndex);
	}

	/// <summary>
	/// Direction 0 gives offset -64, IsDirection false and angle 0; direction 1 gives +64, true and
	/// a small start angle.
	/// </summary>
	public void UpdateBaziInfo (int direction)
	{
		BaZiDistance = direction == 0 ? -64 : 64;
		IsDirection = direction == 1;
		NowAngle = direction == 0 ? 0 : 0.05483113556460464f;
    }

	//正常的椭圆 0是顺
	//1是正方向
	public void UpdateTuoYuan ()
	{
		int index = settinginfo.MoveDirectIndex == 0 ? -1 : 1;
		// With Speed 10 and deltaTime 0.02 the angle moves 0.0002 per frame, decreasing for
		// direction 0.
		NowAngle += (Time.deltaTime / 100) * settinginfo.Speed * speedscale * index;



	}

	//左右开弓 顾名思义，从右边往左边，再从左边往右边
	public void UpdateEightPath ()
	{

		//0是左右开弓，1是顺时针 从0-》540，然后从-180-》360
		if (settinginfo.MoveDirectIndex == 0) {
			//从右往左
			if (IsDirection) {
				// Each limit compares the angle scaled twice by 57.29578f; reaching one resets the
				// angle, flips the offset sign and reverses direction.
				if (NowAngle * 57.29578f * 57.29578f >= -180) {
					NowAngle -= (Time.deltaTime / 100) * settinginfo.Speed * speedscale;
				} else {
					NowAngle = 0;
					BaZiDistance *= -1;
					IsDirection = false;
				}
			}
			else {
				if(NowAngle * 57.29578f * 57.29578f <= 360)
				{
					NowAngle += (Time.deltaTime / 100) * settinginfo.Speed * speedscale;
				}else {
					NowAngle = 0.05483113556460464f;
					IsDirection = true;
					BaZiDistance *= -1;
				}
			}
		}

		else {
			if(IsDirection)
			{
				if(NowAngle * 57.29578f * 57.29578f <= 540)
				{
					NowAngle += (Time.deltaTime / 100) * settinginfo.Speed * speedscale;
				}else {
					NowAngle = 0;
					BaZiDistance *= -1;
					IsDirection = false;
				}
			}
			else {
				if(NowAngle * 57.29578f * 57.29578f >= -360)
				{
					NowAngle -= (Time.deltaTime / 100) * settinginfo.Speed * speedscale;
				}else {
					NowAngle = 0.05483113556460464f;
					IsDirection = true;
					BaZiDistance *= -1;
				}
			}
		}
	}

}
