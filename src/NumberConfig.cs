/*
 * Turns an edge count into layout sizes, a cell total and a bit pattern, then reports whether a
 * cell at a row and column gets the 0 or 1 colour. Call SetConfig before GetColorIndex, because
 * GetColorIndex reads EdgeNum and edgeGriddle.
 */
using System;
using UnityEngine;

public class NumberConfig : BaseConfig
{
	public void SetConfig(int edgenum)
	{
		// This is 512/edgenum scaled by screen width over 1920. For example, edgenum 4 on a
		// 1920-wide screen gives 128.
		this.EdgeWidth = Mathf.RoundToInt(512f / edgenum * Screen.width / 1920f);
		this.LabelSize = 240 / edgenum;
		this.EdgeNum = edgenum;
		this.AllNum = 0;
		// Each row but the last adds 2*(edgenum + i); the last adds edgenum + i - 1. So edgenum 4
		// gives 8 + 10 + 12 + 6 = 36.
		for (int i = 0; i < edgenum; i++)
		{
			if (i != edgenum - 1)
			{
				this.AllNum += (edgenum + i) * 2;
			}
			else
			{
				this.AllNum += edgenum + i - 1;
			}
		}
		// An edge count other than 4, 5 or 6 leaves edgeGriddle as it was.
		if (edgenum == 6)
		{
			this.edgeGriddle = Convert.ToByte("10101", 2);
		}
		else if (edgenum == 4)
		{
			this.edgeGriddle = Convert.ToByte("101", 2);
		}
		else if (edgenum == 5)
		{
			this.edgeGriddle = Convert.ToByte("10101111", 2);
		}
		this.nowValue = 1;
	}

	public int GetColorIndex(int vetialIndex, int hortialIndex)
	{
		// For even EdgeNum, odd rows take bit hortialIndex of edgeGriddle and even rows take its
		// inverse. Here >> binds tighter than ^.
		if (this.EdgeNum % 2 == 0)
		{
			if (vetialIndex % 2 == 0)
			{
				return (1 ^ this.edgeGriddle >> hortialIndex) & 1;
			}
			return this.edgeGriddle >> hortialIndex & 1;
		}
		else
		{
			if (vetialIndex % 2 == 0)
			{
				int result;
				if (hortialIndex > vetialIndex && hortialIndex % 2 == 1 && hortialIndex < this.EdgeNum + vetialIndex)
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
				return result;
			}
			if (hortialIndex == vetialIndex + 1)
			{
				return 0;
			}
			return this.edgeGriddle >> hortialIndex & 1;
		}
	}

	public int AllNum;

	public int EdgeNum = 4;

	public int LabelSize = 1;

	public int EdgeWidth = 100;

	public int nowValue = 1;

	public float Rotation_Speed = 30f;

	public float NowAngle;

	public int edgeGriddle;
}
