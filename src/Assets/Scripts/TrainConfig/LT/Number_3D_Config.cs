/*
 * Spaces an edgenum-square grid of numbers and serves a copied answer sequence by index.
 */
using UnityEngine;

//////////////////////////////////////////////////////////////
// 案例所用配置文件
// 可供游戏内和编辑器内使用
//////////////////////////////////////////////////////////////

public class Number_3D_Config : BaseConfig
{
    public int[] NumberArry;
    public int CurrentIndex;
    public int EdgeNum = 4;
    public int fontSize = 20;
    public override void Init()
    {
        EdgeNum = 4;
    }

    public void SetSpace(int edgenum, int CanvasWidth,int CanvasHeight)
    {
        EdgeNum = edgenum;
        // An 800×700 canvas with edgenum 4 gives 200 and 150, so fontSize is 75.
        Horizontal_Space = CanvasWidth / edgenum;
        Vertical_Space= (CanvasHeight-100) / edgenum;
        fontSize = (int)(Vertical_Space / 2);
        CurrentIndex = 0;
    }

    public void SetAnswerArry(int[] arry)
    {
        // Cloning keeps later changes to the caller's array out of the answers.
        NumberArry = (int[])arry.Clone();
    }

    public int GetAnswerArry()
    {
        // Returns -1 once CurrentIndex passes the end; callers advance CurrentIndex themselves.
        if(CurrentIndex<NumberArry.Length)
            return NumberArry[CurrentIndex];
        else
            return -1;
    }
}
