/*
 * Hover tip for one chart image. Init stores chart and card sizes, data and label text. Each frame
 * Update maps the pointer into the chart's local space, finds the nearest data slot, and shows or
 * hides one lazily created tip only when that slot changes. Horizontal positions use
 * ChartTexture's padding constants, so they line up with the drawn bars and points. Before Init
 * there is no data and nothing shows.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RalneNex
{
    /// <summary>
    /// 图表悬浮提示：鼠标（或手指）移到条形或折线点上时，在卡片内显示「日期 指标：数值单位」。
    /// 挂在图表贴图上，横向分格与 ChartTexture 的绘图区一致（左留 PadLeft，右留 PadRight）。
    /// </summary>
    public class ChartHoverTip : MonoBehaviour
    {
        private const float TipW = 260f;
        private const float TipH = 44f;

        private Transform _card;
        private float _chartW, _chartH, _cardW, _cardH;
        private List<float> _values;
        private List<string> _dates;
        private bool _line;
        private float _dataMax;
        private string _title, _unit;
        private int _decimals;

        private GameObject _tip;
        private UILabel _tipLabel;
        private int _shown = -1;

        public void Init(Transform card, float chartW, float chartH, float cardW, float cardH, List<float> values,
            List<string> dates, bool percentLine, float dataMax, string tipTitle, string unit, int decimals)
        {
            _card = card;
            _chartW = chartW;
            _chartH = chartH;
            _cardW = cardW;
            _cardH = cardH;
            _values = values;
            _dates = dates;
            _line = percentLine;
            _dataMax = dataMax;
            _title = tipTitle;
            _unit = unit;
            _decimals = decimals;
        }

        private int Count
        {
            // The shorter list sets the count, so a missing date or value is never indexed.
            get { return _values == null || _dates == null ? 0 : Mathf.Min(_values.Count, _dates.Count); }
        }

        // 绘图区内第 i 个数据的横坐标（图表贴图的本地坐标，左上角为原点）
        private float PointX(int i)
        {
            float left = ChartTexture.PadLeft;
            float span = Mathf.Max(1f, _chartW - ChartTexture.PadRight - left);
            if (_line)
                return Count > 1 ? left + span / (Count - 1) * i : left;
            return left + span / Count * (i + 0.5f);
        }

        // 鼠标下的数据序号，不在图上时为 -1
        private int IndexUnderMouse()
        {
            int n = Count;
            Camera cam = UICamera.mainCamera;
            if (n == 0 || cam == null)
                return -1;
            // The chart's local origin is its top-left with y going down negative, so the pointer
            // is inside when 0 <= x <= width and -height <= y <= 0.
            Vector3 p = transform.InverseTransformPoint(cam.ScreenToWorldPoint(Input.mousePosition));
            if (p.x < 0f || p.x > _chartW || p.y > 0f || p.y < -_chartH)
                return -1;
            int best = -1;
            float bestDist = float.MaxValue;
            // Line points are picked within 24 units; a bar reaches half its slot, so any x over a
            // slot picks that bar.
            float reach = _line ? 24f : (_chartW - ChartTexture.PadLeft - ChartTexture.PadRight) / n * 0.5f;
            for (int i = 0; i < n; i++)
            {
                float d = Mathf.Abs(p.x - PointX(i));
                if (d <= reach && d < bestDist)
                {
                    bestDist = d;
                    best = i;
                }
            }
            return best;
        }

        void Update()
        {
            int i = IndexUnderMouse();
            // The tip is rebuilt only when the slot under the pointer changes.
            if (i == _shown)
                return;
            if (i < 0)
                HideTip();
            else
                ShowTip(i);
        }

        private void ShowTip(int i)
        {
            if (_tip == null)
            {
                // Created under the card on first show and reused afterwards.
                UITexture bg = UIFactory.Img(_card, "HoverTip", 0f, 0f, TipW, TipH, new Color(0f, 0f, 0f, 0.85f), 8);
                _tip = bg.gameObject;
                _tipLabel = UIFactory.TextVC(_tip.transform, "Label", 10f, 0f, (int)TipW - 20, (int)TipH, string.Empty, 22,
                    UIFactory.TextWhite, NGUIText.Alignment.Center, 9);
            }
            _shown = i;
            float value = _values[i];
            _tipLabel.text = _dates[i] + " " + _title + "：" + value.ToString("F" + _decimals) + _unit;

            // 提示框放在数据点上方，限制在卡片内
            Vector3 chartPos = transform.localPosition;
            // The point's height as a fraction of dataMax, clamped to 0–1, and 0 when dataMax is
            // not positive.
            float height = _dataMax > 0f ? Mathf.Clamp01(value / _dataMax) : 0f;
            float plotH = _chartH - ChartTexture.PadTop - ChartTexture.PadBottom;
            float x = chartPos.x + PointX(i) - TipW * 0.5f;
            // Measured downward from the card's top: the chart's offset plus the distance down to
            // the point, minus the tip's height and an 8-unit gap, so the tip sits just above the
            // point.
            float y = -chartPos.y + _chartH - ChartTexture.PadBottom - plotH * height - TipH - 8f;
            // Clamped into the card: with a 600-wide card, x of -30 becomes 0 and x of 400 becomes
            // 340.
            x = Mathf.Max(0f, Mathf.Min(x, _cardW - TipW));
            y = Mathf.Max(0f, Mathf.Min(y, _cardH - TipH));
            // y is negated back, because NGUI's local y grows upward.
            _tip.transform.localPosition = new Vector3(x, -y, 0f);
            _tip.SetActive(true);
        }

        public void HideTip()
        {
            _shown = -1;
            if (_tip != null)
                _tip.SetActive(false);
        }
    }
}
