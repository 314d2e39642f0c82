/*
 * Wraps four report endpoints as coroutines for callers to run with StartCoroutine. Each one posts
 * a form carrying the login auth from TrainUserApi.AddAuth, waits on a WWW request, parses the
 * JSON reply with JsonUtility and calls at most one of onOk or onFail. Every reply goes through
 * Parse and then Fail, which checks the network error, then the parse, then the Code. Successful
 * payloads are converted by the ToReport overloads. The detail-bearing overload also rebuilds the
 * chart series from the server's detail rows, so charts match what the server computed rather than
 * local sessions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RalneNex
{
    /// <summary>
    /// 训练报告接口：
    ///   TrainReportAdd   新增并生成报告（用户ID + 起止日期）
    ///   TrainReportEdit  编辑报告（只改「训练结论与建议」）
    ///   TrainReportGet   查询详情
    ///   TrainReportList  查询某用户的报告列表
    ///
    /// 复用 TrainUserApi.AddAuth 的登录态鉴权，返回的 Code 必须等于 200
    /// 才视为成功。报告里的统计数字由后端算，客户端只收结果。
    /// </summary>
    public static class TrainReportApi
    {
        /// <summary>
        /// Any other Code counts as failure in Fail, including 0, which is what a reply without a
        /// Code field deserializes to.
        /// </summary>
        const int CodeSuccess = 200;

        /// <summary>报告明细中的一行。</summary>
        [Serializable]
        public class DetailCellResp
        {
            /// <summary>
            /// JsonUtility maps JSON keys to fields by exact name, so these names must match the
            /// server's keys; a renamed field silently keeps its default.
            /// </summary>
            public string TrainCategory;
            public string TrainDate;
            public int SeqNo;
            public float AccuracyRate;
            public float AvgReactionSec;
            public float TotalDurationSec;
            public float CompletionRate;
            public string Trend;
        }

        [Serializable]
        public class ReportResp
        {
            public string ReportNo;
            public string GenerateDate;
            public string PeriodStartDate;
            public string PeriodEndDate;
            public string TrainConclusionSuggest;
            public string Name;
            public string Occupation;
            public string Sex;          // 男/女/空
            public string EyeMedicalHistory;
            public string BirthDate;
            public string Phone;
            public string Remark;
            public int TotalTrainCount;
            public float TotalDurationMin;
            public int FinishedCount;
            public float AvgDailyDurationMin;
            public float OverallCompletionRate;
            public List<DetailCellResp> DetailList;
        }

        /// <summary>
        /// Envelope shared by Add, Edit and Get; only Add and Get read Report.
        /// </summary>
        [Serializable]
        public class ReportWrap
        {
            public int Code;
            public string Errormsg;
            public long Servertimestamp;
            public ReportResp Report;
        }

        /// <summary>
        /// Summary entry from the list endpoint, with no totals, profile or details.
        /// </summary>
        [Serializable]
        public class ListCellResp
        {
            public int Id;
            public string ReportNo;
            public string PeriodStartDate;
            public string PeriodEndDate;
            public string GenerateDate;
            public int UsersSubId;   // 受训者 id
            public string Createtime;
        }

        [Serializable]
        public class ListWrap
        {
            public int Code;
            public string Errormsg;
            public long Servertimestamp;
            public List<ListCellResp> List;
        }

        // ------------------------------------------------------------------
        // 新增并生成报告
        // ------------------------------------------------------------------

        /// <summary>
        /// 后端按 [开始日期, 结束日期] 统计该用户当期训练，生成一份报告并返回。
        /// </summary>
        public static IEnumerator Add(int usersSubId, string periodStartDate, string periodEndDate,
                                      Action<TrainReport> onOk, Action<string> onFail)
        {
            // AddAuth runs first, then the report fields; a null date is sent as an empty string
            // through Safe.
            WWWForm form = new WWWForm();
            TrainUserApi.AddAuth(form);
            form.AddField("users_sub_id", usersSubId);
            form.AddField("period_start_date", Safe(periodStartDate));
            form.AddField("period_end_date", Safe(periodEndDate));

            Debug.Log("[TrainReportApi] → TrainReportAdd"
                      + "  url=" + Globe.Constans.TrainReportAddUrl
                      + " users_sub_id=" + usersSubId + " " + periodStartDate + "~" + periodEndDate);
            WWW www = new WWW(Globe.Constans.TrainReportAddUrl, form);
            // Yielding the WWW suspends the coroutine until the request finishes, whether or not
            // it failed.
            yield return www;

            ReportWrap resp = Parse<ReportWrap>(www, "TrainReportAdd");
            // When parsing failed, the 0 and empty message only fill the signature; Fail reports
            // the network or parse failure before it looks at them.
            if (Fail(www, resp != null, resp != null ? resp.Code : 0,
                     resp != null ? resp.Errormsg : string.Empty, onFail))
                yield break;

            // ToReport never returns null for a ReportResp, so reading report.reportNo here cannot
            // fail even if Report is missing.
            TrainReport report = ToReport(resp.Report);
            Debug.Log("[TrainReportApi] ← TrainReportAdd 成功, report_no=" + report.reportNo
                      + " 明细 " + (report.rows != null ? report.rows.Count : 0) + " 行");
            if (onOk != null)
                onOk(report);
        }

        // ------------------------------------------------------------------
        // 编辑报告（只有训练结论与建议可改）
        // ------------------------------------------------------------------

        public static IEnumerator Edit(string reportNo, string conclusion,
                                       Action onOk, Action<string> onFail)
        {
            // An empty number fails immediately without sending a request.
            if (string.IsNullOrEmpty(reportNo))
            {
                if (onFail != null)
                    onFail("报告编号为空");
                yield break;
            }

            WWWForm form = new WWWForm();
            TrainUserApi.AddAuth(form);
            form.AddField("report_no", reportNo);
            form.AddField("train_conclusion_suggest", Safe(conclusion));

            Debug.Log("[TrainReportApi] → TrainReportEdit"
                      + "  url=" + Globe.Constans.TrainReportEditUrl + " report_no=" + reportNo);
            WWW www = new WWW(Globe.Constans.TrainReportEditUrl, form);
            yield return www;

            // The reply is parsed as ReportWrap, but only Code and Errormsg are used; onOk
            // receives no data.
            ReportWrap resp = Parse<ReportWrap>(www, "TrainReportEdit");
            if (Fail(www, resp != null, resp != null ? resp.Code : 0,
                     resp != null ? resp.Errormsg : string.Empty, onFail))
                yield break;

            Debug.Log("[TrainReportApi] ← TrainReportEdit 成功, report_no=" + reportNo);
            if (onOk != null)
                onOk();
        }

        // ------------------------------------------------------------------
        // 查询详情
        // ------------------------------------------------------------------

        public static IEnumerator Get(string reportNo, Action<TrainReport> onOk, Action<string> onFail)
        {
            // Same early rejection as Edit: no request goes out for an empty number.
            if (string.IsNullOrEmpty(reportNo))
            {
                if (onFail != null)
                    onFail("报告编号为空");
                yield break;
            }

            WWWForm form = new WWWForm();
            TrainUserApi.AddAuth(form);
            form.AddField("report_no", reportNo);

            Debug.Log("[TrainReportApi] → TrainReportGet"
                      + "  url=" + Globe.Constans.TrainReportGetUrl + " report_no=" + reportNo);
            WWW www = new WWW(Globe.Constans.TrainReportGetUrl, form);
            yield return www;

            ReportWrap resp = Parse<ReportWrap>(www, "TrainReportGet");
            if (Fail(www, resp != null, resp != null ? resp.Code : 0,
                     resp != null ? resp.Errormsg : string.Empty, onFail))
                yield break;

            TrainReport report = ToReport(resp.Report);
            Debug.Log("[TrainReportApi] ← TrainReportGet 成功, report_no=" + report.reportNo);
            if (onOk != null)
                onOk(report);
        }

        // ------------------------------------------------------------------
        // 列表（只回报告本体，不返回明细；想看细节就再调一次 Get）
        // ------------------------------------------------------------------

        public static IEnumerator FetchList(int usersSubId,
                                            Action<List<TrainReport>> onOk, Action<string> onFail)
        {
            WWWForm form = new WWWForm();
            TrainUserApi.AddAuth(form);
            form.AddField("users_sub_id", usersSubId);

            Debug.Log("[TrainReportApi] → TrainReportList"
                      + "  url=" + Globe.Constans.TrainReportListUrl + " users_sub_id=" + usersSubId);
            WWW www = new WWW(Globe.Constans.TrainReportListUrl, form);
            yield return www;

            ListWrap resp = Parse<ListWrap>(www, "TrainReportList");
            if (Fail(www, resp != null, resp != null ? resp.Code : 0,
                     resp != null ? resp.Errormsg : string.Empty, onFail))
                yield break;

            // A null List yields an empty result, not a failure; entries keep the server's order,
            // and null entries are dropped because their ToReport returns null.
            List<TrainReport> result = new List<TrainReport>();
            if (resp.List != null)
            {
                for (int i = 0; i < resp.List.Count; i++)
                {
                    TrainReport r = ToReport(resp.List[i]);
                    if (r != null)
                        result.Add(r);
                }
            }
            Debug.Log("[TrainReportApi] ← TrainReportList 成功, 共 " + result.Count + " 条");
            if (onOk != null)
                onOk(result);
        }

        // ------------------------------------------------------------------
        // 转换
        // ------------------------------------------------------------------

        /// <summary>把服务端返回的报告转成 TrainReport，并按明细生成 chart 序列。</summary>
        public static TrainReport ToReport(ReportResp resp)
        {
            // Always returns an object, empty when resp is null, and every string passes through
            // Safe, so readers get empty strings rather than null.
            TrainReport r = new TrainReport();
            if (resp == null)
                return r;

            r.reportNo = Safe(resp.ReportNo);
            r.createDate = Safe(resp.GenerateDate);
            r.startDate = Safe(resp.PeriodStartDate);
            r.endDate = Safe(resp.PeriodEndDate);
            r.conclusion = Safe(resp.TrainConclusionSuggest);

            // 基本信息直接读服务端快照
            r.userName = Safe(resp.Name);
            r.gender = Safe(resp.Sex);
            r.birthday = Safe(resp.BirthDate);
            r.phone = Safe(resp.Phone);
            r.job = Safe(resp.Occupation);
            r.eyeHistory = Safe(resp.EyeMedicalHistory);
            r.remark = Safe(resp.Remark);

            r.totalCount = resp.TotalTrainCount;
            r.finishedCount = resp.FinishedCount;
            r.totalMinutes = resp.TotalDurationMin;
            r.avgDailyMinutes = resp.AvgDailyDurationMin;
            r.completionRate = resp.OverallCompletionRate;

            r.rows = new List<ReportRow>();
            List<DetailCellResp> details = resp.DetailList;
            if (details != null)
            {
                for (int i = 0; i < details.Count; i++)
                {
                    DetailCellResp d = details[i];
                    if (d == null)
                        continue;

                    ReportRow row = new ReportRow();
                    row.module = Safe(d.TrainCategory);
                    row.date = Safe(d.TrainDate);
                    // The row's count field carries the detail's SeqNo exactly as delivered.
                    row.count = d.SeqNo;
                    row.accuracy = d.AccuracyRate;
                    row.reaction = d.AvgReactionSec; // 平均反应时间，单位秒
                    row.completion = d.CompletionRate;
                    row.trend = Safe(d.Trend);
                    r.rows.Add(row);
                }
            }

            // Charts are built from the raw details rather than the rows, because TotalDurationSec
            // is not copied onto ReportRow.
            BuildCharts(r, details);
            return r;
        }

        /// <summary>列表接口的条目没有明细，只有报告编号、日期和受训者；要看明细时再走 Get。</summary>
        public static TrainReport ToReport(ListCellResp cell)
        {
            // A null cell returns null so FetchList can skip it. Totals, rows and profile fields
            // stay at their defaults, and a full report needs a separate Get.
            if (cell == null)
                return null;

            TrainReport r = new TrainReport();
            r.reportNo = Safe(cell.ReportNo);
            r.startDate = Safe(cell.PeriodStartDate);
            r.endDate = Safe(cell.PeriodEndDate);
            r.createDate = Safe(cell.GenerateDate);
            // The int id becomes text so it compares with string ids, e.g. 42 becomes "42".
            r.userId = cell.UsersSubId.ToString();
            return r;
        }

        /// <summary>把按日汇总后的各指标点铺成 chart 序列。</summary>
        static void BuildCharts(TrainReport r, List<DetailCellResp> cells)
        {
            // Clearing first means a reused report never mixes old and new points; with no cells,
            // all four series end up empty.
            r.chartDates.Clear();
            r.accuracySeries.Clear();
            r.durationSeries.Clear();
            r.completionSeries.Clear();

            if (cells == null || cells.Count == 0)
                return;

            // 按「训练日期」取平均：同一天有多项训练时画一个点。
            List<string> dates = new List<string>();
            Dictionary<string, float[]> acc = new Dictionary<string, float[]>();
            for (int i = 0; i < cells.Count; i++)
            {
                DetailCellResp d = cells[i];
                if (d == null)
                    continue;
                // Safe groups cells with a null date under the empty string, which sorts before
                // every real date.
                string key = Safe(d.TrainDate);
                float[] slot;
                if (!acc.TryGetValue(key, out slot))
                {
                    slot = new float[4]; // accuracy, duration, completion, samples
                    acc[key] = slot;
                    dates.Add(key);
                }
                slot[0] += d.AccuracyRate;
                slot[1] += d.TotalDurationSec;
                slot[2] += d.CompletionRate;
                slot[3] += 1f;
            }

            dates.Sort(string.CompareOrdinal);
            for (int i = 0; i < dates.Count; i++)
            {
                float[] slot = acc[dates[i]];
                // Two details on one day with accuracy 80 and 90 and durations of 120 s and 60 s
                // give one point: accuracy 85 and duration 3 minutes. Accuracy and completion are
                // averaged; duration is summed and not divided by n.
                float n = Mathf.Max(1f, slot[3]);
                r.chartDates.Add(dates[i]);
                r.accuracySeries.Add(slot[0] / n);
                r.durationSeries.Add(slot[1] / 60f); // detail 里是秒，转成分钟
                r.completionSeries.Add(slot[2] / n);
            }
        }

        static string Safe(string s)
        {
            return s == null ? string.Empty : s;
        }

        static bool Fail(WWW www, bool parsed, int code, string errmsg, Action<string> onFail)
        {
            // The raw body is captured only for the warning logs below.
            string raw = www != null && !string.IsNullOrEmpty(www.text) ? www.text : "(返回为空)";

            // The caller gets a generic message for a network error while the actual error text
            // goes to the log; checks stop at the first failure.
            if (www != null && !string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning("[TrainReportApi] 网络错误: " + www.error);
                if (onFail != null)
                    onFail("连接网络失败");
                return true;
            }
            if (!parsed)
            {
                Debug.LogWarning("[TrainReportApi] 返回数据解析失败, 原始内容: " + raw);
                if (onFail != null)
                    onFail("返回数据解析失败");
                return true;
            }
            if (code != CodeSuccess)
            {
                // When the server sends no message, the caller sees the numeric code instead, e.g.
                // 接口返回 code=500.
                string msg = string.IsNullOrEmpty(errmsg) ? ("接口返回 code=" + code) : errmsg;
                Debug.LogWarning("[TrainReportApi] 接口失败 code=" + code + " msg=" + msg + " | 原始内容: " + raw);
                if (onFail != null)
                    onFail(msg);
                return true;
            }
            return false;
        }

        static T Parse<T>(WWW www, string apiName) where T : class
        {
            // An empty body returns null, which Fail reports as a parse failure. A body that
            // parses but lacks fields yields an object with defaults, and its Code of 0 then fails
            // the success check.
            if (www == null || string.IsNullOrEmpty(www.text))
                return null;
            try
            {
                return JsonUtility.FromJson<T>(www.text);
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[TrainReportApi] " + apiName + " 解析失败: " + ex.Message
                                 + " | raw=" + www.text);
                return null;
            }
        }
    }
}
