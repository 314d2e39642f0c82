/*
 * Keeps an in-memory list of trainees that is replaced wholesale from server data, answers
 * visibility-filtered queries and id lookups, and stores the selected trainee id in PlayerPrefs so
 * it survives restarts. SelectedUser and ValidateSelection combine the two: the stored id is
 * looked up in the cache, and a missing or hidden entry counts as no selection. ValidateSelection
 * also erases the stored id in that case, so calling it while the cache is still empty wipes a
 * selection that might be valid once ReplaceAll has run.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RalneNex
{
    /// <summary>
    /// 训练付费系统 - 学生管理。
    ///
    /// 数据来源：服务端 TrainSubUser 列表。
    /// 缓存策略：拉取一次全量列表后本地缓存，由 ReplaceAll 整体更新，退出训练端时清空。
    ///
    /// 选中受训者：本地缓存（PlayerPrefs）的 UserId。
    /// </summary>
    public static class UserManager
    {
        // ===== 缓存 =====
        private static readonly List<TrainUser> _items = new List<TrainUser>();
        /// <summary>
        /// Returns the live backing list, not a copy, so any change made through it affects Query,
        /// Get and the selection checks.
        /// </summary>
        public static List<TrainUser> All { get { return _items; } }

        /// <summary>
        /// 用服务器最新列表整体替换本地缓存。
        /// </summary>
        public static void ReplaceAll(List<TrainUser> list)
        {
            // Clearing first keeps entries the server no longer returns from surviving; a null
            // argument leaves the cache empty.
            _items.Clear();
            if (list != null) _items.AddRange(list);
        }

        /// <summary>
        /// 清空缓存（退出训练端时调用）。
        /// </summary>
        public static void ClearCache()
        {
            _items.Clear();
        }

        /// <summary>
        /// 返回当前缓存中未隐藏的条目（新列表）。
        /// </summary>
        public static List<TrainUser> Query()
        {
            // A new list is built, so adding to or removing from the result leaves the cache
            // untouched, though the TrainUser objects themselves are shared.
            List<TrainUser> list = new List<TrainUser>();
            for (int i = 0; i < _items.Count; i++)
            {
                TrainUser u = _items[i];
                if (u == null) continue;
                if (u.hidden) continue;
                list.Add(u);
            }
            return list;
        }

        /// <summary>
        /// 按 id 精确查找当前缓存项；找不到（或 id 为 null/空）时返回 null，不返回任何兜底值。
        /// </summary>
        public static TrainUser Get(string id)
        {
            // An empty id returns null, so an entry made by NewUser is never found here.
            if (string.IsNullOrEmpty(id)) return null;
            for (int i = 0; i < _items.Count; i++)
            {
                // The first matching entry wins if the cache contains duplicate ids.
                if (_items[i] != null && _items[i].id == id) return _items[i];
            }
            return null;
        }

        // ===== 选中受训者（保存在本地） =====

        private const string PrefsSelectedKey = "bratetor_selected_userid";

        public static string SelectedUserId
        {
            get
            {
                // An unset key yields an empty string, which Get and ValidateSelection both treat
                // as no selection.
                return PlayerPrefs.GetString(PrefsSelectedKey, string.Empty);
            }
            set
            {
                // Null is stored as an empty string, and Save writes to disk immediately instead
                // of waiting for the application to quit.
                PlayerPrefs.SetString(PrefsSelectedKey, value == null ? string.Empty : value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// 当前选中的受训者；若缓存里没有或已被隐藏，返回 null。
        /// </summary>
        public static TrainUser SelectedUser
        {
            get
            {
                TrainUser u = Get(SelectedUserId);
                return (u != null && !u.hidden) ? u : null;
            }
        }

        /// <summary>
        /// 校验本地缓存的 SelectedUserId 在当前 _items 列表里是否还存在，且不被隐藏。
        /// 不通过则清空 SelectedUserId。
        /// </summary>
        public static bool ValidateSelection()
        {
            string id = SelectedUserId;
            if (string.IsNullOrEmpty(id)) return false;
            for (int i = 0; i < _items.Count; i++)
            {
                TrainUser u = _items[i];
                if (u == null) continue;
                if (u.id == id)
                {
                    if (u.hidden)
                    {
                        Debug.LogWarning("[UserManager] 选中的受训者已被隐藏，清空选中: " + id + " " + u.name);
                        SelectedUserId = string.Empty;
                        return false;
                    }
                    return true;
                }
            }
            Debug.LogWarning("[UserManager] 选中的受训者已不存在，清空选中: " + id);
            SelectedUserId = string.Empty;
            return false;
        }

        /// <summary>
        /// 新建一个空条目（用于添加界面）。
        /// </summary>
        public static TrainUser NewUser()
        {
            return new TrainUser { id = string.Empty };
        }
    }
}
