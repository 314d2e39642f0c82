/*
 * Builds a scrollable training-report panel from a TrainReport handed in as the panel payload. The
 * panel shows a header, a subject-info card and an overview card, a module summary table with
 * merged cells, three trend charts, and an editable conclusion. Layout runs top-down on a shared
 * vertical cursor _y that each Build step reads and then advances, so the steps must run in the
 * order OnBuild calls them. Saving the conclusion runs a TrainReportApi coroutine guarded by
 * _saving. Exporting asks for a folder, renders the content offscreen with a temporary camera into
 * a PNG, then restores the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RalneNex
{
    /// <summary>报告详情面板：汇总表 + 正确率/训练时长/完成率趋势图 + 结论编辑保存 + 报告图片导出。</summary>
    public class ReportDetailView : CodePanel
    {
        // ---------- 状态 ----------
        private TrainReport _report;
        /// <summary>
        /// Filled by UIFactory.Scroll's out parameter; every card below is parented here. The
        /// export code relies on its parent being the clip panel and its grandparent being the
        /// scroll root.
        /// </summary>
        private Transform _body;          // 可滚动内容容器
        private UIInput _conclusionInput;
        /// <summary>
        /// Counter behind N(); it only ever grows, so every generated widget name is distinct
        /// within this panel.
        /// </summary>
        private int _nameSeq;
        /// <summary>
        /// Set while a conclusion save request is in flight, so repeated clicks are ignored until a
        /// callback clears it.
        /// </summary>
        private bool _saving;
        /// <summary>
        /// Set from the moment a folder is picked until the export coroutine finishes, so a second
        /// export cannot start meanwhile.
        /// </summary>
        private bool _exporting;
        /// <summary>
        /// Both buttons are kept so the export can hide them while it captures the image and show
        /// them again afterwards.
        /// </summary>
        private GameObject _btnSaveConclusion;
        private GameObject _btnBackList;
        /// <summary>
        /// PlayerPrefs key under which the last chosen export folder is remembered between
        /// sessions.
        /// </summary>
        private const string LastExportDirKey = "bratetor_report_export_dir";

        /// <summary>
        /// Running top coordinate inside _body. Each Build step places its card at _y, then adds
        /// the card height plus a gap. It starts 16 px below the top of the scroll content.
        /// </summary>
        private float _y = 16f;

        public ReportDetailView() { }

        /// <summary>
        /// The report becomes the panel payload, which OnBuild reads back by casting.
        /// </summary>
        public static ReportDetailView Open(CodePanel opener, TrainReport report)
        {
            return Open<ReportDetailView>(opener, report);
        }

        /// <summary>
        /// Produces names such as "k12" by appending the incremented counter to the prefix.
        /// </summary>
        private string N(string prefix) { _nameSeq++; return prefix + _nameSeq; }
        /// <summary>
        /// TableHeadH is reused beyond tables: as the card title height, the button height, and the
        /// caption offset inside overview cells.
        /// </summary>
        private const float TableHeadH = 56f;
        private const float TableRowH = 62f;
        // ==================================================================
        // 构建
        // ==================================================================
        protected override void OnBuild()
        {
            // A missing or wrongly typed payload yields null. In that case only the header and an
            // error label are shown, and the method returns before building anything else.
            _report = payload as TrainReport;
            BuildHeader("训练报告", _report != null ? "报告编号：" + _report.reportNo : "");
            if (_report == null)
            {
                UIFactory.TextVC(_screen, "err", 60f, 200f, 800, 60, "报告数据为空", 32,
                    UIFactory.TextWhite, NGUIText.Alignment.Left, 2);
                return;
            }

            // Content width is capped at 1860 and centred. For example, _w = 1920 gives inner =
            // 1860 and leftX = 30, while _w = 2400 keeps inner = 1860 and gives leftX = 270.
            float inner = Mathf.Min(_w - 60f, 1860f);
            float leftX = (_w - inner) * 0.5f;

            // 页头"输出报告"按钮
            UIFactory.Btn(_screen, "ExportBtn", _w - 218f, 20f, 188f, 48f, "输出报告",
                UIFactory.BtnBlue, Color.white, 26, OnExportReport, 4);

            // Narrows the header subtitle so it does not run under the export button. For example,
            // _w = 1920 gives a width of 1920 − 218 − 20 − 580 = 1102, never less than 120.
            Transform sub = _screen.Find("HeaderSub");
            if (sub != null)
            {
                UILabel subLbl = sub.GetComponent<UILabel>();
                if (subLbl != null)
                {
                    int subW = Mathf.RoundToInt(Mathf.Max(120f, _w - 218f - 20f - 580f));
                    subLbl.SetDimensions(subW, 88);
                }
            }

            // 可滚动内容区
            float sTop = 100f;
            // The scroll area starts 100 px down and leaves a 24 px bottom margin.
            float sH = _h - sTop - 24f;
            UIScrollView sv = UIFactory.Scroll(_screen, "ReportScroll", leftX, sTop, inner, sH,
                _depth + 5, out _body);

            float cPad = 20f;
            // Cards are inset 20 px on each side. With inner = 1860, every Build step therefore
            // receives a width of 1820 and an x offset of 20.
            float cInner = inner - cPad * 2f;

            // The order matters, because each call advances _y for the next one.
            BuildTitle(cInner, cPad);
            BuildCards(cInner, cPad);
            BuildSummary(cInner, cPad);
            BuildCharts(cInner, cPad);
            BuildConclusion(cInner, cPad);

            // Bounds are recalculated only after all content exists, so the scroll extent covers
            // the full report and starts at the top.
            if (sv != null) { sv.InvalidateBounds(); sv.ResetPosition(); }
        }

        // ---------- 顶部：大标题 + 右侧信息 ----------
        private void BuildTitle(float inner, float pad)
        {
            UIFactory.Text(_body, N("title"), pad, _y, (int)(inner * 0.58f), 60,
                "视功能训练治疗软件-训练报告", 44, UIFactory.TextWhite,
                NGUIText.Alignment.Left, 2);

            // The three right-aligned info lines share a 480 px column flush with the card's right
            // edge, stacked 34 px apart.
            float rX = pad + inner - 480f;
            UIFactory.TextVC(_body, N("r1"), rX, _y, 480, 34, "报告编号：" + _report.reportNo, 26,
                UIFactory.TextDim, NGUIText.Alignment.Right, 2);
            UIFactory.TextVC(_body, N("r2"), rX, _y + 34f, 480, 34, "生成日期：" + _report.createDate, 26,
                UIFactory.TextDim, NGUIText.Alignment.Right, 2);
            UIFactory.TextVC(_body, N("r3"), rX, _y + 68f, 480, 34, "训练周期：" + _report.PeriodText, 26,
                UIFactory.TextDim, NGUIText.Alignment.Right, 2);
            // 118 px covers the 102 px of stacked info lines plus spacing.
            _y += 118f;
        }

        // ---------- 基本信息 + 概览卡片 ----------
        private void BuildCards(float inner, float pad)
        {
            float gap = 20f;
            // The left card takes at least 460 px or 34% of the width. For inner = 1820 that is
            // 618.8, leaving rightW = 1820 − 618.8 − 20 = 1181.2 for the overview card.
            float leftW = Mathf.Max(460f, inner * 0.34f);
            float rightW = inner - leftW - gap;
            float cardH = 300f;

            // 基本信息
            UILabel lbl1;
            Transform infoCard = UIFactory.Card(_body, N("infoCard"), pad, _y, leftW, cardH, "受训者信息",
                TableHeadH, 2, out lbl1);
            float iPad = 24f;
            // The info card is split into two equal columns after 24 px padding on each side; the
            // second column starts 12 px past the first.
            float colLeft = (leftW - 48f) * 0.5f;
            float col2X = iPad + colLeft + 12f;
            float colRight = (leftW - 48f) * 0.5f;

            float iy = 66f;
            InfoPair(infoCard, iPad, iy, colLeft, "姓名", _report.userName); iy += 42f;
            InfoPair(infoCard, iPad, iy, colLeft, "性别", _report.gender); iy += 42f;
            InfoPair(infoCard, iPad, iy, colLeft, "出生日期", _report.birthday); iy += 42f;
            InfoPair(infoCard, iPad, iy, colLeft, "手机号", _report.phone);

            float iy2 = 66f;
            InfoPair(infoCard, col2X, iy2, colRight, "职业", _report.job); iy2 += 42f;
            // The multi-line pairs are 76 px tall, so the cursor advances 84 px instead of the
            // usual 42.
            InfoPairMulti(infoCard, col2X, iy2, colRight, "眼部病史", _report.eyeHistory);
            iy2 += 84f;
            InfoPairMulti(infoCard, col2X, iy2, colRight, "备注", _report.remark);

            // 概览
            UILabel lblO;
            Transform overviewCard = UIFactory.Card(_body, N("overviewCard"),
                pad + leftW + gap, _y, rightW, cardH, "周期训练概览",
                TableHeadH, 2, out lblO);

            // The overview has three cells in the first row. The second row's two cells start at
            // 0.5 and 1.5 cell widths, so they sit centred under the gaps of the row above.
            float cellW = rightW / 3f;
            float cellY = 80f;
            OverviewCell(overviewCard, 0f, cellY, cellW, "总训练次数", _report.totalCount.ToString() + " 次");
            OverviewCell(overviewCard, cellW, cellY, cellW, "总训练时长", FormatMinutes(_report.totalMinutes));
            OverviewCell(overviewCard, cellW * 2f, cellY, cellW, "已完成次数",
                _report.finishedCount.ToString() + " 次");
            OverviewCell(overviewCard, cellW * 0.5f, cellY + 104f, cellW, "平均每日训练时长", FormatMinutes(_report.avgDailyMinutes));
            OverviewCell(overviewCard, cellW * 1.5f, cellY + 104f, cellW, "综合完成率", _report.completionRate.ToString("0.0") + " %");

            _y += cardH + 24f;
        }

        /// <summary>
        /// Draws a dim 110 px key label and a value label beside it. A null or empty value shows a
        /// dash, and the value width never drops below 60 px.
        /// </summary>
        private void InfoPair(Transform parent, float x, float y, float w, string key, string value)
        {
            UIFactory.TextVC(parent, N("k"), x, y, 110, 38, key, 26, UIFactory.TextDim,
                NGUIText.Alignment.Left, 4);
            UIFactory.TextVC(parent, N("v"), x + 110f, y, (int)Mathf.Max(60f, w - 110f), 38,
                string.IsNullOrEmpty(value) ? "—" : value, 26, UIFactory.TextWhite,
                NGUIText.Alignment.Left, 4);
        }
        /// <summary>
        /// Same as InfoPair, but the value uses a non-vertically-centred Text that is 76 px tall,
        /// leaving room for two lines.
        /// </summary>
        private void InfoPairMulti(Transform parent, float x, float y, float w, string key, string value)
        {
            UIFactory.TextVC(parent, N("k"), x, y, 110, 38, key, 26, UIFactory.TextDim,
                NGUIText.Alignment.Left, 4);
            UIFactory.Text(parent, N("v"), x + 110f, y, (int)Mathf.Max(60f, w - 110f), 76,
                string.IsNullOrEmpty(value) ? "—" : value, 26, UIFactory.TextWhite,
                NGUIText.Alignment.Left, 4);
        }

        /// <summary>
        /// Draws a translucent box 16 px narrower than the cell, with the large value on top and
        /// the caption TableHeadH px below it.
        /// </summary>
        private void OverviewCell(Transform parent, float x, float y, float w, string caption, string value)
        {
            // 白色弱底格
            UIFactory.Img(parent, N("cell"), x + 8f, y - 6f, w - 16f, 92f,
                new Color(1f, 1f, 1f, 0.05f), 3);

            // 大数值
            UIFactory.TextVC(parent, N("v"), x + 16f, y, (int)w - 32, 56, value, 36, UIFactory.TextWhite,
                NGUIText.Alignment.Center, 4);
            // 小字说明
            UIFactory.TextVC(parent, N("c"), x + 16f, y + TableHeadH, (int)w - 32, 34, caption, 24,
                UIFactory.TextDim, NGUIText.Alignment.Center, 4);
        }

        /// <summary>
        /// Values of 60 or more switch to hours with one decimal: 90 gives "1.5 小时", while 45 gives
        /// "45.0 分钟".
        /// </summary>
        private string FormatMinutes(float minutes)
        {
            if (minutes >= 60f)
                return (minutes / 60f).ToString("0.0") + " 小时";
            return minutes.ToString("0.0") + " 分钟";
        }

        // =================================================================
        // 表格列参数（单位：像素）
        // -----------------------------------------------------------------
        // 列次序：模块 | 日期 | 次数 | 正确率 | 平均反应时 | 完成率 | 趋势
        // 首列相对卡片左边缘 20px 起排（见 BuildSummary）
        // =================================================================
        private static readonly string[] ColTitle = { "训练模块", "日期", "次数", "正确率", "平均反应时", "完成率", "趋势" };
        /// <summary>
        /// The widths are parallel to ColTitle and sum to 1340 px. With the 20 px offset, the
        /// columns start at x = 20, 320, 540, 660, 820, 1020 and 1180.
        /// </summary>
        private static readonly float[] ColWidth = {
            300f,
            220f,
            120f,
            160f,
            200f,
            160f,
            180f
        };

        // ---------- 训练模块汇总 ----------
        private void BuildSummary(float inner, float pad)
        {
            // A null row list is treated as empty. The table still reserves one row's height for
            // the placeholder text.
            List<ReportRow> rows = _report.rows;
            int rowCount = rows != null ? rows.Count : 0;
            int rowAreaRows = Mathf.Max(1, rowCount);

            // 标题区 + 表头 + 数据行
            float tableH = 116f + rowAreaRows * TableRowH;
            // 表格下方三行说明文字
            float cardH = tableH + 108f;

            UILabel lbl1;
            Transform card = UIFactory.Card(_body, N("sumCard"), pad, _y, inner, cardH, "训练模块汇总",
                TableHeadH, 2, out lbl1);

            // 各列左边缘坐标（相对卡片内部）
            float[] colX = new float[ColTitle.Length];
            // Column left edges are accumulated from the widths, starting 20 px inside the card.
            float accW = 20f;
            for (int i = 0; i < ColTitle.Length; i++)
            {
                colX[i] = accW;
                accW += ColWidth[i];
            }

            // ---------- 表头 ----------
            float hY = 60f;
            // The header band spans the whole card width, even though the columns themselves
            // occupy only 1360 px of it.
            UIFactory.Img(card, N("thead"), 0f, hY, inner, TableHeadH,
                new Color(1f, 1f, 1f, 0.13f), 3);

            for (int i = 0; i < ColTitle.Length; i++)
            {
                // Module and date headers are left-aligned; every numeric and trend column is
                // centred.
                NGUIText.Alignment a = (i >= 2) ? NGUIText.Alignment.Center : NGUIText.Alignment.Left;
                UIFactory.TextVC(card, N("th"), colX[i] + 12f, hY, (int)ColWidth[i] - 24, (int)TableHeadH,
                    ColTitle[i], 26, UIFactory.TextWhite, a, 4);
            }

            // ---------- 数据行区（模块单元格按需合并） ----------
            if (rowCount == 0)
            {
                // The placeholder occupies the first data row, directly under the header.
                float emptyY = hY + TableHeadH;
                UIFactory.TextVC(card, N("norow"), 20f, emptyY, (int)inner - 40, (int)TableRowH,
                    "所选周期内暂无训练记录", 28, UIFactory.TextDim, NGUIText.Alignment.Center,
                    4);
                UIFactory.Img(card, N("norowbg"), 0f, emptyY, inner, TableRowH,
                    new Color(1f, 1f, 1f, 0.03f), 3);
            }
            else
            {
                // Data rows start immediately below the header, at y = 60 + 56 = 116.
                DrawSummaryRows(card, colX, rows, hY + TableHeadH);
            }

            // ---------- 说明（表格下方） ----------
            UIFactory.Text(card, N("hint1"), 20f, tableH + 10f, (int)inner - 40, 34,
                "· 按每次训练记录展开。", 24, UIFactory.TextDim, NGUIText.Alignment.Left,
                4);
            // The three note lines sit 10, 44 and 76 px below the table, inside the 108 px added
            // to cardH.
            UIFactory.Text(card, N("hint2"), 20f, tableH + 44f, (int)inner - 40, 34,
                "· 趋势依据同一模块内多次训练的正确率、平均反应时、完成率变化综合判断。", 24,
                UIFactory.TextDim, NGUIText.Alignment.Left, 4);
            UIFactory.Text(card, N("hint3"), 20f, tableH + 76f, (int)inner - 40, 30,
                "· 平均反应时单位为秒(s)，正确率、完成率为百分比。", 24, UIFactory.TextDim,
                NGUIText.Alignment.Left, 4);

            _y += cardH + 24f;
        }

        /// <summary>
        /// Rows that are adjacent and share the same module are drawn as one block: the module name
        /// is centred across the group's height, and the trend cell is merged again within the
        /// group wherever consecutive trends match. For example, with rows A/提升, A/提升, B/下滑, the
        /// first block spans rows 0–1 (124 px tall) with one merged trend cell, and row 2 forms its
        /// own block. Matching modules that are not adjacent form separate blocks, so rows are
        /// expected to arrive already grouped.
        /// </summary>
        private void DrawSummaryRows(Transform card, float[] colX, List<ReportRow> rows, float top)
        {
            int i = 0;
            while (i < rows.Count)
            {
                // 当前模块连续 i..j 同值
                int j = i;
                while (j + 1 < rows.Count && rows[j + 1].module == rows[i].module) j++;
                float topM = top + i * TableRowH;
                float hM = (j - i + 1) * TableRowH;

                // 模块列块底色 + 模块名（跨行垂直居中）
                UIFactory.Img(card, N("mcell"), colX[0], topM, ColWidth[0], hM,
                    new Color(1f, 1f, 1f, 0.07f), 3);
                UIFactory.TextVC(card, N("mtext"), colX[0] + 12f, topM, (int)ColWidth[0] - 24, (int)hM,
                    rows[i].module, 26, UIFactory.TextWhite, NGUIText.Alignment.Left,
                    4);

                // 趋势列在模块内按相同值合并
                int k = i;
                // Inner run over k..m uses the same scheme as the module grouping, but never
                // crosses the module boundary j.
                while (k <= j)
                {
                    int m = k;
                    while (m + 1 <= j && rows[m + 1].trend == rows[k].trend) m++;
                    float topT = top + k * TableRowH;
                    float hT = (m - k + 1) * TableRowH;
                    Color tc = TrendColor(rows[k].trend);
                    UIFactory.Img(card, N("tcell"), colX[6], topT, ColWidth[6], hT,
                        new Color(1f, 1f, 1f, 0.04f), 3);
                    // Trend text uses the full column width with no padding, unlike Cell, which
                    // trims 8 px on each side.
                    UIFactory.TextVC(card, N("ttext"), colX[6], topT, (int)ColWidth[6], (int)hT,
                        rows[k].trend, 26, tc, NGUIText.Alignment.Center, 4);
                    k = m + 1;
                }

                // 数据单元格（模块列、趋势列不在此输出）
                for (int r = i; r <= j; r++)
                {
                    ReportRow row = rows[r];
                    float rTop = top + r * TableRowH;
                    // Thin separators are drawn only between rows of the same group; the group's
                    // outer edge gets the stronger line drawn below.
                    if (r > i)
                        UIFactory.Img(card, N("rsep"), colX[0], rTop, TotalWidth(), 1f,
                            new Color(1f, 1f, 1f, 0.08f), 3);
                    Cell(card, colX[1], ColWidth[1], rTop, TableRowH, row.date, NGUIText.Alignment.Center, UIFactory.TextWhite);
                    Cell(card, colX[2], ColWidth[2], rTop, TableRowH, row.count.ToString(), NGUIText.Alignment.Center, UIFactory.TextWhite);
                    Cell(card, colX[3], ColWidth[3], rTop, TableRowH, row.accuracy.ToString("0.0") + "%", NGUIText.Alignment.Center, UIFactory.TextWhite);
                    Cell(card, colX[4], ColWidth[4], rTop, TableRowH, row.reaction.ToString("0.00") + " 秒", NGUIText.Alignment.Center, UIFactory.TextWhite);
                    Cell(card, colX[5], ColWidth[5], rTop, TableRowH, row.completion.ToString("0.0") + "%", NGUIText.Alignment.Center, UIFactory.TextWhite);
                }

                // 模块组分隔线（压在底边）
                UIFactory.Img(card, N("gsep"), colX[0], topM + hM - 1f, TotalWidth(), 1f,
                    new Color(1f, 1f, 1f, 0.16f), 3);
                // Resumes right after the current module run, so each row is visited exactly once.
                i = j + 1;
            }
        }

        /// <summary>
        /// Recomputed on each call from ColWidth; with the current widths it returns 1340.
        /// </summary>
        private float TotalWidth()
        {
            float s = 0f;
            for (int i = 0; i < ColWidth.Length; i++) s += ColWidth[i];
            return s;
        }

        private void Cell(Transform card, float x, float w, float y, float h, string text,
            NGUIText.Alignment align, Color color)
        {
            UIFactory.TextVC(card, N("cell"), x + 8f, y, (int)w - 16, (int)h, text, 26, color,
                align, 4);
        }

        /// <summary>
        /// Exact string matches for the known trend labels. Anything else, including null, falls
        /// back to the dim text colour.
        /// </summary>
        private Color TrendColor(string trend)
        {
            if (trend == "稳定提升") return new Color(0.35f, 1f, 0.55f);
            if (trend == "提升") return new Color(0.45f, 0.95f, 0.60f);
            if (trend == "需巩固") return new Color(1f, 0.72f, 0.35f);
            if (trend == "下滑") return new Color(1f, 0.45f, 0.40f);
            if (trend == "波动") return new Color(1f, 0.85f, 0.45f);
            return UIFactory.TextDim;
        }

        // ---------- 折线图 ----------
        private void BuildCharts(float inner, float pad)
        {
            float gap = 20f;
            // Three equal cards with two 20 px gaps between them. For inner = 1820 each card is
            // 593.3 px wide, and the chart image inside is 553.3 px wide and 250 px tall.
            float w = (inner - gap * 2f) / 3f;
            float ch = 400f;
            float cw = w - 40f;
            float chh = 250f;

            BuildChartCard(pad, w, ch, cw, chh, "正确率趋势", _report.accuracySeries,
                new Color(0.35f, 0.75f, 1f), true, "正确率", "%");
            BuildChartCard(pad + w + gap, w, ch, cw, chh, "训练时长(分钟)", _report.durationSeries,
                new Color(0.3f, 0.85f, 0.62f), false, "训练时长", " 分钟");
            BuildChartCard(pad + (w + gap) * 2f, w, ch, cw, chh, "完成率趋势", _report.completionSeries,
                new Color(1f, 0.72f, 0.3f), true, "完成率", "%");
            _y += ch + 24f;
        }

        private void BuildChartCard(float x, float w, float h, float cw, float chh, string title,
            List<float> values, Color color, bool percent, string tipTitle, string unit)
        {
            UILabel lbl;
            Transform card = UIFactory.Card(_body, N("chartCard"), x, _y, w, h, title, TableHeadH,
                2, out lbl);
            // Percentage series are drawn as lines against a fixed 100 ceiling. Duration is drawn
            // as bars, with 0 passed as the last argument.
            Texture2D tex = percent
                ? ChartTexture.Line(values, Mathf.RoundToInt(cw), Mathf.RoundToInt(chh), color,
                    UIFactory.CardLine, 100f)
                : ChartTexture.Bar(values, Mathf.RoundToInt(cw), Mathf.RoundToInt(chh), color,
                    UIFactory.CardLine, 0f);
            Own(tex);

            UITexture chart = UIFactory.Img(card, N("chart"), 20f, TableHeadH + 10f, cw, chh,
                tex, Color.white, 4);

            // 悬浮 toolTip：手指/鼠标移动到条形或折线点上显示对应值
            GameObject chartGo = chart.gameObject;
            // The same top value goes to the hover tip and to the top axis label. It is 100 for
            // percentages, otherwise ChartTexture.NiceMax of the values.
            float dataMax = percent ? 100f : ChartTexture.NiceMax(values);
            ChartHoverTip tip = chartGo.AddComponent<ChartHoverTip>();
            tip.Init(card, cw, chh, w, h, values, _report.chartDates, percent, dataMax, tipTitle, unit, 1);

            // The bottom axis label sits 30 px above the chart image's lower edge.
            float yLabelY = TableHeadH + 10f + chh - 30f;
            if (percent)
            {
                UIFactory.Text(card, N("max"), 22f, TableHeadH + 12f, 90, 28, "100%",
                    20, UIFactory.TextDim, NGUIText.Alignment.Left, 5);
                UIFactory.Text(card, N("min"), 22f, yLabelY, 90, 28, "0%",
                    20, UIFactory.TextDim, NGUIText.Alignment.Left, 5);
            }
            else
            {
                UIFactory.Text(card, N("max"), 22f, TableHeadH + 12f, 120, 28, dataMax.ToString("0.#"),
                    20, UIFactory.TextDim, NGUIText.Alignment.Left, 5);
                UIFactory.Text(card, N("min"), 22f, yLabelY, 120, 28, "0",
                    20, UIFactory.TextDim, NGUIText.Alignment.Left, 5);
            }

            // X 轴日期：数量较多时智能抽样，避免重叠
            BuildAxisLabels(card, 20f, TableHeadH + 10f + chh, cw, values, percent);

            // 日期范围指示（中文）
            string rangeText = "训练日期：" + ChartRangeText(values);
            UIFactory.TextVC(card, N("range"), 20f, TableHeadH + 10f + chh + 32f, (int)cw, 30, rangeText,
                22, UIFactory.TextDim, NGUIText.Alignment.Left, 5);
        }

        /// <summary>
        /// Places date ticks under a chart using the same horizontal margins as ChartTexture. Line
        /// points are spaced span/(n−1) apart starting at the left edge, while bars sit at the
        /// centre of n equal slots. Only as many labels as fit at about 84 px each are drawn, every
        /// step-th date, with the final date added when there is room.
        /// </summary>
        private void BuildAxisLabels(Transform card, float chartX, float chartTop, float chartW,
            List<float> values, bool asLine)
        {
            if (values == null || values.Count == 0) return;
            if (_report == null || _report.chartDates == null || _report.chartDates.Count == 0) return;

            // Values and dates may differ in length; only the common prefix gets labels.
            int n = Mathf.Min(values.Count, _report.chartDates.Count);
            if (n <= 0) return;

            // 须与 ChartTexture 的 Line/Bar 绘图区一致（chartW-64 -> 绘图区对齐）
            float left = chartX + ChartTexture.PadLeft;   // 折线图留白
            float right = chartX + chartW - ChartTexture.PadRight;
            float span = Mathf.Max(1f, right - left);
            float slot = span / n;                 // 每格宽（条形图用）
            // With a single value the point spacing is 0, so a line chart puts its one label at
            // the left edge.
            float pointSpace = n > 1 ? span / (n - 1) : 0f;   // 折线点间距
            // 相邻刻度理论间距（折线图=点间距，其余=格间距）
            float theoSpace = asLine ? pointSpace : slot;

            float baseY = chartTop + 2f;
            const float labelW = 66f;
            const float labelH = 22f;

            // 可放置的最大刻度数（按刻度间距与单格 ~84px 估算）
            int maxThatFit = Mathf.Max(2, Mathf.FloorToInt((span + 24f) / (labelW + 18f)));

            // Spreads the labels over the range. For example, span = 500 gives maxThatFit =
            // floor(524 / 84) = 6; with n = 20, step = ceil(19 / 5) = 4, so indices 0, 4, 8, 12
            // and 16 are drawn.
            int step = n <= maxThatFit ? 1 : Mathf.CeilToInt((float)(n - 1) / (maxThatFit - 1));

            int lastDrawn = -1;
            for (int i = 0; i < n; i += step)
            {
                float cx = asLine ? (left + pointSpace * i) : (left + slot * (i + 0.5f));
                DrawAxisLabel(card, cx, baseY, labelW, labelH, _report.chartDates[i]);
                lastDrawn = i;
            }

            // 末点兜底：与上一刻度理论间距不足时不补，避免盖住上一个日期
            int last = n - 1;
            // Continuing that example as a line chart: pointSpace ≈ 26.3, so (19 − 16) × 26.3 ≈ 79
            // ≥ 62 and the last date (index 19) is added. A gap smaller than TableRowH px is
            // skipped.
            if (lastDrawn >= 0 && lastDrawn < last
                && (last - lastDrawn) * theoSpace >= TableRowH)
            {
                float cx = asLine ? (left + pointSpace * last) : (left + slot * (last + 0.5f));
                DrawAxisLabel(card, cx, baseY, labelW, labelH, _report.chartDates[last]);
            }
        }

        private void DrawAxisLabel(Transform card, float centerX, float y, float w, float h, string date)
        {
            UIFactory.TextVC(card, N("axis"), centerX - w * 0.5f, y, (int)w, (int)h, ShortDate(date), 18,
                UIFactory.TextDim, NGUIText.Alignment.Center, 5);
        }

        /// <summary>
        /// Turns a three-part dash date such as yyyy-MM-dd into MM/dd. Any other shape is returned
        /// unchanged, and null or empty gives an empty string.
        /// </summary>
        private static string ShortDate(string date)
        {
            if (string.IsNullOrEmpty(date)) return string.Empty;
            string[] p = date.Split('-');
            if (p.Length == 3 && p[1].Length > 0 && p[2].Length > 0)
                return p[1] + "/" + p[2];
            return date;
        }

        /// <summary>
        /// The range and day count come from the first and last entries of chartDates and the
        /// list's length. The values are only checked for emptiness.
        /// </summary>
        private string ChartRangeText(List<float> values)
        {
            if (_report.chartDates == null || _report.chartDates.Count == 0) return "无数据";
            if (values == null || values.Count == 0) return "无数据";
            return _report.chartDates[0] + " ~ " + _report.chartDates[_report.chartDates.Count - 1]
                + "（共 " + _report.chartDates.Count + " 天）";
        }
        // ---------- 结论与建议 ----------
        private void BuildConclusion(float inner, float pad)
        {
            float cardH = 340f;
            UILabel lbl;
            Transform card = UIFactory.Card(_body, N("conclCard"), pad, _y, inner, cardH,
                "训练结论与后续建议", TableHeadH, 2, out lbl);

            // 可编辑多行输入
            _conclusionInput = UIFactory.Inp(card, N("conclusion"), 24f, TableHeadH + 12f,
                (int)(inner - 48f), 190, "请填写训练结论与后续建议", true, 4);
            // Leaves the input empty when there is no saved conclusion, so its placeholder text
            // shows instead.
            if (!string.IsNullOrEmpty(_report.conclusion))
                _conclusionInput.value = _report.conclusion;

            // 提示语
            UIFactory.Text(card, N("hint"), 24f, 268f, (int)(inner - 300f), 34,
                "本报告为训练过程记录，具体诊疗意见以医生评估为准。", 24, UIFactory.TextDim,
                NGUIText.Alignment.Left, 4);

            // 按钮：保存 / 返回（同行右对齐）
            float rowTop = 262f;
            float btnW = 220f;
            float btnH = TableHeadH;
            float gap = 20f;
            // x1=返回按钮，x2=保存结论（均为 card 内部局部坐标）
            float x2 = inner - gap * 2f - btnW;
            float x1 = x2 - gap - btnW;
            _btnSaveConclusion = UIFactory.Btn(card, N("save"), x2, rowTop, btnW, btnH, "保存结论",
                UIFactory.BtnGreen, Color.white, 26, SaveConclusion, 4);
            _btnBackList = UIFactory.Btn(card, N("print"), x1, rowTop, btnW, btnH, "返回列表",
                UIFactory.BtnGray, Color.white, 26, Close, 4);
            // As the last card, this sets the final extent used by the scroll view.
            _y += cardH + 40f;
        }
        /// <summary>
        /// Validates before sending anything. Trimmed empty text and text equal to the trimmed
        /// stored conclusion are rejected with a toast. On success the stored conclusion is
        /// updated, so saving the same text again reports no change. Both callbacks clear _saving
        /// and close the loading dialog.
        /// </summary>
        private void SaveConclusion()
        {
            if (_report == null || _conclusionInput == null) return;
            string val = _conclusionInput.value == null ? string.Empty : _conclusionInput.value.Trim();
            if (string.IsNullOrEmpty(val))
            {
                Toast("请先填写训练结论与后续建议");
                return;
            }
            string current = _report.conclusion == null ? string.Empty : _report.conclusion.Trim();
            if (val == current)
            {
                Toast("内容未修改，无需保存");
                return;
            }
            if (_saving) return;
            _saving = true;
            LodingDlg.Show("保存中..", null, 60f);
            StartCoroutine(TrainReportApi.Edit(_report.reportNo, val, delegate
            {
                _saving = false;
                LodingDlg.Close();
                _report.conclusion = val;
                if (_conclusionInput != null) _conclusionInput.value = val;
                Toast("训练结论已保存");
            }, delegate(string err)
            {
                _saving = false;
                LodingDlg.Close();
                Toast("保存失败：" + err);
            }));
        }


        // 页头“输出报告”：选择保存目录后导出报告图片（只记录目录，文件名 = 训练报告_报告编号_时间戳）
        private void OnExportReport()
        {
            if (_report == null) { Toast("报告数据为空，无法输出"); return; }
            if (_exporting) return;

            // Starts from the remembered folder only if it still exists; otherwise it falls back
            // to DefaultSaveDir.
            string defaultDir = PlayerPrefs.GetString(LastExportDirKey, string.Empty);
            if (string.IsNullOrEmpty(defaultDir) || !System.IO.Directory.Exists(defaultDir))
                defaultDir = DefaultSaveDir();

            FolderPickerPanel.Show(this, defaultDir, OnSaveDirPicked);
        }

        private void OnSaveDirPicked(string dir)
        {
            // A cancelled pick or a folder that no longer exists does nothing. The folder is
            // persisted only once it is known to be valid.
            if (string.IsNullOrEmpty(dir) || !System.IO.Directory.Exists(dir)) return;
            PlayerPrefs.SetString(LastExportDirKey, dir);
            PlayerPrefs.Save();
            _exporting = true;
            StartCoroutine(ExportReportImage(dir));
        }

        /// <summary>
        /// Temporarily reshapes the panel so the whole scroll content is visible and unclipped,
        /// waits one frame, and renders it with a temporary orthographic camera into a texture. It
        /// then restores every change before encoding and writing the PNG. Each value it alters is
        /// saved first, so RestoreAfterExport can put it back.
        /// </summary>
        private System.Collections.IEnumerator ExportReportImage(string saveDir)
        {
            Transform content = _body;
            // Stops early when the expected two-level parent chain is missing, because the clip
            // panel and scroll root are found through it.
            if (content == null || content.parent == null || content.parent.parent == null)
            {
                _exporting = false;
                Toast("报告内容未就绪，请稍后再试");
                yield break;
            }

            Transform scrollRoot = content.parent.parent;   // _screen → ReportScroll
            UIPanel clipPanel = content.parent.GetComponent<UIPanel>();     // Clipper (UIPanel)
            Vector3 oldContentPos = content.localPosition;
            UIDrawCall.Clipping oldClip = UIDrawCall.Clipping.None;
            Vector4 oldClipRegion = Vector4.zero;
            Vector2 oldClipSoft = Vector2.zero;
            if (clipPanel != null)
            {
                oldClip = clipPanel.clipping;
                oldClipRegion = clipPanel.baseClipRegion;
                oldClipSoft = clipPanel.clipSoftness;
            }

            // 遮罩（Mask）原尺寸/位置
            UITexture mask = null;
            int oldMaskW = 0, oldMaskH = 0;
            Vector3 oldMaskPos = Vector3.zero;

            // 隐藏 scrollRoot 之外 _screen 的直接子节点（标题栏等），但保留 mask
            List<GameObject> hidden = new List<GameObject>();
            // Only currently active children are hidden and recorded, so the restore step does not
            // switch on anything that was already inactive. The scroll root stays visible, and the
            // Mask child is kept with its size and position noted for later enlargement.
            for (int i = 0; i < _screen.childCount; i++)
            {
                GameObject go = _screen.GetChild(i).gameObject;
                if (go == null || !go.activeSelf) continue;
                if (go == scrollRoot.gameObject) continue;           // 跳过滚动根
                if (go.name == "Mask")
                {
                    mask = go.GetComponent<UITexture>();
                    if (mask != null)
                    {
                        oldMaskW = mask.width;
                        oldMaskH = mask.height;
                        oldMaskPos = mask.transform.localPosition;
                    }
                    continue;
                }
                hidden.Add(go);
                NGUITools.SetActive(go, false);
            }
            HideForExport(_btnSaveConclusion, hidden);
            HideForExport(_btnBackList, hidden);

            // 关闭图表上悬停中的 toolTip
            ChartHoverTip[] tips = content.GetComponentsInChildren<ChartHoverTip>(true);
            for (int i = 0; i < tips.Length; i++) tips[i].HideTip();

            // 滚动内容回顶 + 关闭裁剪
            content.localPosition = Vector3.zero;
            if (clipPanel != null)
            {
                clipPanel.clipping = UIDrawCall.Clipping.None;
                clipPanel.SetDirty();
                clipPanel.RebuildAllDrawCalls();
            }

            // 等渲染帧结束，让上述更改生效
            yield return new WaitForEndOfFrame();

            // 内容边界
            Bounds b = ContentBounds(content);
            // 内容世界坐标 -> 屏幕像素的换算系数
            float worldPerUnit = Mathf.Abs(_screen.lossyScale.y);
            // World units per UI pixel come from the screen's vertical scale. Dividing the bounds
            // by it gives pixel size, plus a 48 px margin and a minimum of 64.
            if (worldPerUnit <= 0.000001f) worldPerUnit = 1f;
            float wPx = Mathf.Max(64f, b.size.x / worldPerUnit + 48f);
            float hPx = Mathf.Max(64f, b.size.y / worldPerUnit + 48f);
            // 导出相机使用的世界尺寸
            float wWorld = wPx * worldPerUnit;
            float hWorld = hPx * worldPerUnit;
            float density = 1f;
            // Scales the output down so neither side exceeds 4096. For example, 1900 × 6000 px
            // gives density ≈ 0.683 and a render target of 1297 × 4096.
            if (hPx * density > 4096f) density = 4096f / hPx;
            if (wPx * density > 4096f) density = 4096f / wPx;
            int rtW = Mathf.Max(64, Mathf.RoundToInt(wPx * density));
            int rtH = Mathf.Max(64, Mathf.RoundToInt(hPx * density));

            // 遮罩扩展到内容尺寸 + 40px 边距
            if (mask != null)
            {
                // Converts the content corners into _screen space, then grows the mask to that
                // size plus 80 and positions it 40 units left of and above the content's top-left
                // corner, so the mask covers the content with a 40 px border.
                Vector3 minLo = _screen.InverseTransformPoint(new Vector3(b.min.x, b.min.y, b.center.z));
                Vector3 maxHi = _screen.InverseTransformPoint(new Vector3(b.max.x, b.max.y, b.center.z));
                float mw = Mathf.Abs(maxHi.x - minLo.x);
                float mh = Mathf.Abs(maxHi.y - minLo.y);
                float minLoX = Mathf.Min(minLo.x, maxHi.x);
                float maxHiY = Mathf.Max(minLo.y, maxHi.y);
                mask.SetDimensions(Mathf.RoundToInt(mw + 80f), Mathf.RoundToInt(mh + 80f));
                mask.transform.localPosition = new Vector3(minLoX - 40f, maxHiY + 40f,
                    mask.transform.localPosition.z);
            }

            Debug.Log("[ReportDetail] 导出报告：内容 " + (b.size.x / worldPerUnit).ToString("0") + "x"
                + (b.size.y / worldPerUnit).ToString("0") + " 像素, 输出 " + rtW + "x" + rtH
                + ", worldPerUnit=" + worldPerUnit.ToString("0.000000"));

            // 临时正交相机
            GameObject camGo = new GameObject("ReportExportCam");
            // The camera sits 100 units in front of the content plane, within its 0.3–1000 clip
            // range. It is disabled so it renders only on the explicit Render call below, and it
            // draws only the UI layer over the mask background colour.
            camGo.transform.position = new Vector3(b.center.x, b.center.y, b.center.z - 100f);
            Camera cam = camGo.AddComponent<Camera>();
            cam.enabled = false;
            cam.orthographic = true;
            // Half the padded world height fills the view vertically. The aspect set from rtW/rtH
            // then gives the matching width.
            cam.orthographicSize = hWorld * 0.5f;
            cam.nearClipPlane = 0.3f;
            cam.farClipPlane = 1000f;
            cam.cullingMask = 1 << UIFactory.UILayer;
            cam.clearFlags = CameraClearFlags.SolidColor;
            cam.backgroundColor = UIFactory.MaskBg;
            cam.allowHDR = false;
            cam.allowMSAA = false;

            RenderTexture rt = RenderTexture.GetTemporary(rtW, rtH, 24, RenderTextureFormat.ARGB32);
            cam.targetTexture = rt;
            cam.aspect = (float)rtW / rtH;
            cam.Render();

            // ReadPixels reads from the active render texture, so the target is made active only
            // for the copy and the previous one is put back afterwards. RGB24 drops alpha.
            RenderTexture prevActive = RenderTexture.active;
            RenderTexture.active = rt;
            Texture2D tex = new Texture2D(rtW, rtH, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0f, 0f, rtW, rtH), 0, 0);
            tex.Apply();
            RenderTexture.active = prevActive;
            cam.targetTexture = null;
            RenderTexture.ReleaseTemporary(rt);
            UnityEngine.Object.Destroy(camGo);

            // 先恢复面板状态
            RestoreAfterExport(content, oldContentPos, clipPanel, oldClip, oldClipRegion, oldClipSoft,
                mask, oldMaskW, oldMaskH, oldMaskPos, hidden);

            string path = string.Empty;
            string err = string.Empty;
            try
            {
                byte[] png = ImageConversion.EncodeToPNG(tex);
                // The file name is 训练报告_ plus the sanitised report number, then a yyyyMMdd_HHmmss
                // timestamp, with a .png extension.
                string name = "训练报告_" + SafeFileName(_report.reportNo) + "_"
                    + System.DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".png";
                path = System.IO.Path.Combine(saveDir, name);
                System.IO.File.WriteAllBytes(path, png);
            }
            catch (System.Exception ex)
            {
                err = ex.Message;
                Debug.LogWarning("[ReportDetail] 保存报告图片失败: " + ex.Message);
            }
            // The captured texture is destroyed once encoding has been attempted, whether or not
            // the write succeeded.
            if (tex != null) Destroy(tex);
            _exporting = false;

            if (string.IsNullOrEmpty(path))
                Toast("保存失败：" + (string.IsNullOrEmpty(err) ? "未知错误" : err));
            else
                Toast("报告图片已保存到：\n" + path);
        }
        /// <summary>
        /// Combines the world corners of every visible widget under the content. If none are
        /// visible, it falls back to a 200 × 200 box at the content position, and it always
        /// stretches the z range to include the content plane.
        /// </summary>
        private static Bounds ContentBounds(Transform content)
        {
            UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>();
            bool first = true;
            Bounds b = new Bounds(content.position, Vector3.zero);
            for (int i = 0; i < widgets.Length; i++)
            {
                UIWidget w = widgets[i];
                if (w == null || !w.isVisible) continue;
                Vector3[] corners = w.worldCorners; // 四角世界坐标
                for (int c = 0; c < 4; c++)
                {
                    if (first)
                    {
                        b = new Bounds(corners[c], Vector3.zero);
                        first = false;
                    }
                    else b.Encapsulate(corners[c]);
                }
            }
            if (first) b = new Bounds(content.position, new Vector3(200f, 200f, 0f));
            // Z 范围包含内容所在平面
            b.Encapsulate(new Vector3(b.center.x, b.center.y, content.position.z));
            return b;
        }

        /// <summary>
        /// Hides only objects that are active, and records them so RestoreAfterExport re-enables
        /// them.
        /// </summary>
        private static void HideForExport(GameObject go, List<GameObject> hidden)
        {
            if (go == null || !NGUITools.GetActive(go)) return;
            hidden.Add(go);
            NGUITools.SetActive(go, false);
        }

        /// <summary>
        /// Reverses the export changes: re-activates the recorded objects and restores the content
        /// position, the clip settings and the mask. The mask is skipped when its original size was
        /// not captured.
        /// </summary>
        private void RestoreAfterExport(Transform content, Vector3 oldContentPos, UIPanel clipPanel,
            UIDrawCall.Clipping oldClip, Vector4 oldClipRegion, Vector2 oldClipSoft,
            UITexture mask, int oldMaskW, int oldMaskH, Vector3 oldMaskPos, List<GameObject> hidden)
        {
            for (int i = 0; i < hidden.Count; i++)
            {
                if (hidden[i] != null) NGUITools.SetActive(hidden[i], true);
            }
            if (content != null) content.localPosition = oldContentPos;
            if (clipPanel != null)
            {
                clipPanel.clipping = oldClip;
                clipPanel.baseClipRegion = oldClipRegion;
                clipPanel.clipSoftness = oldClipSoft;
                clipPanel.SetDirty();
                clipPanel.RebuildAllDrawCalls();
            }
            if (mask != null && oldMaskW > 0 && oldMaskH > 0)
            {
                mask.SetDimensions(oldMaskW, oldMaskH);
                mask.transform.localPosition = oldMaskPos;
            }
        }

        /// <summary>
        /// Prefers the user's Documents folder. If that lookup throws, returns empty, or names a
        /// missing folder, it uses Application.persistentDataPath.
        /// </summary>
        private static string DefaultSaveDir()
        {
            string dir = string.Empty;
            try
            {
                dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            }
            catch (System.Exception) { }
            if (string.IsNullOrEmpty(dir) || !System.IO.Directory.Exists(dir))
                dir = Application.persistentDataPath;
            return dir;
        }

        /// <summary>
        /// Replaces each character that the platform forbids in file names with an underscore; a
        /// null or empty input becomes "report".
        /// </summary>
        private static string SafeFileName(string s)
        {
            if (string.IsNullOrEmpty(s)) return "report";
            char[] invalid = System.IO.Path.GetInvalidFileNameChars();
            string res = s;
            for (int i = 0; i < invalid.Length; i++) res = res.Replace(invalid[i], '_');
            return res;
        }
    }
}
