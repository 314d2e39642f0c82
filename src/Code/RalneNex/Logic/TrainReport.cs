/*
 * Serializable data classes for a training report: the period, a snapshot of user details, summary
 * numbers, detail rows and chart series, plus a collection wrapping a list of reports. Every
 * string starts empty and every list starts empty, so a new report holds no nulls.
 */
using System;
using System.Collections.Generic;

namespace RalneNex
{
    /// <summary>
    /// 训练报告：受训者快照、周期内的统计数字、明细行和图表序列。
    /// </summary>
    [Serializable]
    public class TrainReport
    {
        public string reportNo = string.Empty;
        public string userId = string.Empty;
        public string createDate = string.Empty;   // yyyy-MM-dd
        public string startDate = string.Empty;    // yyyy-MM-dd
        public string endDate = string.Empty;      // yyyy-MM-dd
        public string conclusion = string.Empty;   // 训练结论与建议

        // 受训者基本信息（生成报告时的快照）
        public string userName = string.Empty;
        public string gender = string.Empty;       // 男/女
        public string birthday = string.Empty;
        public string phone = string.Empty;
        public string job = string.Empty;
        public string eyeHistory = string.Empty;
        public string remark = string.Empty;

        // 训练概况
        public int totalCount;
        /// <summary>
        /// Kept beside totalCount; the class computes no relation between them or to
        /// completionRate.
        /// </summary>
        public int finishedCount;
        public float totalMinutes;
        public float avgDailyMinutes;
        public float completionRate;               // %

        public List<ReportRow> rows = new List<ReportRow>();

        // 图表：按日期的正确率、训练时长（分钟）、完成率
        public List<string> chartDates = new List<string>();
        /// <summary>
        /// The series are separate lists with nothing here tying their lengths to chartDates;
        /// ChartHoverTip, given a values list and a dates list, only uses the shorter length.
        /// </summary>
        public List<float> accuracySeries = new List<float>();
        public List<float> durationSeries = new List<float>();
        public List<float> completionSeries = new List<float>();

        /// <summary>训练周期，如 2026-12-01 ~ 2026-12-07</summary>
        public string PeriodText
        {
            // Built on every read rather than stored; with both dates empty it yields " ~ ".
            get { return startDate + " ~ " + endDate; }
        }
    }

    /// <summary>
    /// 报告明细的一行：某训练模块在某天的一次训练。
    /// </summary>
    [Serializable]
    public class ReportRow
    {
        public string module = string.Empty;
        public string date = string.Empty;         // yyyy-MM-dd
        public int count;                          // 次数（序号）
        public float accuracy;                     // 正确率 %
        public float reaction;                     // 平均反应时间 秒
        public float completion;                   // 完成率 %
        public string trend = string.Empty;        // 稳定提升 / 提升 / 需巩固 / 下滑 / 波动
    }

    [Serializable]
    public class TrainReportCollection
    {
        /// <summary>
        /// Holds a whole list of reports as one serializable object.
        /// </summary>
        public List<TrainReport> items = new List<TrainReport>();
    }
}
