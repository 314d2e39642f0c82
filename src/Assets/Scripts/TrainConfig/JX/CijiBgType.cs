//空间频率刺激的背景类型（与设置面板“刺激类型”的顺序一致）
public enum CijiBgType
{
    /// <summary>
    /// JX_Config casts _CijiType straight to this enum, so inserting a member shifts every later
    /// type.
    /// </summary>
    Stripe,     //条纹
    Screw,      //扩散圆环
    Spin,       //旋转
}
