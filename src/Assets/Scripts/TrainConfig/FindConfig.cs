/*
 * Sizes the find grid: SetConfig stores the edge count and scales cell width, so 3 cells at 1920
 * pixels give 300.
 */
using UnityEngine;

public class FindConfig : BaseConfig
{
    public int Corrent_Index;

    public int[] proble_Arry = new int[] {0,-45,-90,-135,180,135,90,45};
    public int EdgeNum=3;
    public int EdgeWidth = 300;

    public FindConfig():base()
    {
        EdgeWidth = 300;
    }
    public void SetConfig(int edgenum)
    {
        EdgeNum = edgenum;
        EdgeWidth = Mathf.RoundToInt(900f/ edgenum* ((float)Screen.width/1920));
    }
}
