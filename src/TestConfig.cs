/*
 * Holds four parallel 13-entry tables. Three of them can be returned as ratios to their first
 * entry.
 */
using UnityEngine;

public class TestConfig : BaseConfig
{
	public float[] GetSizeFactRate()
	{
		// Each entry is divided by entry 0, so the first ratio is always 1. For example, 62/76
		// gives about 0.816.
		float[] rates = new float[this.sizefactArry.Length];
		for (int i = 0; i < this.sizefactArry.Length; i++)
		{
			rates[i] = this.sizefactArry[i] / this.sizefactArry[0];
		}
		return rates;
	}

	public float[] GetVertical_SpaceRate()
	{
		// For the spacing table, 299/381 gives about 0.785. An empty table returns an empty array.
		float[] rates = new float[this.Vertical_SpaceArry.Length];
		for (int i = 0; i < this.Vertical_SpaceArry.Length; i++)
		{
			rates[i] = this.Vertical_SpaceArry[i] / this.Vertical_SpaceArry[0];
		}
		return rates;
	}

	public float[] GetHortral_SpaceRate()
	{
		float[] rates = new float[this.Hortral_SpaceArry.Length];
		for (int i = 0; i < this.Hortral_SpaceArry.Length; i++)
		{
			rates[i] = this.Hortral_SpaceArry[i] / this.Hortral_SpaceArry[0];
		}
		return rates;
	}

	public float[] sizefactArry = new float[]
	{
		76f,
		62f,
		48f,
		38f,
		31f,
		26f,
		21f,
		17f,
		14f,
		11f,
		9f,
		8f,
		7f
	};

	public int[] NumArry = new int[]
	{
		1,
		2,
		2,
		3,
		3,
		4,
		4,
		5,
		6,
		7,
		8,
		8,
		9
	};

	public float[] Vertical_SpaceArry = new float[]
	{
		381f,
		299f,
		255f,
		229f,
		210f,
		203f,
		195f,
		193f,
		189f,
		188f,
		187f,
		186f,
		185f
	};

	/// <summary>
	/// The first three entries are equal, so their horizontal ratios are all 1.
	/// </summary>
	public float[] Hortral_SpaceArry = new float[]
	{
		534f,
		534f,
		534f,
		357f,
		357f,
		279f,
		279f,
		243f,
		210f,
		193f,
		179f,
		179f,
		175f
	};
}
