// Stand-in for the training server: the report figures. Builds a report (trainee snapshot, totals, one detail row
// per training record with its sequence number and trend) from the records of the period.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TrainServer
{
    static class ReportMaths
    {
        static string Category(CollectRecord r)
        {
            return string.IsNullOrEmpty(r.TrainSubCategory) ? r.TrainCategory : r.TrainCategory + "/" + r.TrainSubCategory;
        }

        /// <summary>The report of these records over [start, end]; numbering, dates and ids are set by the caller.</summary>
        public static Report Build(Trainee t, List<CollectRecord> records, DateTime start, DateTime end)
        {
            Report r = new Report
            {
                PeriodStartDate = start.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                PeriodEndDate = end.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                Name = t.Name,
                Occupation = t.Occupation,
                Sex = t.Sex,
                EyeMedicalHistory = t.EyeMedicalHistory,
                BirthDate = t.BirthDate,
                Phone = t.Phone,
                Remark = t.Remark,
                TotalTrainCount = records.Count,
                FinishedCount = records.Count(x => x.CompletionRate >= 1)
            };
            double minutes = records.Sum(x => x.TotalDurationSec) / 60;
            r.TotalDurationMin = (float)minutes;
            r.AvgDailyDurationMin = (float)(minutes / ((end - start).Days + 1));
            r.OverallCompletionRate = records.Count == 0 ? 0f : (float)(r.FinishedCount * 100.0 / records.Count);

            string category = null;
            int seq = 0;
            double prevScore = 0;
            string prevTrend = null;
            foreach (CollectRecord x in records.OrderBy(Category, StringComparer.Ordinal)
                         .ThenBy(x => x.Date, StringComparer.Ordinal).ThenBy(x => x.Time, StringComparer.Ordinal).ThenBy(x => x.Id))
            {
                DetailRow d = new DetailRow
                {
                    TrainCategory = Category(x),
                    TrainDate = x.Date,
                    AccuracyRate = (float)(x.AccuracyRate * 100),
                    AvgReactionSec = x.ClickCount > 0 ? (float)(x.TotalDurationSec / x.ClickCount) : 0f,
                    TotalDurationSec = (float)x.TotalDurationSec,
                    CompletionRate = (float)(x.CompletionRate * 100)
                };
                // score: accuracy % + completion % - reaction seconds, compared with the category's previous record
                double score = (double)d.AccuracyRate + d.CompletionRate - d.AvgReactionSec;
                if (d.TrainCategory != category)
                {
                    category = d.TrainCategory;
                    seq = 0;
                    d.Trend = "需巩固";
                }
                else if (score - prevScore > 3)
                    d.Trend = prevTrend == "提升" || prevTrend == "稳定提升" ? "稳定提升" : "提升";
                else if (score - prevScore < -3)
                    d.Trend = "下滑";
                else
                    d.Trend = "波动";
                d.SeqNo = ++seq;
                prevScore = score;
                prevTrend = d.Trend;
                r.DetailList.Add(d);
            }
            return r;
        }
    }
}
