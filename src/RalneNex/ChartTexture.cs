/*
 * Renders a list of floats into a new Unity texture as a line chart or a bar chart drawn over a
 * simple axis grid. Both public entry points follow the same steps. They fill a transparent Color
 * buffer, draw the axes and quarter gridlines, scale the values against a maximum, plot the series
 * and upload the buffer with SetPixels. Because SetPixels lays rows out bottom to top, y grows
 * upward from the bottom edge. Every pixel write goes through a bounds-checked setter, so shapes
 * that cross the texture edge are clipped.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RalneNex
{
    public static class ChartTexture
    {
        /// <summary>
        /// Margins in pixels around the plot area. PadLeft is the x of the y axis, and PadBottom is
        /// the y of the x axis, counted up from the bottom edge.
        /// </summary>
        public const int PadLeft = 48;
        public const int PadRight = 16;
        public const int PadTop = 16;

        public const int PadBottom = 28;

        public static Texture2D Line(List<float> values, int w, int h, Color line, Color grid, float forcedMax)
        {
            var buf = NewBuffer(w, h);
            DrawGrid(buf, w, h, grid);
            // A positive forcedMax fixes the vertical scale. Zero or a negative value falls back
            // to NiceMax. Values above the max are clamped to the top of the plot.
            var max = forcedMax > 0f ? forcedMax : NiceMax(values);
            DrawSeries(buf, w, h, values, max, line, false);
            return Apply(buf, w, h);
        }

        public static Texture2D Bar(List<float> values, int w, int h, Color bar, Color grid, float forcedMax)
        {
            var buf = NewBuffer(w, h);
            DrawGrid(buf, w, h, grid);
            var max = forcedMax > 0f ? forcedMax : NiceMax(values);
            DrawSeries(buf, w, h, values, max, bar, true);
            return Apply(buf, w, h);
        }

        /// <summary>
        /// Every pixel starts as white with zero alpha, so anything not drawn stays transparent.
        /// </summary>
        static Color[] NewBuffer(int w, int h)
        {
            var buf = new Color[w * h];
            var clear = new Color(1f, 1f, 1f, 0f);
            for (var i = 0; i < buf.Length; i++) buf[i] = clear;
            return buf;
        }

        /// <summary>
        /// Each call allocates a new texture with no mipmaps, clamped at the edges and bilinearly
        /// filtered.
        /// </summary>
        static Texture2D Apply(Color[] buf, int w, int h)
        {
            var tex = new Texture2D(w, h, TextureFormat.ARGB32, false);
            tex.wrapMode = TextureWrapMode.Clamp;
            tex.filterMode = FilterMode.Bilinear;
            tex.SetPixels(buf);
            tex.Apply();
            return tex;
        }

        /// <summary>
        /// Returns the largest value plus 20% headroom, so a largest value of 50 gives 60. The
        /// running max starts at 0, which means negative values are ignored. A null list, an empty
        /// list or one with no positive value yields 1, so the divisions in DrawSeries never divide
        /// by zero.
        /// </summary>
        public static float NiceMax(List<float> values)
        {
            var max = 0f;
            if (values != null)
                for (var i = 0; i < values.Count; i++)
                    if (values[i] > max) max = values[i];
            return max <= 0f ? 1f : max * 1.2f;
        }

        /// <summary>
        /// Draws the y axis at x = PadLeft and the x axis at y = PadBottom. It then draws four
        /// horizontal lines at quarters of the plot height, at 45% of the grid alpha, and the
        /// fourth one lands on top. For example, h = 200 gives bottom 28 and top 184, and integer
        /// division puts the lines at 67, 106, 145 and 184.
        /// </summary>
        static void DrawGrid(Color[] buf, int w, int h, Color grid)
        {
            var left = ChartTexture.PadLeft;
            var right = w - ChartTexture.PadRight;
            var top = h - ChartTexture.PadTop;
            var bottom = ChartTexture.PadBottom;

            for (var y = bottom; y <= top; y++) Set(buf, w, h, left, y, grid);
            for (var x = left; x <= right; x++) Set(buf, w, h, x, bottom, grid);

            for (var i = 1; i <= 4; i++)
            {
                var y = bottom + (top - bottom) * i / 4;
                // Starts at left + 1 so the fainter line does not overwrite the solid y-axis
                // pixel.
                for (var x = left + 1; x <= right; x++)
                    Set(buf, w, h, x, y, new Color(grid.r, grid.g, grid.b, grid.a * 0.45f));
            }
        }

        static void DrawSeries(Color[] buf, int w, int h, List<float> values, float max, Color color, bool asBar)
        {
            if (values == null || values.Count == 0) return;
            var left = ChartTexture.PadLeft;
            var right = w - ChartTexture.PadRight;
            var top = h - ChartTexture.PadTop;
            var bottom = ChartTexture.PadBottom;
            float plotW = right - left;
            float plotH = top - bottom;
            var count = values.Count;

            if (asBar)
            {
                // The plot width is split into count equal slots, and each bar is centred in its
                // slot at 62% of the slot width but never under 2 pixels. For example, w = 400
                // gives plotW 336; with 4 values, slot = 84, barW ≈ 52.1 and the first bar is
                // centred at x = 90.
                var slot = plotW / count;
                var barW = Mathf.Max(2f, slot * 0.62f);
                for (var i = 0; i < count; i++)
                {
                    var t = Mathf.Clamp01(values[i] / max);
                    var cx = left + slot * (i + 0.5f);
                    // The 1-pixel minimum keeps zero or negative values visible as a stub on the
                    // axis.
                    var barH = Mathf.Max(1f, plotH * t);
                    FillRect(buf, w, h, cx - barW * 0.5f, bottom, barW, barH, color);
                }
                return;
            }

            // The first point sits on the y axis and the last one at x = right. A single value
            // gets step 0, so it is drawn as a lone disc on the y axis with no segment.
            var step = count > 1 ? plotW / (count - 1) : 0f;
            var prev = Vector2.zero;
            for (var i = 0; i < count; i++)
            {
                var t = Mathf.Clamp01(values[i] / max);
                var pt = new Vector2(left + step * i, bottom + plotH * t);
                if (i > 0) DrawLine(buf, w, h, prev, pt, color, 2);
                DrawDisc(buf, w, h, pt, 3f, color);
                prev = pt;
            }
        }

        /// <summary>
        /// Rounds both edges and subtracts 1, so the filled pixels cover the range from x up to but
        /// not including x + rw, and likewise in y. A rectangle narrower than about half a pixel
        /// can round to an empty range and draw nothing.
        /// </summary>
        static void FillRect(Color[] buf, int w, int h, float x, float y, float rw, float rh, Color c)
        {
            var x0 = Mathf.RoundToInt(x);
            var x1 = Mathf.RoundToInt(x + rw) - 1;
            var y0 = Mathf.RoundToInt(y);
            var y1 = Mathf.RoundToInt(y + rh) - 1;
            for (var py = y0; py <= y1; py++)
                for (var px = x0; px <= x1; px++)
                    Set(buf, w, h, px, py, c);
        }

        /// <summary>
        /// The radius is rounded up, and every integer offset inside it is filled. Radius 1 from a
        /// thickness of 2 gives a 5-pixel plus shape, and radius 3 gives a 29-pixel disc.
        /// </summary>
        static void DrawDisc(Color[] buf, int w, int h, Vector2 center, float radius, Color c)
        {
            var cx = Mathf.RoundToInt(center.x);
            var cy = Mathf.RoundToInt(center.y);
            var r = Mathf.CeilToInt(radius);
            for (var dy = -r; dy <= r; dy++)
            {
                for (var dx = -r; dx <= r; dx++)
                {
                    if (dx * dx + dy * dy <= r * r)
                        Set(buf, w, h, cx + dx, cy + dy, c);
                }
            }
        }

        /// <summary>
        /// Samples the segment about once per pixel of length, at least once, including both
        /// endpoints. A thickness of 1 or less plots single pixels. A thicker line stamps a disc of
        /// radius thickness/2 at every sample.
        /// </summary>
        static void DrawLine(Color[] buf, int w, int h, Vector2 a, Vector2 b, Color c, int thickness)
        {
            var dist = Vector2.Distance(a, b);
            var steps = Mathf.Max(1, Mathf.CeilToInt(dist));
            if (thickness <= 1)
            {
                for (var s = 0; s <= steps; s++)
                {
                    var p = Vector2.Lerp(a, b, s / (float)steps);
                    Set(buf, w, h, Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y), c);
                }
                return;
            }

            var half = thickness * 0.5f;
            for (var s = 0; s <= steps; s++)
            {
                var p = Vector2.Lerp(a, b, s / (float)steps);
                DrawDisc(buf, w, h, p, half, c);
            }
        }

        /// <summary>
        /// Drops any coordinate outside the texture instead of throwing. Row y starts at index y *
        /// w.
        /// </summary>
        static void Set(Color[] buf, int w, int h, int x, int y, Color c)
        {
            if (x < 0 || y < 0 || x >= w || y >= h) return;
            buf[y * w + x] = c;
        }
    }
}
