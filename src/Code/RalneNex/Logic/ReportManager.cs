/*
 * Keeps locally generated training reports in a JSON file under the persistent data path. The file
 * is loaded lazily on first access through Data, and the whole collection is rewritten after every
 * change. Generate copies the trainee's profile into a new report. It then fills the report in
 * three passes (overview totals, per-module daily rows with trends, per-day chart series), each
 * reading sessions from TrainingRecordStore for the same user and inclusive day range. After that
 * it appends the report and saves. Get, QueryByUser and GetLatest return the cached objects
 * themselves, which is why Update only has to write the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace RalneNex
{
    public static class ReportManager
    {
        /// <summary>
        /// Cached report collection, filled by Load on first access through Data; Save serializes
        /// it back in full.
        /// </summary>
        static TrainReportCollection _data;
        /// <summary>
        /// Set at the start of Load, so a read that fails or finds nothing is not retried during
        /// this run and Data keeps serving the empty collection Load created.
        /// </summary>
        static bool _loaded;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "bratetor_reports.json"); }
        }

        static TrainReportCollection Data
        {
            get
            {
                if (!_loaded)
                    Load();
                return _data;
            }
        }

        static void Load()
        {
            _loaded = true;
            _data = new TrainReportCollection();
            try
            {
                if (File.Exists(FilePath))
                {
                    string json = File.ReadAllText(FilePath, Encoding.UTF8);
                    if (!string.IsNullOrEmpty(json))
                    {
                        // A file that parses but has no items list is ignored, leaving the fresh
                        // empty collection, so every reader can loop over Data.items without a
                        // null check.
                        TrainReportCollection loaded = JsonUtility.FromJson<TrainReportCollection>(json);
                        if (loaded != null && loaded.items != null)
                            _data = loaded;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[ReportManager] 读取报告失败: " + ex.Message);
                // 读不出的文件另存一份，免得下次保存把以前的记录覆盖掉
                try { File.Copy(FilePath, FilePath + ".bak", true); }
                catch (Exception) { }
            }
        }

        public static void Save()
        {
            try
            {
                // _data is null only if Save runs before anything has touched Data; an empty
                // collection is then written over whatever file exists.
                if (_data == null)
                    _data = new TrainReportCollection();
                File.WriteAllText(FilePath, JsonUtility.ToJson(_data, true), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[ReportManager] 保存报告失败: " + ex.Message);
            }
        }

        public static TrainReport Get(string reportNo)
        {
            // Returns null for a null or empty number without loading the file; otherwise the
            // first report whose reportNo matches exactly is returned.
            if (string.IsNullOrEmpty(reportNo))
                return null;

            List<TrainReport> items = Data.items;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] != null && items[i].reportNo == reportNo)
                    return items[i];
            }
            return null;
        }

        public static List<TrainReport> QueryByUser(string userId)
        {
            List<TrainReport> result = new List<TrainReport>();
            List<TrainReport> items = Data.items;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] == null || items[i].userId != userId)
                    continue;
                result.Add(items[i]);
            }
            result.Sort(delegate(TrainReport a, TrainReport b)
            {
                // createDate is yyyy-MM-dd, so ordinal comparison is chronological, and comparing
                // b to a sorts newest first. Ties on the same day fall back to reportNo, so a
                // number ending 002 comes before one ending 001.
                int cmp = string.CompareOrdinal(b.createDate, a.createDate);
                if (cmp == 0)
                    cmp = string.CompareOrdinal(b.reportNo, a.reportNo);
                return cmp;
            });
            return result;
        }

        public static TrainReport GetLatest(string userId)
        {
            List<TrainReport> list = QueryByUser(userId);
            // Relies on the newest-first order from QueryByUser, so index 0 is the most recent
            // report.
            return list.Count > 0 ? list[0] : null;
        }

        public static TrainReport Generate(TrainUser user, DateTime from, DateTime to)
        {
            // A reversed range is swapped rather than rejected, so the date strings and every
            // Build step see from <= to.
            if (to < from)
            {
                DateTime t = from;
                from = to;
                to = t;
            }

            TrainReport r = new TrainReport();
            // A null user gives an empty userId, which TrainingRecordStore.Query treats as no user
            // filter, so sessions of every trainee are counted.
            r.userId = user != null ? user.id : string.Empty;
            if (user != null)
            {
                r.userName = user.name;
                r.gender = user.GenderText;
                r.birthday = user.birthday;
                r.phone = user.phone;
                r.job = user.job;
                r.eyeHistory = user.eyeHistory;
                r.remark = user.remark;
            }
            r.startDate = from.ToString("yyyy-MM-dd");
            r.endDate = to.ToString("yyyy-MM-dd");
            r.createDate = DateTime.Now.ToString("yyyy-MM-dd");
            r.reportNo = NewReportNo();

            BuildOverview(r, from, to);
            BuildRows(r, from, to);
            BuildCharts(r, from, to);

            // The report is added only after NewReportNo has scanned the list, so its own number
            // never counts toward the next sequence.
            Data.items.Add(r);
            Save();
            return r;
        }

        /// <summary>
        /// Only the file is written: the argument is checked for null but not looked up or merged.
        /// Edits therefore persist only when made on an object that is in the loaded list, such as
        /// one returned by Get.
        /// </summary>
        public static void Update(TrainReport report)
        {
            if (report == null)
                return;
            Save();
        }

        public static void Remove(string reportNo)
        {
            List<TrainReport> items = Data.items;
            // Walks backwards so RemoveAt does not shift unvisited items, and every report with
            // that number is removed. The file is saved even when nothing matched.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (items[i] != null && items[i].reportNo == reportNo)
                    items.RemoveAt(i);
            }
            Save();
        }

        static void BuildOverview(TrainReport r, DateTime from, DateTime to)
        {
            List<TrainSession> sessions = TrainingRecordStore.Query(r.userId, from, to);

            int totalCount = 0;
            int finishedCount = 0;
            float totalMinutes = 0f;
            float compSum = 0f;
            int n = 0;

            for (int i = 0; i < sessions.Count; i++)
            {
                TrainSession s = sessions[i];
                totalCount += s.count;
                finishedCount += s.finished;
                totalMinutes += s.minutes;
                compSum += s.completion;
                n++;
            }

            r.totalCount = totalCount;
            r.finishedCount = finishedCount;
            r.totalMinutes = totalMinutes;

            // TotalDays is truncated and one is added so both end days count: a range six days
            // apart gives 7, and 210 minutes over it averages 30 a day. Max keeps the divisor at
            // least 1.
            int days = Mathf.Max(1, (int)(to - from).TotalDays + 1);
            r.avgDailyMinutes = totalMinutes / days;

            // When counts exist the rate is finished over total as a percentage, e.g. 8 of 10
            // gives 80. If every session recorded count 0, it falls back to the mean of
            // per-session completion, and to 0 when there are no sessions.
            if (totalCount > 0)
                r.completionRate = finishedCount * 100f / totalCount;
            else
                r.completionRate = n > 0 ? (compSum / n) : 0f;
        }

        static void BuildRows(TrainReport r, DateTime from, DateTime to)
        {
            List<TrainSession> sessions = TrainingRecordStore.Query(r.userId, from, to);

            Dictionary<string, ReportRow> map = new Dictionary<string, ReportRow>();
            List<ReportRow> rows = new List<ReportRow>();
            for (int i = 0; i < sessions.Count; i++)
            {
                TrainSession s = sessions[i];
                // Rows are keyed by module plus day, so all sessions of one module on one day
                // merge into one row, with counts summed.
                string key = s.module + "|" + s.date;
                ReportRow row;
                if (!map.TryGetValue(key, out row))
                {
                    row = new ReportRow();
                    row.module = s.module;
                    row.date = s.date;
                    map[key] = row;
                    rows.Add(row);
                }
                row.count += s.count;
                row.accuracy += s.accuracy;
                row.reaction += s.reaction;
                row.completion += s.completion;
            }

            for (int i = 0; i < rows.Count; i++)
            {
                ReportRow row = rows[i];
                // Each row's sessions are counted again by a full rescan so the summed metrics
                // become means: two sessions with accuracy 80 and 90 give 85.
                int samples = 0;
                for (int j = 0; j < sessions.Count; j++)
                {
                    if (sessions[j].module == row.module && sessions[j].date == row.date)
                        samples++;
                }
                if (samples > 0)
                {
                    row.accuracy /= samples;
                    row.reaction /= samples;
                    row.completion /= samples;
                }
            }

            // Sorting by module, then by day, puts each module's days next to each other in date
            // order, which the trend loop depends on.
            rows.Sort(delegate(ReportRow a, ReportRow b)
            {
                int cmp = string.CompareOrdinal(a.module, b.module);
                if (cmp == 0)
                    cmp = string.CompareOrdinal(a.date, b.date);
                return cmp;
            });

            string prevModule = null;
            ReportRow prev = null;
            for (int i = 0; i < rows.Count; i++)
            {
                ReportRow row = rows[i];
                // The first day of each module has no earlier day to compare with, so it is marked
                // 平稳. Later days compare their Score with the previous row of the same module, and
                // a change of more than 3 either way sets the trend.
                if (row.module != prevModule)
                {
                    row.trend = "平稳";
                    prevModule = row.module;
                }
                else if (prev != null)
                {
                    float score = Score(row);
                    float prevScore = Score(prev);
                    float delta = score - prevScore;
                    if (delta > 3f)
                        row.trend = "上升";
                    else if (delta < -3f)
                        row.trend = "下降";
                    else
                        row.trend = "平稳";
                }
                prev = row;
            }

            r.rows = rows;
        }

        static float Score(ReportRow row)
        {
            // Higher accuracy and completion raise the score and slower reaction lowers it:
            // accuracy 80, completion 90, reaction 500 gives 80 + 90 - 5 = 165.
            return row.accuracy + row.completion - row.reaction / 100f;
        }

        static void BuildCharts(TrainReport r, DateTime from, DateTime to)
        {
            List<TrainSession> sessions = TrainingRecordStore.Query(r.userId, from, to);

            List<string> dates = new List<string>();
            Dictionary<string, float[]> acc = new Dictionary<string, float[]>();
            // One chart point per day across all modules. Accuracy and completion are averaged
            // over that day's sessions; minutes are summed, so two sessions of 20 and 15 minutes
            // plot 35.
            for (int i = 0; i < sessions.Count; i++)
            {
                TrainSession s = sessions[i];
                float[] slot;
                if (!acc.TryGetValue(s.date, out slot))
                {
                    slot = new float[5];
                    acc[s.date] = slot;
                    dates.Add(s.date);
                }
                slot[0] += s.accuracy;
                slot[1] += s.minutes;
                slot[2] += s.completion;
                slot[3] += 1f;
            }

            // Dates are zero-padded yyyy-MM-dd strings, so ordinal sorting puts the points in
            // chronological order.
            dates.Sort(string.CompareOrdinal);

            // Clearing first means calling this again on the same report replaces the series
            // rather than appending to them.
            r.chartDates.Clear();
            r.accuracySeries.Clear();
            r.durationSeries.Clear();
            r.completionSeries.Clear();

            for (int i = 0; i < dates.Count; i++)
            {
                float[] slot = acc[dates[i]];
                float n = Mathf.Max(1f, slot[3]);
                r.chartDates.Add(dates[i]);
                r.accuracySeries.Add(slot[0] / n);
                r.durationSeries.Add(slot[1]);
                r.completionSeries.Add(slot[2] / n);
            }
        }

        static string NewReportNo()
        {
            // The number is a fixed prefix, today's yyyyMMdd and a sequence. The sequence is one
            // past the highest numeric suffix already issued today, starting at 001, so an
            // existing suffix 007 yields 008.
            string prefix = "BRATETOR" + DateTime.Now.ToString("yyyyMMdd");
            int maxSeq = 1;
            List<TrainReport> items = Data.items;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] == null || string.IsNullOrEmpty(items[i].reportNo))
                    continue;
                if (!items[i].reportNo.StartsWith(prefix))
                    continue;
                int seq;
                if (int.TryParse(items[i].reportNo.Substring(prefix.Length), out seq))
                {
                    if (seq + 1 > maxSeq)
                        maxSeq = seq + 1;
                }
                else
                {
                    // A suffix that is not a number still bumps the candidate by one for each such
                    // report, in addition to the numeric maximum.
                    maxSeq++;
                }
            }
            // D3 pads to at least three digits; sequences past 999 simply grow longer.
            return prefix + maxSeq.ToString("D3");
        }
    }
}
