using UnityEngine;

namespace Globe
{
    /// <summary>
    /// Numbered by position from tr = 0, so hbq is 18 and bl 22; a member added mid-list renumbers
    /// everything after it.
    /// </summary>
    public enum TipType
    {
        //一、神经深度训练
        tr , //舒尔特方格
        move,//动起脑
        jx,  //记性训练
        pl,  //排列组合

        ts1,//数字矩阵
        ts2,//连线
        ts3,//方格图形
        ts4,//卡片配对
        ts5,//图形配对
        ts6,//校验运算
        ts7,//手指移动
        ts8,//时钟数字
        ts9,//格子行走

        rh1,//噬元兽
        rh2,//十字线图像

        lt1 ,//图形连线
        lt2,//单双线交叉
        lt3,//格子线

        //二、神经弱化训练
        hbq, //回忆圈
        ttq, //填填圈

        tj,  //添加训练版块
        at,
        bl,
    }
}
