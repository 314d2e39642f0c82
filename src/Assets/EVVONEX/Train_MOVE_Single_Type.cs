/*
 * Lists the single moving-memory modes: none is 999, introduce is 0, and the rest run from 1 to 3.
 */
using UnityEngine;

namespace Globe
{
    public enum Train_Move_Single_Type
    {
        none = 999,
        introduce = 0,
        MoveSingle_Dot,
        MoveSingle_Number,
        MoveSingle_Graph
    }
}
