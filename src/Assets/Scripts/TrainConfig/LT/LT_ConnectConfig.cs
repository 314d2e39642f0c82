/*
 * Steps picture and background indices and spaces a fixed 3-by-2 grid to fit the canvas.
 */
using UnityEngine;

//////////////////////////////////////////////////////////////
// 案例所用配置文件
// 可供游戏内和编辑器内使用
//////////////////////////////////////////////////////////////

public class LT_ConnectConfig : BaseConfig
{
	public int SpWidth = 0;
   
	public int NowPictureIndex = 0;
	public int NowBgIndex = 0;

	public void NextTrain()
	{
		NowPictureIndex++;
		// Picture wraps over 10 values and background over 7, e.g. picture 9 becomes 0.
		NowPictureIndex = NowPictureIndex % 10;
		NowBgIndex++;
		NowBgIndex = NowBgIndex % 7;
	}

	public void SetSpace(int edgenum, int CanvasWidth,int CanvasHeight)
	{
		Horizontal_Numbers = 3;
		Vertical_Numbers = 2;
		// A 1000×600 canvas gives spacing 300 and 250, and sprite width 230.
		Horizontal_Space = (CanvasWidth-100) / Horizontal_Numbers;
		Vertical_Space= (CanvasHeight-100) / Vertical_Numbers;
		SpWidth = (int)Vertical_Space - 20;
	}

}
