/*
 * Lists the three Train3D LT kinds, numbered 0 to 2 in declared order.
 */
using UnityEngine;

namespace Globe
{
    public enum Train3D_LT_Type
    {
        LT_Connect,
        LT_DDP,
        LT_PingTu,

    }
}
