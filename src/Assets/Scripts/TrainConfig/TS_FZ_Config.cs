/*
 * Builds a four-line tracing puzzle on a texture. SetTex shuffles which of four top columns
 * connects to which bottom column. For each pair, CreateLine runs a randomized depth-first walk
 * over a 4-by-6 grid, maps the grid path to pixel points and stamps a Bezier curve through them
 * into one shared pixel buffer, where a red line crossing a blue one turns black. IsTrue checks a
 * choice against the end column of the line from start column 3. It then redraws only that line
 * through ShowAnswer, which relies on PosList still holding the path left by the last CreateLine
 * call in SetTex.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TS_FZ_Config: BaseConfig 
{
    //连线列表
    private List<Vector2> PosList = new List<Vector2>();

    /// <summary>
    /// X pixel of each of the four columns, shared by the top start points and the bottom end
    /// points; filled in SetTex.
    /// </summary>
    int[] s_e_posxarry = new int[4];
    int stepW;
    int stepH;
    UITexture maintexure;
    /// <summary>
    /// Pixel buffer for the whole texture, indexed row*width+column in SetPixels order (rows from
    /// the bottom); all drawing writes here and reaches the texture only through SetPixels and
    /// Apply.
    /// </summary>
    Color[] colorArry;
    Texture2D tex2d;
    /// <summary>
    /// Line colors are picked by end-column parity: even end columns draw red, odd ones light blue,
    /// matching the blue field CopyDotToTex tests for crossings.
    /// </summary>
    Color[] colorarry = new Color[] {Color.red, new Color(0.5f, 0.5f, 1) };

    public bool hasChoosed;

    /// <summary>
    /// Margin subtracted from the texture size before it is split into grid steps, then added back
    /// to every inner point in CreateLine.
    /// </summary>
    Vector2 startOffectPos=new Vector2(300,100);
    /// <summary>
    /// answer[i] is the bottom column that start column i leads to.
    /// </summary>
    public int[] answer=new int[4];

    public void SetTex(UITexture tex)
    {
        int[] arry = Enumerable.Range(0, 4).ToArray();
        // Sorting by fresh GUIDs shuffles 0..3, so each start column gets a distinct end column.
        answer = arry.OrderBy(x => Guid.NewGuid()).ToArray();
        hasChoosed = false;
        maintexure = tex;
        Horizontal_Numbers = 4;
        Vertical_Numbers = 6;
        for (int i = 0; i < 4; i++)
        {
            // Spreads the columns evenly between 120-pixel margins; a 840-wide texture gives 120,
            // 320, 520, 720, with the product taken before the integer division.
            s_e_posxarry[i] = 120 + i * (tex.width-240) / (Horizontal_Numbers-1);
        }
        //上一题的贴图是这里新建的，换新的之前销毁
        if (tex2d != null)
        {
            UnityEngine.Object.Destroy(tex2d);
        }
        // The buffer and texture must exist before the CreateLine calls below draw into colorArry.
        tex2d = new Texture2D(maintexure.width,maintexure.height,TextureFormat.RGBA32,true);
        colorArry = new Color[maintexure.width * maintexure.height];
        maintexure.mainTexture = tex2d;
        CreateLine(0,answer[0],colorarry[answer[0]%2]);
        CreateLine(1,answer[1],colorarry[answer[1] % 2]);
        CreateLine(2,answer[2],colorarry[answer[2] % 2]);
        CreateLine(3,answer[3],colorarry[answer[3] % 2]);

        // Stops any looping fade left running by IsTrue on the previous puzzle and restores full
        // opacity.
        TweenAlpha.Begin(tex.gameObject,1f,0f).enabled = false;
        tex.alpha = 1;

        tex2d.SetPixels(colorArry);
        tex2d.Apply();
    }
    /// <summary>
    /// 是否选择正确
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public bool IsTrue(int index)
    {
        // The correct choice is the end column of the line starting at column 3; a looping
        // 0.5-second fade starts while only that line is shown.
        hasChoosed = true;
        maintexure.alpha = 1;
        TweenAlpha.Begin(maintexure.gameObject, 0.5f, 0f).style = UITweener.Style.Loop;
        ShowAnswer();
        return index == answer[3];
    }
    /// <summary>
    /// 显示结果连线
    /// </summary>
    private void ShowAnswer()
    {
        // Clears the buffer to transparent, then redraws only the path still held in PosList, in
        // the color of the line from start column 3.
        colorArry = new Color[maintexure.width * maintexure.height];
        tex2d.SetPixels(colorArry);
        tex2d.Apply();
        LineTo(PosList,colorarry[answer[3] % 2]);
        tex2d.SetPixels(colorArry);
        tex2d.Apply();
    }
    int Linewidth = 4;
    /// <summary>
    /// 创建连线
    /// </summary>
    /// <param name="startindex"></param>
    /// <param name="endindex"></param>
    /// <param name="color"></param>
    public void CreateLine(int startindex,int endindex, Color color)
    {
        // Start sits on the first pixel row and end at y equal to the height, both at their
        // columns' x positions.
        Vector2 startPos = new Vector2(s_e_posxarry[startindex], 0);
        Vector2 endPos = new Vector2(s_e_posxarry[endindex],maintexure.height);
        PosList.Clear();
        // Walks from row 0, column startindex, to the last-row cell in column endindex; each line
        // gets a fresh visited array, so lines may share grid cells.
        GoStep(0,startindex,endindex,new byte[Horizontal_Numbers * Vertical_Numbers]);
        // These locals shadow the fields of the same name; a 840 by 700 texture gives stepW
        // (840-300)/4 = 135 and stepH (700-100)/6 = 100.
        int stepW = (maintexure.width- (int)startOffectPos.x)/ Horizontal_Numbers ;
        int stepH = (maintexure.height-(int)startOffectPos.y)/ Vertical_Numbers;
        PosList.Insert(0,startPos);
        PosList.Add(endPos);
        // One random shift per line, applied equally to every inner point; start and end keep
        // their exact column positions.
        float randx = UnityEngine.Random.Range(-150f,150f);
        float randy = UnityEngine.Random.Range(-40f, 40f);
        // Index 0 is the inserted start and the last entry is the end, so only the grid points
        // between them are converted to pixels.
        for(int i = 1; i < PosList.Count; i++)
        {
            if(i!= PosList.Count - 1)
            {
                PosList[i] = startOffectPos+new Vector2( PosList[i].x * stepW+ randx, PosList[i].y * stepH+ randy);
            }
        }

        LineTo(PosList,color);
    }
    /// <summary>
    /// 画线
    /// </summary>
    /// <param name="points"></param>
    /// <param name="color"></param>
    void LineTo(List<Vector2> points, Color color)
    {
        // t advances by 0.001 before each sample, so about a thousand positions from 0.002 to
        // roughly 1 are taken from BezierN using all points, and each gets a dot.
        float i = 0.001f; //让动画平滑度加深
        while (i <= 1)
        {
            i += 0.001f;
            Vector3 pos = BezierN.bezier_interpolation_func(i,points);
            CopyDotToTex((int)pos.x,(int)pos.y, color);
        }
    }
    /// <summary>
    /// 圆心绘制椭圆
    /// </summary>
    /// <param name="centerx"></param>
    /// <param name="centery"></param>
    /// <param name="color"></param>
    public void CopyDotToTex(int centerx ,int centery,Color color)
    {
        // Scans from center-4 up to center+3 on each axis and keeps pixels within Linewidth of the
        // center, forming a small disc.
        for (int i = centery - Linewidth; i < centery + Linewidth; i++)
        {
            for (int j = centerx - Linewidth; j < centerx + Linewidth; j++)
            {
                if(!limitPosD(new Vector2(j,i)))
                {
                    continue;
                }
                Vector2 edc = new Vector2(centerx, centery);
                Vector2 curpos = new Vector2(j, i);
                float dis = Vector2.Distance(curpos, edc);
                // Pixels already in this color are skipped, so a red or blue pixel here belongs to
                // the other-colored line and turns black as a crossing; black is never repainted,
                // and other pixels take the new color.
                if (dis<= Linewidth&&colorArry[i * maintexure.width + j] != color)
                {
                    if (colorArry[i * maintexure.width + j] == Color.red || colorArry[i * maintexure.width + j] == blue)
                    {
                        colorArry[i * maintexure.width + j] = Color.black;
                    }
                    else if (colorArry[i * maintexure.width + j] != Color.black)
                    {
                        colorArry[i * maintexure.width + j] = color;
                    }
                    
                }
                
            }
        }
    }
    Color blue = new Color(0.5f,0.5f,1f);
    /// <summary>
    /// 超过四边
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public bool limitPosD(Vector2 pos)
    {
        return pos.x >= 0 && pos.y >= 0 && pos.x < maintexure.width&& pos.y < maintexure.height;
    }
    /// <summary>
    /// Randomized depth-first search: arry marks visited cells at row*Horizontal_Numbers+column,
    /// and PosList holds the current path as (column, row).
    /// </summary>
    public void GoStep( int startverindex ,int starthorindex, int endverindex, byte[] arry)
    {
        if (starthorindex < 0 || starthorindex > Horizontal_Numbers - 1 || startverindex<0 || startverindex > Vertical_Numbers - 1 || arry[startverindex * Horizontal_Numbers + starthorindex] == 1)
        {
            return;
        }
        // While Horizontal_Numbers is 4, this is the last-row cell in column endverindex; for
        // endverindex 2 on a 4 by 6 grid, 24-2 = 22, row 5, column 2. Once it is marked, every
        // pending call returns.
        if(arry[Horizontal_Numbers* Vertical_Numbers-(4-endverindex)]==1)
        {
            return;
        }
        arry[startverindex * Horizontal_Numbers + starthorindex] = 1;
        PosList.Add(new Vector2(starthorindex,startverindex));
        int[] arry2 = Enumerable.Range(0, 8).ToArray();
        // The eight directions are tried in random order by casting shuffled 0..7 to
        // Globe.Direction.
        int[] arry3 = arry2.OrderBy(x => Guid.NewGuid()).ToArray();
        for (int i = 0; i < arry3.Length; i++)
        {

            switch ((Globe.Direction)arry3[i])
            {
                case Globe.Direction.Down:
                    GoStep( startverindex+1, starthorindex,endverindex, arry);
                    break;
                case Globe.Direction.Up:
                    GoStep(startverindex - 1, starthorindex, endverindex, arry);
                    break;
                case Globe.Direction.Left:
                    GoStep(startverindex , starthorindex-1, endverindex, arry);
                    break;
                case Globe.Direction.Right:
                    GoStep(startverindex, starthorindex+1, endverindex, arry);
                    break;
                case Globe.Direction.DownRight:
                    GoStep(startverindex + 1, starthorindex-1, endverindex, arry);
                    break;
                case Globe.Direction.DownLeft:
                     GoStep(startverindex - 1, starthorindex - 1, endverindex, arry);
                    break;
                case Globe.Direction.UpLeft:
                    GoStep(startverindex - 1, starthorindex + 1, endverindex, arry);
                    break;
                case Globe.Direction.UpRight:
                    GoStep(startverindex + 1, starthorindex+1, endverindex, arry);
                    break;
            }
        } 
        // If the target was not reached through this cell, it is dropped from the path and
        // unmarked for other branches; if it was reached, the path is kept all the way back.
        if (arry[Horizontal_Numbers * Vertical_Numbers - (4 - endverindex)] != 1)
        {
            PosList.Remove(new Vector2(starthorindex, startverindex));
            arry[startverindex * Horizontal_Numbers + starthorindex] = 0;
        }
    }
}

