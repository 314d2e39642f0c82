/*
 * Holds four selection indices, a 0.3 default speed fraction, and fog and background colors.
 */
using UnityEngine;
using PathologicalGames;
public class WeakSettingInfo
{
    public int LevelIndex;
    public int PaintTypeIndex;
    public int BgTypeIndex;
    public int RotationSpeedIndex;

    public float SpeedFraqSpeed = 0.3f;
    public Color FogColor = Color.black;
    public Color BgColor = Color.white;
}
