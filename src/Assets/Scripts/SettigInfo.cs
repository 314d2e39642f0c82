/*
 * Holds visual and movement settings with defaults and maps them to and from normalized 0..1
 * slider positions. Each Get*Value method turns a slider position into its field's range and
 * stores it. The matching GetSlider* method inverts that same range to place a slider from the
 * stored value.
 */
using UnityEngine;

public class SettigInfo {

    public float Big;//大小
    public float Speed;//速度
    public float Bright;//亮度
    public float MaxMoveSize;//最大移动范围
    public float MinMoveSize;//最小移动范围

    public Color FogColor;//雾化颜色
    public Color BgColor;//背景颜色

    public float MoveTagBig;//移动轨迹

    public int EyeRangeIndex;//视线范围
     public int MoveDirectIndex;//移动方向
     public int MoveTypeIndex;//移动方式

   /// <summary>
   /// Default values; for example, the default Speed of 5 places its slider at (5-0.1)/9.9 ≈ 0.495.
   /// </summary>
   public SettigInfo()
    {
       Big = 1;
       Speed = 5;
       Bright = 1;
       MaxMoveSize = 10;
       MinMoveSize = 0.2f;
       FogColor = Color.black;
       BgColor = Color.white;
       MoveDirectIndex = 0;
       MoveTypeIndex = 0;
       EyeRangeIndex = 0;
       MoveTagBig = 1;
    }
   ///slider值转换值范围
   public float SliderConvertValue(float min, float max, float slidervalue)
   {
       return slidervalue * (max - min) + min;
   }
    //各种值范围计算,通过slider滑动条滑动值获取值范围
   public float GetBigValue(float slidervalue)
   {
       return Big = SliderConvertValue(0.1f, 15f, slidervalue);
   }
   public float GetSpeedValue(float slidervalue)
   {
       return Speed = SliderConvertValue(0.1f,10, slidervalue);
   }
   public float GetBrightValue(float slidervalue)
   {
       return Bright = SliderConvertValue(0.1f,1, slidervalue);
   }
   public float GetMaxMoveSizeValue(float slidervalue)
   {
       return MaxMoveSize = SliderConvertValue(0.1f,15f, slidervalue);
   }
   /// <summary>
   /// Min and max move sizes share the 0.1..15 range but are set independently; nothing here keeps
   /// min at or below max.
   /// </summary>
   public float GetMinMoveSizeValue(float slidervalue)
   {
       return MinMoveSize = SliderConvertValue(0.1f,15f, slidervalue);
   }
   public float GetMoveTagSizeValue(float slidervalue)
   {
       return MoveTagBig = SliderConvertValue(0.1f,10f, slidervalue);
   }
    ////计算slider初始化值
   public float ValueConvertSlider(float min, float max, float value)
   {
       return (value - min) / (max - min);
   }
     //根据Big计算slider初始化
   public float GetSliderBigValue()
   {
       return ValueConvertSlider(0.1f, 15f, Big);
   }
   //根据Speed计算slider初始化
   public float GetSliderSpeedValue()
   {
       return ValueConvertSlider(0.1f, 10f, Speed);
   }
   //根据Bright计算slider初始化
   public float GetSliderBrightValue()
   {
       return ValueConvertSlider(0.1f, 1f, Bright);
   }
   //根据MaxMove计算slider初始化
   public float GetSliderMaxMoveValue()
   {
       return ValueConvertSlider(0.1f, 15f, MaxMoveSize);
   }
   //根据MinMove计算slider初始化
   public float GetSliderMinMoveValue()
   {
       return ValueConvertSlider(0.1f, 15f, MinMoveSize);
   }
   //根据MoveTagBig计算slider初始化
   public float GetSliderMoveTagBigValue()
   {
       return ValueConvertSlider(0.1f, 10f, MoveTagBig);
   }
}
