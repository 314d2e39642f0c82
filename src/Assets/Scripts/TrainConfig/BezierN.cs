using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// N 阶贝塞尔曲线
/// </summary>
public static class BezierN
{
    /// <summary>
    /// 控制点 points 决定的曲线上 t (0..1) 处的点
    /// </summary>
    public static Vector2 bezier_interpolation_func(float t, List<Vector2> points)
    {
        // Repeated lerping on a copy leaves the caller's list unchanged. One point returns itself,
        // and an empty list gives zero.
        Vector2[] p = points.ToArray();
        for (int n = p.Length - 1; n > 0; n--)
        {
            for (int i = 0; i < n; i++)
                p[i] = p[i] * (1 - t) + p[i + 1] * t;
        }
        return p.Length > 0 ? p[0] : Vector2.zero;
    }
}
