/*
 * Picks a random clock for a time-reading task, storing both hand angles and a width scaled to the
 * screen.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class WeakClockConfig : BaseConfig
{
    /// <summary>
    /// 分针旋转角度
    /// </summary>
    public int MinuteAngle;
    /// <summary>
    /// 时针旋转角度
    /// </summary>
    public int HourAngle;

    public bool canClickEnusure;

    public int Width; 
    /// <summary>
    /// 随机时间
    /// </summary>
    public void SetRandomClock()
    {
        // Scales 452 reference pixels by Screen.width / 1920, giving 301 at width 1280; both
        // angles are whole degrees from 0 to 359.
        Width = Mathf.RoundToInt(452 * Screen.width / 1920f);
        MinuteAngle = UnityEngine.Random.Range(0, 360);
        HourAngle = Random.Range(0, 360);
        canClickEnusure = true;
    }
}
