using UnityEngine;

/// <summary>
/// 关卡里一个病毒的信息（gamevirus.xml 读出）
/// </summary>
public struct GameVirusinfo
{
    public Vector2Int size;     //大小
    public Vector2 pos;         //位置
    public VirusCamp vcamp;     //阵营
    public VirusType vtype;     //类型
}
