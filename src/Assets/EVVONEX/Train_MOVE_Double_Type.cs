/*
 * Lists the double moving-memory modes: none is 999, introduce is 0, and the others run from 1 to
 * 3.
 */
using UnityEngine;

namespace Globe
{
    public enum Train_Move_Double_Type
    {
        none=999,
        introduce = 0,
        MoveDouble_E, //移动记忆_双重移动记忆
        MoveDouble_Text,
        MoveDouble_China
    }
}
