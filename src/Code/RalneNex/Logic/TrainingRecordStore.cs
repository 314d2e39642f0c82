/*
 * Records training sessions per trainee in a local JSON file that is loaded lazily on first use
 * and rewritten in full after every add or clear. Sessions carry a yyyy-MM-dd day string, and
 * every date filter and sort works on these strings with ordinal comparison. The selected-user
 * overload of AddSession fills in the user and today's date and delegates to the full overload.
 * ReportManager's Build steps read sessions back through Query by user and inclusive day range.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace RalneNex
{
    /// <summary>
    /// 单次训练会话。
    /// </summary>
    [Serializable]
    public class TrainSession
    {
        public string userId = string.Empty;   // 归属哪个受训者
        public string module = string.Empty;   // 训练模块名，如 "单点对称反应训练"
        public string date = string.Empty;     // yyyy-MM-dd，用于按日分组和筛选
        public int count;                      // 训练次数
        public int finished;                    // 完成
        public float minutes;                  // 训练分钟
        public float accuracy;                 // 正确率 %
        public float reaction;                 // 平均反应 ms
        public float completion;               // 完成率 %
    }

    [Serializable]
    public class TrainSessionCollection
    {
        /// <summary>
        /// Initialized so a new collection never holds a null list; Load still checks items because
        /// deserialized JSON can replace it.
        /// </summary>
        public List<TrainSession> items = new List<TrainSession>();
    }

    /// <summary>
    /// 训练记录存储：各训练模块训练结束时统一调用 AddSession，
    /// ReportManager 按时间段查询即可生成综合报告。
    ///
    /// 保存为 Application.persistentDataPath 下的本地 JSON。
    /// </summary>
    public static class TrainingRecordStore
    {
        static TrainSessionCollection _data;
        /// <summary>
        /// Set before reading so a failed load is not retried; Data then serves the empty
        /// collection Load created.
        /// </summary>
        static bool _loaded;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "ralnenex_sessions.json"); }
        }

        static TrainSessionCollection Data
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
            _data = new TrainSessionCollection();
            try
            {
                if (File.Exists(FilePath))
                {
                    string json = File.ReadAllText(FilePath, Encoding.UTF8);
                    if (!string.IsNullOrEmpty(json))
                    {
                        TrainSessionCollection loaded = JsonUtility.FromJson<TrainSessionCollection>(json);
                        // A parsed file without an items list is ignored, so Data.items is never
                        // null for Query, AddSession or Clear.
                        if (loaded != null && loaded.items != null)
                            _data = loaded;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[TrainingRecordStore] 读取训练记录失败: " + ex.Message);
                // 读不出的文件另存一份，免得下次保存把以前的记录覆盖掉
                try { File.Copy(FilePath, FilePath + ".bak", true); }
                catch (Exception) { }
            }
        }

        public static void Save()
        {
            try
            {
                // Save before any access to Data writes an empty collection over the existing
                // file.
                if (_data == null)
                    _data = new TrainSessionCollection();
                File.WriteAllText(FilePath, JsonUtility.ToJson(_data, true), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[TrainingRecordStore] 保存训练记录失败: " + ex.Message);
            }
        }

        /// <summary>
        /// 为当前选中的受训者记录一次训练。模块训练结束时调用一次即可。
        /// 未选中受训者时不记录。
        /// </summary>
        public static void AddSession(string module, int count, int finished,
                                      float minutes, float accuracy, float reaction, float completion)
        {
            // Uses the selected trainee and the current day; when no trainee is selected, the
            // other overload returns without recording.
            AddSession(UserManager.SelectedUserId, module, DateTime.Now,
                       count, finished, minutes, accuracy, reaction, completion);
        }

        public static void AddSession(string userId, string module, DateTime date,
                                      int count, int finished,
                                      float minutes, float accuracy, float reaction, float completion)
        {
            if (string.IsNullOrEmpty(userId))
                return;

            TrainSession s = new TrainSession();
            s.userId = userId;
            // A missing module name gets a default, and only the day of the date is kept; the time
            // of day is discarded.
            s.module = string.IsNullOrEmpty(module) ? "未命名训练" : module;
            s.date = date.ToString("yyyy-MM-dd");
            s.count = count;
            s.finished = finished;
            s.minutes = minutes;
            s.accuracy = accuracy;
            s.reaction = reaction;
            s.completion = completion;

            Data.items.Add(s);
            // Every add rewrites the whole file, so cost grows with the number of stored sessions.
            Save();
        }

        /// <summary>按受训者和时间段查询（闭区间，按日筛选）。userId 为空时不限受训者。</summary>
        public static List<TrainSession> Query(string userId, DateTime from, DateTime to)
        {
            // Both ends are reduced to day strings, so a session at any time on the end day is
            // included.
            return Query(userId, from.ToString("yyyy-MM-dd"), to.ToString("yyyy-MM-dd"));
        }

        public static List<TrainSession> Query(string userId, string fromDate, string toDate)
        {
            List<TrainSession> result = new List<TrainSession>();
            List<TrainSession> items = Data.items;
            for (int i = 0; i < items.Count; i++)
            {
                TrainSession s = items[i];
                if (s == null)
                    continue;
                // A null or empty userId disables the trainee filter and returns sessions of all
                // trainees.
                if (!string.IsNullOrEmpty(userId) && s.userId != userId)
                    continue;
                // Dates are fixed-width, zero-padded yyyy-MM-dd, so ordinal comparison matches
                // chronological order and both bounds are inclusive.
                if (string.CompareOrdinal(s.date, fromDate) < 0)
                    continue;
                if (string.CompareOrdinal(s.date, toDate) > 0)
                    continue;
                result.Add(s);
            }
            // List.Sort is not stable, so sessions from the same day may not keep their insertion
            // order.
            result.Sort(delegate(TrainSession a, TrainSession b)
            {
                return string.CompareOrdinal(a.date, b.date);
            });
            return result;
        }

        /// <summary>删除某受训者的全部训练记录。</summary>
        public static void Clear(string userId)
        {
            List<TrainSession> items = Data.items;
            // Walks backwards so RemoveAt does not skip entries; the file is saved even when
            // nothing was removed.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (items[i] != null && items[i].userId == userId)
                    items.RemoveAt(i);
            }
            Save();
        }

        public static DateTime ParseDate(string s, DateTime fallback)
        {
            DateTime value;
            // Only an exact yyyy-MM-dd after trimming, read with the invariant culture, is
            // accepted; null, empty or any other text returns the fallback.
            if (!string.IsNullOrEmpty(s) &&
                DateTime.TryParseExact(s.Trim(), "yyyy-MM-dd",
                                       System.Globalization.CultureInfo.InvariantCulture,
                                       System.Globalization.DateTimeStyles.None, out value))
                return value;
            return fallback;
        }
    }
}
