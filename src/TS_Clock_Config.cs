/*
 * Turns a stored time into hand angles and accepts a typed "H:M" answer within two units of it.
 */
using System;
using UnityEngine;

public class TS_Clock_Config : WeakClockConfig
{
	public void ClockToAngle(int hour, int minute)
	{
		this._hourValue = hour;
		this._minuteValue = minute;
		// The minute hand turns 6 degrees per minute. The hour hand lags by a part of 30 degrees.
		// For 3:30, MinuteAngle is -90 and HourAngle is -90 + 90 - 15 = -15.
		this.MinuteAngle = -minute * 6;
		float hourFraction = Mathf.Abs(this.MinuteAngle / 360f);
		this.MinuteAngle += 90;
		this.HourAngle = -hour * 30 + 90 - (int)(30f * hourFraction);
	}

	public bool JugeInput(string input)
	{
		int hour = 0;
		int minute = 0;
		string[] parts = input.Split(new char[]
		{
			':'
		});
		// Input with no colon or with extra colons is rejected before parsing.
		if (parts.Length != 2)
		{
			return false;
		}
		if (!int.TryParse(parts[0], out hour) || !int.TryParse(parts[1], out minute))
		{
			return false;
		}
		string typed = hour.ToString() + ":" + minute.ToString();
		string expected = string.Format("{0:D2}", this._hourValue) + ":" + string.Format("{0:D2}", this._minuteValue);
		UnityEngine.Debug.Log(" " + typed + " " + expected);
		// Each field may differ by at most 2, with no wrap: 11:59 against 12:00 fails on the hour.
		// typed and expected are only logged.
		return Mathf.Abs(hour - this._hourValue) < 3 && Mathf.Abs(minute - this._minuteValue) < 3;
	}

	public int _hourValue;

	public int _minuteValue;
}
