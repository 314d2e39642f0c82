/*
 * Builds a dot-connecting exercise on two pixel canvases. Both get an EdgeNum×EdgeNum grid of
 * dots, and the left one also gets a random closed path through shuffled dots in magenta, which is
 * the target. Taps on the right canvas snap to dots and chain into segments. Each segment is
 * checked against the target and drawn in blue if it lies within a target line, or in black if it
 * does not. Target and accepted segments are both stored as merged collinear lines so coverage can
 * be compared, and full coverage fires the done callback and regenerates everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TS_Line_Config : BaseConfig
{

    /// <summary>
    /// Pixel buffers for the left and right textures, indexed row-major as y * texWidth + x; a
    /// freshly allocated array has alpha 0 everywhere, so only painted pixels are opaque.
    /// </summary>
    Color[] colorred;
    Color[] colorblue;

    /// <summary>
    /// Radius in pixels read by CopyDotToTex; Create_Dot sets it to 15 and LineTo sets it to 2
    /// before stamping, so whoever calls CopyDotToTex must set it first.
    /// </summary>
    int Linewidth = 10;

    /// <summary>
    /// Number of dots per grid side; Add_Dot_To_List divides by EdgeNum - 1, and Create_Line uses
    /// EdgeNum + 2 or EdgeNum + 3 of the EdgeNum² dots.
    /// </summary>
    public int EdgeNum = 3;

    UITexture uitexureleft;
    UITexture uitextureright;

    Texture2D tex2dred;
    Texture2D tex2dblue;

    /// <summary>
    /// Canvas width in pixels, used as the row stride of the pixel buffers, for grid spacing, and
    /// as the bound for both axes in limitPosD.
    /// </summary>
    int texWidth;

    System.Action<bool> _onClick;
    System.Action _onPictureDone;
    /// <summary>
    /// 回答过程中，触摸的点
    /// </summary>
    List<Vector2> TouchPointList = new List<Vector2>();

    /// <summary>
    /// 向左向右的线都会连接到中间点列表
    /// </summary>
    List<Vector2> PointList = new List<Vector2>();

    /// <summary>
    /// Target segments of the random path, merged by AddLine so that collinear touching pieces
    /// become one line whose startPos precedes endPos under CompareTo.
    /// </summary>
    List<Line_Info> LineList = new List<Line_Info>();
    /// <summary>
    /// Segments the user drew correctly, merged the same way, so that one target line can be
    /// matched by several joined taps.
    /// </summary>
    List<Line_Info> TouchLineList = new List<Line_Info>();

    /// <summary>
    /// 两个点之间的
    /// </summary>
    int dot_space;

    /// <summary>
    /// 生成随机画布
    /// </summary>
    public void CreateTs_LineCanvas(int edgeNum, UITexture tex1, UITexture tex2, System.Action<bool> onclick = null, System.Action picturedone = null)
    {
        // Callbacks are replaced only when supplied, which lets the regeneration call in
        // OnClickPointBlue pass the current ones back in.
        if (onclick != null)
        {
            _onClick = onclick;
        }
        if (picturedone != null)
        {
            _onPictureDone = picturedone;
        }
        uitexureleft = tex1;
        uitextureright = tex2;
        EdgeNum = edgeNum;
        int width = uitexureleft.width;
        int height = uitexureleft.height;
        // Must be set before Add_Dot_To_List, which derives the grid spacing from it.
        texWidth = width;
        //上一幅的两张贴图是这里新建的，换新的之前销毁
        if (tex2dred != null)
        {
            // Both textures are created together below, so a non-null red texture means a blue one
            // from the same earlier call exists too.
            UnityEngine.Object.Destroy(tex2dred);
            UnityEngine.Object.Destroy(tex2dblue);
        }
        tex2dred = new Texture2D(width, height, TextureFormat.RGBA32, true);
        tex2dblue = new Texture2D(width, height, TextureFormat.RGBA32, true);

        colorred = new Color[width * height];
        colorblue = new Color[width * height];
        //创建连接的节点
        //创建坐标列表
        Add_Dot_To_List();
        // The left canvas gets dots plus the target path and the right gets dots only; Create_Line
        // also refills LineList, which IsInAnswer and JustifyLine read.
        Create_Dot(new Color(1, 0, 1), colorred);
        Create_Line(new Color(1, 0, 1), colorred);
        Create_Dot(new Color(0, 0.5f, 1), colorblue);

        tex2dred.SetPixels(colorred);
        tex2dred.Apply();
        tex1.mainTexture = tex2dred;

        tex2dblue.SetPixels(colorblue);
        tex2dblue.Apply();
        tex2.mainTexture = tex2dblue;

        // Pending taps and accepted segments from the previous puzzle are dropped so they cannot
        // match the new target.
        TouchPointList.Clear();
        TouchLineList.Clear();
        // Assigning onClick replaces any earlier handler, so repeated calls do not stack
        // callbacks.
        UIEventListener.Get(tex2.gameObject).onClick = OnClickPointBlue;
    }
    /// <summary>
    /// 判断是不是交点
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    Vector2 GetDistancePos(Vector2 pos)
    {
        // Returns the first grid dot within 15 pixels of pos. The no-hit value (-1, 0) can never
        // be a dot, because leftpadding is never negative, and callers detect it through x < 0.
        for (int i = 0; i < PointList.Count; i++)
        {
            if (Vector2.Distance(pos, PointList[i]) < 15)
            {
                return PointList[i];
            }
        }
        return new Vector2(-1, 0);
    }
    /// <summary>
    /// 右侧线条点击回调
    /// </summary>
    /// <param name="obj"></param>
    public void OnClickPointBlue(GameObject obj)
    {
        // The click is read through Globe.Constans.GetMousePos and snapped to a dot; a miss
        // returns without invoking any callback.
        Vector2 pos = Globe.Constans.GetMousePos(obj, texWidth);
        Vector2 normalpos = GetDistancePos(pos);
        if (normalpos.x < 0)
            return;
        bool iscorrect = false;
        // A dot counts only if its pixel in colorblue has alpha above 0.4. A second tap must also
        // be more than 10 pixels from the pending one, so tapping the same dot twice never forms a
        // segment.
        if (Globe.Constans.GetMousePosColor(normalpos, colorblue, texWidth).a > 0.4f)
        {
            if (TouchPointList.Count > 0)
            {
                if (Vector2.Distance(TouchPointList[0], normalpos) > 10)
                {
                    TouchPointList.Add(normalpos);
                    iscorrect = true;
                }
            }
            else
            {
                TouchPointList.Add(normalpos);
                iscorrect = true;
            }
        }
        // Two points make a segment. The first point is removed so the end dot becomes the next
        // start, letting the user trace dot to dot: taps A, B, C give A–B and then B–C.
        if (TouchPointList.Count == 2)
        {
            Vector2 start = TouchPointList[0];
            Vector2 end = TouchPointList[1];
            TouchPointList.RemoveAt(0);
             bool inAnswer = IsInAnswer(start, end);
            if (_onClick != null)
            {
                // With two points the callback reports whether the segment is correct; with one
                // point it reports whether the tap registered.
                _onClick.Invoke(inAnswer);
            }
            if (inAnswer)
            {
                // A correct segment is drawn in blue, merged into TouchLineList and uploaded, and
                // then completion is checked.
                LineTo(start, end, new Color(0, 0.5f, 1), colorblue);
                AddLine(start, end, TouchLineList, "blue");
                tex2dblue.SetPixels(colorblue);
                tex2dblue.Apply();
                uitextureright.mainTexture = tex2dblue;

                if (JustifyLine())
                {
                    if (_onPictureDone != null)
                    {
                        _onPictureDone.Invoke();
                    }
                    // Regenerating rebuilds the grid, textures and target and clears both touch
                    // lists, so nothing from this round carries over.
                    CreateTs_LineCanvas(EdgeNum, uitexureleft, uitextureright, _onClick, _onPictureDone);
                }
            }
            else
            {
                // A wrong segment is drawn in black and the pending point is dropped, so the next
                // tap starts a fresh chain.
                LineTo(start, end, Color.black, colorblue);
                tex2dblue.SetPixels(colorblue);
                tex2dblue.Apply();
                uitextureright.mainTexture = tex2dblue;
                TouchPointList.Clear();
            }
        }
        else
        {
            if (_onClick != null)
            {
                _onClick.Invoke(iscorrect);
            }
        }
    }
    /// <summary>
    /// 判断线是不是在其中
    /// </summary>
    /// <param name="startpos"></param>
    /// <param name="endpos"></param>
    /// <returns></returns>
    bool IsInAnswer(Vector2 startpos, Vector2 endpos)
    {
        // Orders the endpoints by the same rule as AddLine so they can be compared with stored
        // LineList entries.
        Vector2 posstart = startpos;
        Vector2 posend = endpos;
        if (posstart.x > posend.x)
        {
            posstart = endpos;
            posend = startpos;
        }
        else if ((int)posstart.x == (int)posend.x)
        {
            if (posstart.y > posend.y)
            {
                posstart = endpos;
                posend = startpos;
            }
        }
        // Correct when some merged target line is collinear with the segment and spans it: target
        // (100,100)-(500,100) accepts (100,100)-(300,100), while target (100,100)-(300,100)
        // rejects (100,100)-(500,100).
        for (int i = 0; i < LineList.Count; i++)
        {
            Vector2 start = LineList[i].startPos;
            Vector2 end = LineList[i].endPos;
            if (isInLine(posstart, posend, start, end))
            {
                if (CompareTo(start, posstart) <= 0 && CompareTo(posend, end) <= 0)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 判断此次连线是否完成(左侧必须全部连线)
    /// </summary>
    /// <returns></returns>
    bool JustifyLine()
    {
        // An empty target never counts as complete.
        if (LineList.Count == 0)
            return false;
        // Each target line must lie inside a single collinear user line; because AddLine merges
        // user segments, covering a long target line in several taps still matches.
        for (int i = 0; i < LineList.Count; i++)
        {
            Vector2 start = LineList[i].startPos;
            Vector2 end = LineList[i].endPos;
            bool connected = false;
            for (int j = 0; j < TouchLineList.Count; j++)
            {
                Vector2 startj = TouchLineList[j].startPos;
                Vector2 endj = TouchLineList[j].endPos;
                if (isInLine(start, end, startj, endj))
                {
                    if (CompareTo(startj, start) <= 0 && CompareTo(end, endj) <= 0)
                    {
                        connected = true;
                        break;
                    }
                }
            }
            if (!connected)//如有一条没连接
                return false;
        }
        return true;
    }

    /// <summary>
    /// 点点可以交互的
    /// </summary>
    public void Add_Dot_To_List()
    {
        PointList.Clear();
        // With Screen.width 1920, texWidth 600 and EdgeNum 3, the padding is 100, mid_width is 400
        // and the spacing is 200, giving dots at 100, 300 and 500 on each axis.
        int leftpadding = Mathf.RoundToInt(100 * Screen.width / 1920f);//距离最左侧的长度
        int mid_width = texWidth - leftpadding * 2;
        int dot_space = mid_width / (EdgeNum - 1);
        this.dot_space = dot_space;
        for (int l = 0; l < EdgeNum; l++)
        {
            for (int r = 0; r < EdgeNum; r++)
            {
                // Row l sets y and column r sets x, so dot (r, l) sits at index l * EdgeNum + r;
                // the y spacing also comes from the width, which makes the grid square.
                PointList.Add(new Vector2(leftpadding + r * dot_space, leftpadding + l * dot_space));
            }
        }
    }

    /// <summary>
    /// 头部的点
    /// </summary>
    public void Create_Dot(Color color, Color[] colorarry)
    {
        // Dots are stamped with radius 15, thicker than the radius-2 lines drawn by LineTo.
        Linewidth = 15;
        for (int i = 0; i < EdgeNum; i++)
        {
            for (int j = 0; j < EdgeNum; j++)
            {
                // Index j * EdgeNum + i walks the grid column by column, painting all EdgeNum²
                // dots.
                CopyDotToTex((int)PointList[j * EdgeNum + i].x, (int)PointList[j * EdgeNum + i].y, color, colorarry);
            }
        }
    }

    /// <summary>
    /// 生成线的随机路径
    /// </summary>
    public void Create_Line(Color color,Color[] colorarry)
    {
        int[] linearry = Enumerable.Range(0, EdgeNum * EdgeNum).ToArray();
        // Sorting by fresh GUIDs gives a random permutation of dot indices, so no dot repeats
        // within the path.
        int[] randomlinearry = linearry.OrderBy(x => Guid.NewGuid()).ToArray();
        // The integer Random.Range excludes its upper bound, so the path has EdgeNum + 2 or
        // EdgeNum + 3 vertices; with EdgeNum 3 that is 5 or 6 of the 9 dots.
        int linenumber = UnityEngine.Random.Range(EdgeNum + 2, EdgeNum + 4);
        Vector2 startpos = PointList[randomlinearry[0]];
        Vector2 pos = startpos;
        LineList.Clear();
        // Draws linenumber - 1 segments through consecutive shuffled dots, then a closing segment
        // back to the start, for linenumber segments before merging.
        for (int i = 0; i < linenumber - 1; i++)
        {
            LineTo(pos, PointList[randomlinearry[i + 1]], color, colorarry);
            AddLine(pos, PointList[randomlinearry[i + 1]], LineList, "red");
            pos = PointList[randomlinearry[i + 1]];
        }
        LineTo(pos, startpos, color, colorarry);
        AddLine(pos, startpos, LineList, "red");
    }

    /// <summary>
    /// True when both segments lie on one infinite line. fenmu is the cross product of the two
    /// directions, and zero means they are parallel; fenzi is the cross product of the offset with
    /// dir2, and zero means start1 is on segment 2's line. Overlap is not tested here, callers
    /// check it with CompareTo, and the zero tests have no tolerance.
    /// </summary>
    bool isInLine(Vector2 start1, Vector2 end1, Vector2 start2, Vector2 end2)
    {
        Vector2 dir1 = end1 - start1;
        Vector2 dir2 = end2 - start2;
        Vector2 disPos = start2 - start1;

        float fenzi = disPos.x * dir2.y - dir2.x * disPos.y;
        float fenmu = (dir1.x * dir2.y - dir2.x * dir1.y);

        return (fenzi == 0 && fenmu == 0);
    }

    /// <summary>
    /// Normalises the segment so startPos precedes endPos, then merges it with each collinear entry
    /// that overlaps or touches it and stores the union as one entry. With (100,100)-(300,100)
    /// stored, adding (300,100)-(500,100) yields (100,100)-(500,100); a collinear
    /// (500,100)-(700,100) would stay separate from (100,100)-(300,100).
    /// </summary>
    private void AddLine(Vector2 startpos, Vector2 endpos, List<Line_Info> list,string name)
    {
        Line_Info lineinfo = new Line_Info(startpos, endpos);

        if (startpos.x > endpos.x)
            lineinfo = new Line_Info(endpos, startpos);
        else if ((int)startpos.x == (int)endpos.x)
        {
            if (startpos.y > endpos.y)
                lineinfo = new Line_Info(endpos, startpos);
        }
        if (list.Count == 0)
            list.Add(lineinfo);
        else
        {
            List<Line_Info> tempList = new List<Line_Info>();
            for (int i = 0; i < list.Count; i++)
            {

                if (isInLine(lineinfo.startPos, lineinfo.endPos, list[i].startPos, list[i].endPos))
                {
                    // The first test catches a new segment that starts at or before an existing
                    // end and reaches past it; the second catches an existing segment that
                    // contains the new end. Together they cover any overlap or shared endpoint.
                    if (CompareTo(lineinfo.startPos, list[i].endPos) <= 0 && CompareTo(lineinfo.endPos, list[i].endPos) >=0)
                    {
                        tempList.Add(list[i]);
                    }
                    else if (CompareTo(list[i].startPos, lineinfo.endPos) <= 0 && CompareTo(list[i].endPos, lineinfo.endPos) >= 0)
                    {
                        tempList.Add(list[i]);
                    }
                }
            }
            // Each matched entry widens lineinfo to the union of both extents and is removed by
            // reference, so overlapping collinear pieces collapse into one entry.
            for (int i = 0; i < tempList.Count; i++)
            {
                Vector2 startpos1 = CompareTo(lineinfo.startPos, tempList[i].startPos) < 0 ? lineinfo.startPos : tempList[i].startPos;
                Vector2 endpos1 = CompareTo(lineinfo.endPos, tempList[i].endPos) > 0 ? lineinfo.endPos : tempList[i].endPos;
                lineinfo.startPos = startpos1;
                lineinfo.endPos = endpos1;
                Debug.Log("remove list cout before:" + list.Count);
                list.Remove(tempList[i]);
                Debug.Log("remove list cout after:" + list.Count);
            }
            list.Add(lineinfo);
        }
        string log = string.Empty;
        for (int i = 0; i < list.Count; i++)
        {
            log += list[i].Log();
            log += " ";
        }
    }
    /// <summary>
    /// Orders points by x and then y, using truncated integers for equality: (100,300) against
    /// (100,500) gives -1, and matching integer parts give 0.
    /// </summary>
    int CompareTo(Vector2 a, Vector2 b)
    {
        if (a.x > b.x)
            return 1;
        if ((int)a.x == (int)b.x)
        {
            if (a.y > b.y)
                return 1;
            else if ((int)a.y == (int)b.y)
                return 0;
        }
        return -1;
    }

    /// <summary>
    /// 画线方法
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <param name="color"></param>
    private void LineTo(Vector2 start, Vector2 end, Color color,Color[] colorarry)
    {
        // Steps one unit along the normalised direction and stamps a radius-2 disc after each
        // step, stopping within 1 pixel of end on both axes or after 5000 steps. The start pixel
        // itself is not stamped. From (100,100) to (300,100) takes 199 steps, and start equal to
        // end draws nothing.
        int index = 0;
        Linewidth = 2;
        Vector2 startpos = new Vector2(start.x, start.y);
        Vector2 	direction = (end - start).normalized;
        while (Mathf.Abs(startpos.x - end.x) > 1 || Mathf.Abs(startpos.y - end.y) > 1)
        {
            if (index++ > 5000)
            {
                Debug.Log("has pass crash index");
                return;
            }
            startpos.x += direction.x;
            startpos.y += direction.y;
            CopyDotToTex((int)startpos.x, (int)startpos.y, color, colorarry);
        }
    }

    /*--------------------------------------------------------------------*/
    //填色函数
    public void CopyDotToTex(int centerx, int centery, Color color,Color[] colorarry)
    {
        //计算color区域
        for (int i = centery - Linewidth; i < centery + Linewidth; i++)
        {
            // Scans the square from center - Linewidth to center + Linewidth - 1 and paints only
            // pixels within Linewidth of the center, skipping positions off the canvas so edge
            // dots do not wrap into neighbouring rows.
            for (int j = centerx - Linewidth; j < centerx + Linewidth; j++)
            {
                if (!limitPosD(new Vector2(j,i))) continue;
                Vector2 outCenterPos = new Vector2(centerx,centery);
                Vector2 aroundPos = new Vector2(j, i);
                float dis = Vector2.Distance(aroundPos, outCenterPos);
                if (dis <= Linewidth)
                {
                    // Row-major y * texWidth + x matches SetPixels, whose rows run upward from the
                    // bottom, so y grows upward on screen.
                    colorarry[i * texWidth + j] = color;
                }
            }
        }
    }
    /*--------------------------------------------------------------------*/

    public bool limitPosD(Vector2 pos)
    {
        // Accepts only positions whose coordinates both lie in 0..texWidth - 1.
        if (pos.x < 0)
            return false;
        if (pos.y < 0)
            return false;
        if (pos.x >= texWidth)
            return false;
        if (pos.y >= texWidth)
            return false;
        return true;
    }

}
/// <summary>
/// Segment record with public endpoints, which AddLine rewrites in place when merging.
/// </summary>
public class Line_Info
{
    public Vector2 startPos;
    public Vector2 endPos;
    public Line_Info(Vector2 start, Vector2 end)
    {
        startPos = start;
        endPos = end;
    }

    public string Log()
    {
        return startPos +":"+endPos;
    }
}
