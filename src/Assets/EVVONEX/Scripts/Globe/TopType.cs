/*
 * Lists the in-game title types, with fixed values 0, 1 and 2.
 */
using UnityEngine;

namespace Globe
{
    public enum TopType //游戏里面的UI标题类型 
    {
        None = 0,
        OnlyMin = 1,
        WithName = 2
    }
}
