/*
 * Init sets grid spacing to 150 each way and resets ChangeIndex to 0.
 */
using UnityEngine;

//////////////////////////////////////////////////////////////
// 案例所用配置文件
// 可供游戏内和编辑器内使用
//////////////////////////////////////////////////////////////

public class MoveDoubleConfig : BaseConfig
{
	public override void Init()
	{
		Horizontal_Space = 150;
		Vertical_Space= 150;
		ChangeIndex = 0;
	}

}
