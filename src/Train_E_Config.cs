/*
 * Sets a grid size from a range type and returns that range's string values. AllNumber gives the
 * cell count.
 */
using UnityEngine;

public class Train_E_Config : BaseConfig
{
	public int AllNumber()
	{
		// This is 16 after Range_4_0_4_3 and 35 after any other type, until SetRangeType has set
		// the numbers.
		return this.Horizontal_Numbers * this.Vertical_Numbers;
	}

	public string[] SetRangeType(Train_E_Config.RangeType type)
	{
		this.rangeType = type;
		// Any value other than Range_4_0_4_3 takes the 7 by 5 grid and the five-entry array.
		if (type == Train_E_Config.RangeType.Range_4_0_4_3)
		{
			this.Horizontal_Numbers = 4;
			this.Vertical_Numbers = 4;
			return this.arry4_0_4_3;
		}
		this.Horizontal_Numbers = 7;
		this.Vertical_Numbers = 5;
		return this.arry4_4_4_8;
	}

	public string[] arry4_0_4_3 = new string[]
	{
		"0.1",
		"0.12",
		"0.15",
		"0.2"
	};

	public string[] arry4_4_4_8 = new string[]
	{
		"0.25",
		"0.3",
		"0.4",
		"0.5",
		"0.6"
	};

	public float Vertical_DampFac = 0.15f;

	public float Horizontal_DampFac = 1f;

	public int textindex;

	public Train_E_Config.RangeType rangeType;

	public enum RangeType
	{
		Range_4_0_4_3,
		Range_4_4_4_8
	}
}
