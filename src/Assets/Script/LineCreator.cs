using UnityEngine;

/// <summary>
/// 穿针引线棋盘上的画线组件（GameOneLineConfig 取到后没有再用）
/// </summary>
public class LineCreator : MonoBehaviour
{
}
