using System;
using UnityEngine;

public class TS_Clock_Config : WeakClockConfig
{
	public void ClockToAngle(int hour, int minute)
	{
		this._hourValue = hour;
		this._minuteValue = minute;
		this.MinuteAngle = -minute * 6;
		float num = Mathf.Abs((float)this.MinuteAngle / 360f);
		this.MinuteAngle += 90;
		this.HourAngle = -hour * 30 + 90 - (int)(30f * num);
	}

	public bool JugeInput(string input)
	{
		int num = 0;
		int num2 = 0;
		string[] array = input.Split(new char[]
		{
			':'
		});
		if (array.Length != 2)
		{
			return false;
		}
		if (!int.TryParse(array[0], out num) || !int.TryParse(array[1], out num2))
		{
			return false;
		}
		string text = num.ToString() + ":" + num2.ToString();
		string text2 = string.Format("{0:D2}", this._hourValue) + ":" + string.Format("{0:D2}", this._minuteValue);
		UnityEngine.Debug.Log(" " + text + " " + text2);
		return Mathf.Abs(num - this._hourValue) < 3 && Mathf.Abs(num2 - this._minuteValue) < 3;
	}

	public int _hourValue;

	public int _minuteValue;
}
