/*
 * Holds the 3D training settings panel's values (levels, frame size index, fusion size indices,
 * auto mode); Init zeroes them all and the constructor calls it.
 */
using UnityEngine;

public class threeDsettingInfo
{
    public float Ts_Linelevelvalue;
    public float Ts_Numberlevelvalue;

    public int Ts_FrameSizeIndex;
    public float Ts_Connectlevelvalue;

    public int RH_PointIndex;
    public int RH_GraphIndex;

    public bool isauto;

    public threeDsettingInfo()
    {
        Init();
    }

    public void Init()
    {
        Ts_Linelevelvalue = 0;
        Ts_Numberlevelvalue = 0;
        Ts_FrameSizeIndex = 0;
        Ts_Connectlevelvalue = 0;
        RH_PointIndex = 0;
        RH_GraphIndex = 0;
        isauto = false;
    }
}
