/*
 * Lists the nine Train3D TS kinds, numbered 0 (TS_Line) to 8 (TS_Ball) in declared order.
 */
using UnityEngine;

namespace Globe
{
    public enum Train3D_TS_Type
    {
        TS_Line,
        TS_Number,
        TS_Frame,
        TS_Connect,//字母连接
        TS_Clock,
        TS_FZ, //找相同数字帧
        TS_FIND,//找两个方框的不同
        TS_Move,//九宫格移动随机数
        TS_Ball,//球穿孔

    }
}
