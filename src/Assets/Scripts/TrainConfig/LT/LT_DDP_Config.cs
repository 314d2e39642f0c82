/*
 * Spaces an hnumber-by-vnumber grid inside fixed margins. It also collects runs of equal values
 * around one cell of a row-major array, stopping at the first different cell in each direction.
 */
using System.Collections.Generic;
using UnityEngine;

//////////////////////////////////////////////////////////////
// 案例所用配置文件
// 可供游戏内和编辑器内使用
//////////////////////////////////////////////////////////////

public class LT_DDP_Config : BaseConfig
{
	public int SpWidth = 0;
	public float StartHSpace = 200;
	public float StartVSpace = 50;

	public void SetSpace(int hnumber,int vnumber, int CanvasWidth,int CanvasHeight)
	{
		
		Vertical_Numbers = vnumber;
		Horizontal_Numbers = hnumber;
		// A 1920×1080 canvas with 4×3 cells gives (1920-400)/4 = 380 and (1080-100)/3 ≈ 326.7, so
		// SpWidth is 306.
		Horizontal_Space = (CanvasWidth - StartHSpace * 2) / Horizontal_Numbers;
		Vertical_Space= (CanvasHeight - StartVSpace * 2) / Vertical_Numbers;
		Debug.Log("Horizontal_Space "+Horizontal_Space);
		Debug.Log("Vertical_Space "+Vertical_Space);
		SpWidth = (int)Vertical_Space - 20;
	}

	public List<int> FindVSame(int index,int[] arry)
	{
		// With 3 columns, index 4 is row 1, column 1.
		int i = index / Horizontal_Numbers;
		int j = index % Horizontal_Numbers;


		// The list begins with the start cell, then adds matches in higher rows, then in lower
		// rows.
		List<int> list = new List<int> ();
		list.Add (index);
		for(var t=i+1;t<Vertical_Numbers;t++)
		{
			if (!AddIfSame (t, j, arry [i * Horizontal_Numbers + j], arry, list))
				break;
		}
		for(var t=i-1;t>=0;t--)
		{
			if (!AddIfSame (t, j, arry [i * Horizontal_Numbers + j], arry, list))
				break;
		}


		return list;
	}

	public List<int> FindHSame(int index,int[] arry)
	{
		int i = index / Horizontal_Numbers;
		int j = index % Horizontal_Numbers;

		List<int> list = new List<int> ();
		list.Add (index);
        
		//遍历横向
		for(var t=j-1;t>=0;t--)
		{
			if (!AddIfSame (i , t, arry [i * Horizontal_Numbers + j], arry, list))
				break;
		}
		for(var t = j + 1; t < Horizontal_Numbers; t++)
		{
			if (!AddIfSame (i,t, arry [i * Horizontal_Numbers + j], arry, list))
				break;
		}

		return list;
	}

	/// <summary>
	/// Adds a matching cell and returns whether the scan may continue.
	/// </summary>
	private bool AddIfSame(int i,int j,int value,int[] arry,List<int> list)
	{
		if (arry [i * Horizontal_Numbers + j] == value) {
			list.Add (i * Horizontal_Numbers + j);
		}

		return arry [i * Horizontal_Numbers + j] == value;
	}



}
