/*
 * Records a tile's grid column, row and colour index. ColorIndex stays -1 until SetInfo is called.
 */
using UnityEngine;

public class ClearStarItem : MonoBehaviour
{
    public int PosX = 0;
    public int PosY = 0;
    public int ColorIndex = -1;
    public void SetInfo(int px,int py, int id)
    {
        this.PosX = px;
        this.PosY = py;
        this.ColorIndex = id;
    }
}
