/*
 * Shows a trainee's past training reports as a scrollable table under a fixed header row. OnBuild
 * reads the trainee from the panel payload, lays out the header and scroll area, then calls
 * Refresh. Refresh checks the trainee and starts a coroutine that fetches the list. OnListOk
 * rebuilds the rows through CreateRow, and OnListFail writes the error into the shared status
 * label. Each row's button goes through OnView, which fetches the full report before opening the
 * detail view. The _loading flag guards the list request and _viewing guards the detail request;
 * the callbacks clear both.
 */
using System.Collections.Generic;
using UnityEngine;
using Alignment = NGUIText.Alignment;

namespace RalneNex
{
    /// <summary>
    /// 历史训练报告列表。
    ///
    /// 本界面的受训者（TrainUser）由 CodePanel 的 payload 传入，OnBuild 中通过 payload as TrainUser 读取。
    /// 数据：TrainReportApi.FetchList(int.Parse(user.id))。
    /// 点行内「查看」打开报告详情页（ReportDetailView）。
    /// </summary>
    public class ReportHistoryView : CodePanel
    {
        // 列表视觉常量
        private const float RowH = 74f;           // 行高
        private const float HeadH = 48f;          // 表头高度

        private TrainUser _user;                  // 由 CodePanel payload 传入的受训者
        private UIScrollView _scroll;             // 列表滚动视图
        private Transform _content;               // 滚动内容容器
        private UILabel _empty;                   // 空状态提示
        private float _listX, _listW;             // 列表 X 起点与宽度
        private bool _loading;                    // 防止并发重复请求
        private bool _viewing;                    // 正在查看（加载中）→ 防止连点

        public ReportHistoryView()
        {
        }

        /// <summary>统一入口：委托给 CodePanel.Open&lt;T&gt;。
        /// 调用方写 ReportHistoryView.Open(this, user)；payload 把选中的受训者（TrainUser）传给本界面。</summary>
        public static ReportHistoryView Open(CodePanel opener, TrainUser user)
        {
            return Open<ReportHistoryView>(opener, user);
        }

        /// <summary>OnBuild 钩子：
        /// 1) 读 payload 取受训者 _user。
        /// 2) 标题区（历史报告 + 受训者）。
        /// 3) 渲染列表表头（报告编号 / 训练周期 / 生成日期 / 操作）。
        /// 4) 滚动列表 + Refresh 请求 TrainReportApi.FetchList。</summary>
        protected override void OnBuild()
        {
            // 入参传入的受训者
            _user = payload as TrainUser;

            // ========== 标题区 ==========
            BuildHeader("历史报告", _user != null ? "受训者：" + _user.name : "");

            // ---- 列表表头 ----
            _listW = Mathf.Min(_w - 60f, 1860f);     // 列表宽度（最多 1860）
            // Centers the table horizontally. For example, _w = 1920 gives _listW = min(1860,
            // 1860) = 1860 and _listX = 30; _w = 2560 still caps _listW at 1860, so _listX = 350.
            _listX = (_w - _listW) * 0.5f;           // 列表 X 起点（居中）
            float headY = 118f;
            UIFactory.Img(_screen, "Head", _listX, headY, _listW, HeadH,
                new Color(1f, 1f, 1f, 0.12f), 2);
            // These column X offsets (30/390/870/1140, relative to _listX) must match the cell
            // offsets in CreateRow, because row cells are placed relative to _content, which
            // starts at _listX.
            UIFactory.TextVC(_screen, "h1", _listX + 30f, headY, 340, HeadH, "报告编号", 27, UIFactory.TextWhite, Alignment.Left, 3);
            UIFactory.TextVC(_screen, "h2", _listX + 390f, headY, 460, HeadH, "训练周期", 27, UIFactory.TextWhite, Alignment.Left, 3);
            UIFactory.TextVC(_screen, "h3", _listX + 870f, headY, 240, HeadH, "生成日期", 27, UIFactory.TextWhite, Alignment.Left, 3);
            UIFactory.TextVC(_screen, "h4", _listX + 1140f, headY, 160, HeadH, "操作", 27, UIFactory.TextWhite, Alignment.Left, 3);

            // With headY 118 and HeadH 48, the list starts at 172, and its height is _h minus 202.
            // For example, _h = 1080 gives 878.
            float contentY = headY + HeadH + 6f;
            float contentH = _h - contentY - 30f;
            _scroll = UIFactory.Scroll(_screen, "ReportList", _listX, contentY, _listW, contentH, _depth + 5, out _content);
            // 空态 / 加载态提示
            _empty = UIFactory.TextVC(_screen, "Empty", _listX, contentY + 80f, (int)_listW, 60, "",
                30, UIFactory.TextDim, Alignment.Center, 2);

            // Called last, because Refresh needs _content and _empty to exist already.
            Refresh();
        }

        /// <summary>刷新列表：按 payload 传入的受训者查询（空态/加载态/错误态），查询结果由 OnListOk 渲染。</summary>
        private void Refresh()
        {
            if (_content == null) return;
            // Old rows are removed before any status is set, so a status message never sits over
            // stale rows.
            NGUITools.DestroyChildren(_content);

            if (_user == null)
            {
                if (_empty != null) _empty.text = "未指定受训者";
                return;
            }

            // The trainee id must parse as an int; a non-numeric id stops here without a request.
            if (!int.TryParse(_user.id, out int uid))
            {
                if (_empty != null) _empty.text = "受训者编号无效";
                return;
            }

            if (_loading) return;        // 防止并发重复请求
            _loading = true;
            if (_empty != null) _empty.text = "正在加载…";

            StartCoroutine(TrainReportApi.FetchList(uid, OnListOk, OnListFail));
        }

        /// <summary>历史报告列表查询成功回调：清空旧行 → 渲染行；空列表则显示「暂无历史报告」。</summary>
        private void OnListOk(List<TrainReport> list)
        {
            // Cleared before the _content check, so a later Refresh can still send a request even
            // if the view was not fully built.
            _loading = false;
            if (_content == null) return;
            NGUITools.DestroyChildren(_content);
            // A null result is treated as an empty list and shows the no-reports message.
            if (list == null) list = new List<TrainReport>();
            if (_empty != null) _empty.text = list.Count == 0 ? "暂无历史报告" : "";
            // Row i is placed at y = -i * RowH. For example, index 3 sits at -222.
            for (int i = 0; i < list.Count; i++) CreateRow(list[i], i);
            if (_scroll != null)
            {
                // Bounds are recomputed after the rows are added, and the scroll is reset so the
                // new list shows from its top.
                _scroll.InvalidateBounds();
                _scroll.ResetPosition();
            }
        }

        /// <summary>历史报告列表查询失败回调。</summary>
        private void OnListFail(string err)
        {
            // The rows were already cleared by Refresh, so on failure only the message is visible.
            _loading = false;
            if (_empty != null) _empty.text = "加载失败：" + err;
        }

        /// <summary>创建一行：「编号 / 周期 / 生成日期 + [查看]」。
        /// 行高 RowH=74、隔行底色（0.05/0.01 白）、底线 0.1、字号 27。</summary>
        private void CreateRow(TrainReport r, int index)
        {
            var row = UIFactory.Node(_content, "ReportRow" + index);
            row.transform.localPosition = new Vector3(0, -index * RowH, 0);

            // 隔行底色 + 底线
            UIFactory.Img(row.transform, "bg", 0, 0, _listW, RowH,
                index % 2 == 0 ? new Color(1f, 1f, 1f, 0.05f) : new Color(1f, 1f, 1f, 0.01f), 1);
            UIFactory.Img(row.transform, "line", 0, RowH - 1f, _listW, 1f,
                new Color(1f, 1f, 1f, 0.10f), 2);

            UIFactory.TextVC(row.transform, "v1", 30, 0, 340, (int)RowH, r.reportNo, 27, UIFactory.TextWhite, Alignment.Left, 3);
            UIFactory.TextVC(row.transform, "v2", 390, 0, 460, (int)RowH, r.PeriodText, 27, UIFactory.TextWhite, Alignment.Left, 3);
            UIFactory.TextVC(row.transform, "v3", 870, 0, 240, (int)RowH, r.createDate, 27, UIFactory.TextWhite, Alignment.Left, 3);
            // The button is 48 high at y 13 inside a 74-high row, which leaves 13 above and below
            // it. The closure captures this row's r, so each button opens its own report.
            UIFactory.Btn(row.transform, "view", 1140, 13, 120, HeadH, "查看", UIFactory.BtnBlue, Color.white, 24, delegate { OnView(r); }, 3);
        }

        /// <summary>点「查看」：弹「报告加载中..」→ 按 reportNo 拉详情 → 打开 ReportDetailView 详情页。
        /// 失败弹 Toast。_viewing 锁防连点；LodingDlg 最长 60s。</summary>
        private void OnView(TrainReport report)
        {
            // Rows with no reportNo cannot be fetched, so clicks on them are ignored.
            if (report == null || string.IsNullOrEmpty(report.reportNo)) return;
            if (_viewing) return;
            _viewing = true;

            LodingDlg.Show("报告加载中..", null, 60f);

            StartCoroutine(TrainReportApi.Get(
                report.reportNo,
                delegate (TrainReport full)
                {
                    // Both callbacks release _viewing and close the loading dialog before
                    // continuing, so the next click works whether the fetch succeeded or failed.
                    _viewing = false;
                    LodingDlg.Close();
                    ReportDetailView.Open(this, full);
                },
                delegate (string err)
                {
                    _viewing = false;
                    LodingDlg.Close();
                    Toast("打开报告失败：" + err);
                }));
        }

    }
}
