/*
 * Lists the two Train3D RH kinds: RH_Point is 0 and RH_Graph is 1.
 */
using UnityEngine;

namespace Globe
{
    public enum Train3D_RH_Type
    {
        RH_Point,
        RH_Graph

    }
}
