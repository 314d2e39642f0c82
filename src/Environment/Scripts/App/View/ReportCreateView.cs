/*
 * A dialog opened with a TrainUser payload that lets the user pick a report period and request a
 * training report. OnBuild lays out a centred card with start and end date inputs, three
 * quick-range buttons, and generate and cancel buttons. OnGenerate validates the user, both dates,
 * their order and the numeric user id, then starts the TrainReportApi.Add coroutine guarded by
 * _busy. On success it opens ReportDetailView from the same opener and closes itself; on failure
 * it shows a toast and stays open.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace RalneNex
{
    /// <summary>
    /// 弹窗：选择周期（近7/30/90天或自定义）后生成训练报告
    /// </summary>
    public class ReportCreateView : CodePanel
    {
        private TrainUser _user;
        private UIInput _startInput;
        private UIInput _endInput;
        /// <summary>
        /// True while a request is pending so repeated clicks do not start a second coroutine. Both
        /// callbacks reset it.
        /// </summary>
        private bool _busy;

        public static ReportCreateView Open(CodePanel opener, TrainUser user)
        {
            return Open<ReportCreateView>(opener, user);
        }

        protected override void OnBuild()
        {
            // as yields null when the payload is not a TrainUser. The header subtitle is then
            // empty and OnGenerate refuses to run.
            _user = payload as TrainUser;
            BuildHeader("生成报告", _user != null ? "受训者：" + _user.name : string.Empty);

            const float cardW = 920f, cardH = 486f;
            // Centres the card in the panel. For example, a _w of 1920 gives cardX = (1920 - 920)
            // / 2 = 500.
            float cardX = (_w - cardW) * 0.5f, cardY = (_h - cardH) * 0.5f;
            UILabel titleLabel;
            Transform card = UIFactory.Card(_screen, "CreateCard", cardX, cardY, cardW, cardH, string.Empty, 0f, 2, out titleLabel);

            UIFactory.TextVC(card, "user", 40f, 20f, (int)cardW - 80, 56, "受训者：" + (_user != null ? _user.name : "-"),
                30, UIFactory.TextWhite, NGUIText.Alignment.Left, 3);

            // 开始日期
            UIFactory.TextVC(card, "l_start", 40f, 112f, 240, 52, "开始日期", 28, UIFactory.TextWhite, NGUIText.Alignment.Left, 3);
            _startInput = UIFactory.Inp(card, "i_start", 290f, 108f, 380, 52, "yyyy-MM-dd", false, 3);

            // 结束日期
            UIFactory.TextVC(card, "l_end", 40f, 192f, 240, 52, "结束日期", 28, UIFactory.TextWhite, NGUIText.Alignment.Left, 3);
            _endInput = UIFactory.Inp(card, "i_end", 290f, 188f, 380, 52, "yyyy-MM-dd", false, 3);

            DateTime today = DateTime.Now;
            // Subtracting 29 days and counting today gives a default 30-day inclusive range.
            _startInput.value = today.AddDays(-29).ToString("yyyy-MM-dd");
            _endInput.value = today.ToString("yyyy-MM-dd");

            // 快捷周期
            UIFactory.Btn(card, "q7", 290f, 262f, 110f, 48f, "近7天", UIFactory.BtnGray, Color.white, 24, delegate { SetRange(7); }, 3);
            UIFactory.Btn(card, "q30", 412f, 262f, 110f, 48f, "近30天", UIFactory.BtnGray, Color.white, 24, delegate { SetRange(30); }, 3);
            UIFactory.Btn(card, "q90", 534f, 262f, 120f, 48f, "近3个月", UIFactory.BtnGray, Color.white, 24, delegate { SetRange(90); }, 3);

            UIFactory.TextVC(card, "tip", 40f, 320f, (int)cardW - 80, 44, "提示：报告会按所选周期内的训练记录自动汇总生成",
                24, UIFactory.TextDim, NGUIText.Alignment.Left, 3);

            UIFactory.Btn(card, "generate", 290f, 378f, 200f, 62f, "生成报告", UIFactory.BtnGreen, Color.white, 30, OnGenerate, 3);
            UIFactory.Btn(card, "cancel", 510f, 378f, 160f, 62f, "取消", UIFactory.BtnGray, Color.white, 30, Close, 3);
        }

        private void SetRange(int days)
        {
            DateTime end = DateTime.Now;
            // Going back days - 1 keeps both ends inclusive, so SetRange(7) on the 10th sets the
            // start to the 4th. Both ends use local time from DateTime.Now.
            _startInput.value = end.AddDays(-(days - 1)).ToString("yyyy-MM-dd");
            _endInput.value = end.ToString("yyyy-MM-dd");
        }

        private void OnGenerate()
        {
            if (_user == null)
            {
                Toast("未指定受训者");
                return;
            }
            DateTime start, end;
            // After trimming, only the exact yyyy-MM-dd pattern parses under the invariant
            // culture, so a single-digit month without its leading zero is rejected.
            if (!DateTime.TryParseExact(_startInput.value.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out start))
            {
                Toast("开始日期格式不正确，应为 yyyy-MM-dd");
                return;
            }
            if (!DateTime.TryParseExact(_endInput.value.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out end))
            {
                Toast("结束日期格式不正确，应为 yyyy-MM-dd");
                return;
            }
            // Equal dates pass, which gives a one-day report.
            if (end < start)
            {
                Toast("结束日期不能早于开始日期");
                return;
            }
            int subjectId;
            // The user's id is a string and must parse as an int, because the API takes a numeric
            // subject id.
            if (!int.TryParse(_user.id, out subjectId))
            {
                Toast("受训者编号无效，请重新选择受训者");
                return;
            }
            // The busy check comes after validation, so invalid input still toasts while a request
            // is pending.
            if (_busy)
            {
                return;
            }
            _busy = true;
            LodingDlg.Show("报告生成中..", null, 60f);
            // Both dates are re-formatted to yyyy-MM-dd before being sent, and the coroutine runs
            // on this panel.
            StartCoroutine(TrainReportApi.Add(subjectId, start.ToString("yyyy-MM-dd"), end.ToString("yyyy-MM-dd"),
                delegate(TrainReport report)
                {
                    _busy = false;
                    LodingDlg.Close();
                    // 生成完成后直接打开本次报告
                    ReportDetailView.Open(opener, report);
                    Close();
                },
                delegate(string err)
                {
                    _busy = false;
                    LodingDlg.Close();
                    Toast("生成报告失败：" + err);
                }));
        }
    }
}
