using UnityEngine;

/// <summary>
/// 七巧板一块板的信息（sevenboard.xml 读出）
/// </summary>
public class sevenboardinfo
{
    public string spname;       //图片名
    public Vector2Int size;     //半宽、半高
    public Vector2 pos;         //目标位置
    public Vector2 startpos;    //开始位置
}
