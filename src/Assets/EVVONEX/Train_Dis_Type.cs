using UnityEngine;

namespace Globe
{
    //干扰训练的类型
    public enum Train_Dis_Type
    {
        /// <summary>
        /// Numbered by position from 0, so introduce is the default; inserting a member renumbers
        /// the rest.
        /// </summary>
        introduce, //说明图

        //需要自定义显示的
        Custom_Cross,//交叉变化  

        //下面是一级二级的类型
        E,
        C,

        Number,   //数字
        Character,//苏文字母
        Graph,  //图形

        Asti_Panel //4*5的小方格
    }
}
