/*
 * Provides coroutines that post signed forms to the trainee list, add, edit and delete endpoints
 * and to the training-result report endpoint, then hand the outcome to a success or failure
 * callback. Every request follows the same path: build a WWWForm, call AddAuth first, append
 * business fields, start it with Post, yield until the download ends, deserialize with Parse, and
 * let TryFail decide success. The caller must run these methods with StartCoroutine, because
 * nothing is sent or checked until the enumerator is driven. Server items become TrainUser objects
 * through ToTrainUser, and AppendUserFields does the reverse mapping for uploads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Globe;
using UnityEngine;

namespace RalneNex
{
    /// <summary>
    /// TrainSubUser CRUD 的网络层。
    ///
    /// 接口约定：
    ///   - 全部 POST + form，不带 Content-Type: application/json
    ///   - 公共鉴权：userid / timestamp / randomstring / sign（GetSign(ts, rs)）
    ///   - 响应体：{ Code, Errormsg, Servertimestamp } + 业务字段
    ///   - Code==200 成功，其他为错误
    ///   - randomstring 必须 16 位且与上次不同
    ///
    /// 所有操作的可写字段都是 7 个：姓名/性别/生日/电话/职业/眼科病史/备注。
    /// 服务器字段性别为 "男"/"女"，本地 gender=1/2，需做映射。
    /// </summary>
    public static class TrainUserApi
    {
        /// <summary>
        /// Only this value counts as success in TryFail; any other parsed Code, including the
        /// default 0 from a body without a Code key, is treated as a failure.
        /// </summary>
        private const int CodeSuccess = 200;

        // ===== 鉴权 =====

        /// <summary>把 timestamp / randomstring / sign / userid 塞进表单。</summary>
        public static void AddAuth(WWWForm form)
        {
            // The sign is computed from this exact timestamp and random string, so all three
            // fields must be sent together and unchanged; each call generates fresh values, so
            // every request needs its own AddAuth.
            long ts = Constans.TimeStamp();
            string rs = Constans.getRandomString(16);
            form.AddField("userid", Constans._userinfo._userid);
            form.AddField("timestamp", ts.ToString());
            form.AddField("randomstring", rs);
            form.AddField("sign", Constans.GetSign(ts, rs));
            Debug.Log("[TrainUserApi] 鉴权参数 userid=" + Constans._userinfo._userid
                + " timestamp=" + ts + " randomstring=" + rs + "(长度" + rs.Length + ")");
        }

        // ===== 失败统一打印（网络失败/解析失败/业务 Code!=200） =====

        /// <summary>
        /// 返回 true 表示「失败」（已上报 Debug）。
        /// 三层区分：① WWW 网络错误（DNS/超时/断网）→ error 非空；
        ///            ② 下载成功但 JSON 解析失败 → 返回空串或非法 JSON；
        ///            ③ 解析成功但业务 Code != 200（参数不全/鉴权失败等）→ onFail 透出 Errormsg。
        /// parsed = (resp != null 表示解析得到合法 JSON)。
        /// </summary>
        private static bool TryFail(WWW www, bool parsed, int code, string errmsg, Action<string> onFail)
        {
            // raw is used only in log lines; a missing WWW or an empty body is replaced by
            // placeholder text so the log never prints an empty string.
            string raw = (www != null && !string.IsNullOrEmpty(www.text)) ? www.text : "(返回为空)";
            // The network check runs first, so a failed download is reported as a connection
            // failure even though Parse has also returned null for it.
            if (www != null && !string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning("[TrainUserApi] 网络错误: " + www.error);
                if (onFail != null) onFail("连接网络失败");
                return true;
            }
            // Reached when the download succeeded but Parse returned null, either because the body
            // was empty or because JsonUtility threw.
            if (!parsed)
            {
                Debug.LogWarning("[TrainUserApi] 返回数据解析失败, 原始内容: " + raw);
                if (onFail != null) onFail("返回数据解析失败");
                return true;
            }
            if (code != CodeSuccess)
            {
                // When the server gives no Errormsg, the code itself becomes the message; for
                // example Code 107 with an empty Errormsg passes a text containing code=107 to
                // onFail, while the log adds the CodeHint label for 107.
                string msg = string.IsNullOrEmpty(errmsg) ? ("接口返回 code=" + code) : errmsg;
                Debug.LogWarning("[TrainUserApi] 接口失败 code=" + code + " (" + CodeHint(code) + ") msg=" + msg + " | 原始内容: " + raw);
                if (onFail != null) onFail(msg);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 服务端约定的 Code → 人话描述（仅日志用）。
        /// </summary>
        private static string CodeHint(int code)
        {
            // Used only for log output; any code outside the listed cases gets the generic unknown
            // label, and the caller's message is not affected.
            switch (code)
            {
                case 101: return "缺少参数";
                case 102: return "userid 无效";
                case 103: return "timestamp 无效";
                case 104: return "timestamp 超时30分钟";
                case 105: return "randomstring 必须是16位";
                case 106: return "randomstring 与上次重复";
                case 107: return "sign 签名校验失败";
                case 108: return "更新 randomstring 失败";
                case 110: return "业务参数有误(看 Errormsg)";
                default: return "未知";
            }
        }

        private static WWW Post(string url, WWWForm form, string apiName)
        {
            Debug.Log("[TrainUserApi] → " + apiName + "  url=" + url);
            // Passing a WWWForm makes Unity send a POST and start the request immediately; text
            // and error may be read only after the returned object has been yielded.
            return new WWW(url, form);
        }

        // ===== TrainSubUserList（全量列表） =====

        public static IEnumerator FetchList(string nameFilter, Action<List<TrainUser>> onOk, Action<string> onFail)
        {
            WWWForm form = new WWWForm();
            // Authentication fields go in before the business fields; the server reads them by
            // name, so their position only matters for readability.
            AddAuth(form);
            // 按姓名过滤，空串表示全部
            form.AddField("name", nameFilter ?? string.Empty);
            WWW www = Post(Constans.TrainSubUserListUrl, form, "TrainSubUserList");
            // Suspends the coroutine until the download finishes or fails.
            yield return www;
            ListResp resp = Parse<ListResp>(www, "TrainSubUserList");
            // The null checks turn a failed parse into parsed=false with a dummy code of 0, so
            // TryFail reports it without dereferencing resp.
            if (TryFail(www, resp != null, resp != null ? resp.Code : 0, resp != null ? resp.Errormsg : null, onFail))
                yield break;

            // A null List produces an empty result and still calls onOk; null items are skipped,
            // so the count can be smaller than resp.List.Count.
            List<TrainUser> list = new List<TrainUser>();
            if (resp.List != null)
            {
                for (int i = 0; i < resp.List.Count; i++)
                {
                    SubUserItem it = resp.List[i];
                    if (it == null) continue;
                    list.Add(ToTrainUser(it));
                }
            }
            Debug.Log("[TrainUserApi] ← TrainSubUserList 成功, 共 " + list.Count + " 条");
            if (onOk != null) onOk(list);
        }

        // ===== TrainSubUserAdd（POST 单条） =====

        /// <summary>
        /// 新增接口遵循「不带 id」：id 不下发（新增 id 自动生成）。
        /// </summary>
        public static IEnumerator Add(TrainUser u, Action onOk, Action<string> onFail)
        {
            WWWForm form = new WWWForm();
            AddAuth(form);
            // Add sends only the seven writable fields; unlike Edit and Delete it sends no id
            // field at all.
            AppendUserFields(form, u);
            WWW www = Post(Constans.TrainSubUserAddUrl, form, "TrainSubUserAdd");
            yield return www;
            BaseResp resp = Parse<BaseResp>(www, "TrainSubUserAdd");
            if (TryFail(www, resp != null, resp != null ? resp.Code : 0, resp != null ? resp.Errormsg : null, onFail))
                yield break;
            Debug.Log("[TrainUserApi] ← TrainSubUserAdd 成功");
            if (onOk != null) onOk();
        }

        // ===== TrainSubUserEdit（POST 单条） =====

        public static IEnumerator Edit(TrainUser u, Action onOk, Action<string> onFail)
        {
            WWWForm form = new WWWForm();
            AddAuth(form);
            // u.id is the string form of the server's integer Id made by ToTrainUser, and it is
            // sent as given.
            form.AddField("id", u.id);
            AppendUserFields(form, u);
            WWW www = Post(Constans.TrainSubUserEditUrl, form, "TrainSubUserEdit");
            yield return www;
            BaseResp resp = Parse<BaseResp>(www, "TrainSubUserEdit");
            if (TryFail(www, resp != null, resp != null ? resp.Code : 0, resp != null ? resp.Errormsg : null, onFail))
                yield break;
            Debug.Log("[TrainUserApi] ← TrainSubUserEdit 成功, id=" + u.id);
            if (onOk != null) onOk();
        }

        // ===== TrainSubUserDelete（POST 单条） =====

        /// <summary>
        /// 删除按 id 精确命中。
        /// </summary>
        public static IEnumerator Delete(TrainUser u, Action onOk, Action<string> onFail)
        {
            WWWForm form = new WWWForm();
            AddAuth(form);
            // Delete needs only the id plus authentication; the trainee's other fields are not
            // sent.
            form.AddField("id", u.id);
            WWW www = Post(Constans.TrainSubUserDeleteUrl, form, "TrainSubUserDelete");
            yield return www;
            BaseResp resp = Parse<BaseResp>(www, "TrainSubUserDelete");
            if (TryFail(www, resp != null, resp != null ? resp.Code : 0, resp != null ? resp.Errormsg : null, onFail))
                yield break;
            Debug.Log("[TrainUserApi] ← TrainSubUserDelete 成功, id=" + u.id);
            if (onOk != null) onOk();
        }

        // ===== TrainSingleCollectAdd（有效训练记录上报） =====

        /// <summary>
        /// 上报一次有效训练（1 次提交一个结果）。
        /// users_sub_id 即受训者 id（与 TrainSubUserList 的 id 同源）。
        /// </summary>
        public static IEnumerator AddSingleCollect(int usersSubId, string trainCategory, string trainSubCategory,
            int clickCount, float totalDurationSec, float accuracyRate, float completionRate,
            Action onOk, Action<string> onFail)
        {
            WWWForm form = new WWWForm();
            AddAuth(form);
            // The int overload of AddField sends the number as its decimal text.
            form.AddField("users_sub_id", usersSubId);
            form.AddField("train_category", trainCategory ?? string.Empty);
            form.AddField("train_sub_category", trainSubCategory ?? string.Empty);
            form.AddField("click_count", clickCount);
            // Durations and rates are sent as given, with no rounding or range clamping here.
            form.AddField("total_duration_sec", FloatStr(totalDurationSec));
            form.AddField("accuracy_rate", FloatStr(accuracyRate));
            form.AddField("completion_rate", FloatStr(completionRate));
            WWW www = Post(Constans.TrainSingleCollectAddUrl, form, "TrainSingleCollectAdd");
            yield return www;
            BaseResp resp = Parse<BaseResp>(www, "TrainSingleCollectAdd");
            if (TryFail(www, resp != null, resp != null ? resp.Code : 0, resp != null ? resp.Errormsg : null, onFail))
                yield break;
            Debug.Log("[TrainUserApi] ← TrainSingleCollectAdd 成功, " + trainCategory + "/" + trainSubCategory);
            if (onOk != null) onOk();
        }

        private static string FloatStr(float v)
        {
            // Invariant culture keeps a dot as the decimal separator; for example 12.5 is sent as
            // 12.5 and not as 12,5 on a device whose culture uses a decimal comma.
            return v.ToString(CultureInfo.InvariantCulture);
        }

        // ===== 内部辅助 =====

        private static void AppendUserFields(WWWForm form, TrainUser u)
        {
            form.AddField("name", u.name ?? string.Empty);
            // Any gender other than 2, including 0 for an unset value, is sent as the male label;
            // after a round trip through ParseSex every non-2 value therefore comes back as 1.
            form.AddField("sex", u.gender == 2 ? "女" : "男");          // 再次强调：服务端要「男/女」
            form.AddField("birth_date", u.birthday ?? string.Empty);
            form.AddField("phone", u.phone ?? string.Empty);
            form.AddField("occupation", u.job ?? string.Empty);
            form.AddField("eye_medical_history", u.eyeHistory ?? string.Empty);
            form.AddField("remark", u.remark ?? string.Empty);
        }

        /// <summary>
        /// The integer Id becomes a string so UserManager can compare ids with string equality, for
        /// example Id 42 becomes "42"; null text fields become empty strings so the UI never
        /// receives null.
        /// </summary>
        public static TrainUser ToTrainUser(SubUserItem it)
        {
            return new TrainUser
            {
                id = it.Id.ToString(),
                name = it.Name ?? string.Empty,
                gender = ParseSex(it.Sex),
                birthday = it.BirthDate ?? string.Empty,
                phone = it.Phone ?? string.Empty,
                job = it.Occupation ?? string.Empty,
                eyeHistory = it.EyeMedicalHistory ?? string.Empty,
                remark = it.Remark ?? string.Empty,
                hidden = (it.Status != 1)   // 服务端 Status=1 正常(可见)；其它视为隐藏
            };
        }

        private static int ParseSex(string s)
        {
            // Both the female label and the text "2" map to 2; null, unknown text and "1" all fall
            // through to 1.
            if (s == "女" || s == "2") return 2;
            return 1;  // 默认按男处理，空值或「男」都是 1
        }

        private static T Parse<T>(WWW www, string apiName) where T : class
        {
            // An empty body returns null without attempting to parse; callers treat every null as
            // a parse failure.
            if (www == null || string.IsNullOrEmpty(www.text)) return null;
            try
            {
                // JsonUtility matches JSON keys to public field names case-sensitively, so a key
                // spelled differently from the response classes below leaves that field at its
                // default value.
                return JsonUtility.FromJson<T>(www.text);
            }
            catch (Exception e)
            {
                Debug.LogWarning("[TrainUserApi] " + apiName + " 解析失败: " + e.Message + " | raw=" + www.text);
                return null;
            }
        }

        // ===== 响应体类型 =====

        [Serializable]
        public class BaseResp
        {
            /// <summary>
            /// TryFail reads Code and Errormsg from here; Servertimestamp is deserialized but not
            /// used in this class.
            /// </summary>
            public int    Code;
            public string Errormsg;
            public long   Servertimestamp;
        }

        [Serializable]
        public class SubUserItem
        {
            /// <summary>
            /// Kept as an int to match the server JSON; ToTrainUser converts it to the string id
            /// used locally.
            /// </summary>
            public int    Id;
            public string Name;
            public string Sex;
            public string BirthDate;
            public string Phone;
            public string Occupation;
            public string EyeMedicalHistory;
            public string Remark;
            /// <summary>
            /// Only 1 is treated as visible; every other value makes the TrainUser hidden.
            /// </summary>
            public int    Status;
            /// <summary>
            /// Creator and Createtime are deserialized but not copied into TrainUser.
            /// </summary>
            public int    Creator;
            public string Createtime;
        }

        [Serializable]
        public class ListResp
        {
            /// <summary>
            /// Carries the same three status fields as BaseResp, so TryFail handles list responses
            /// the same way.
            /// </summary>
            public int    Code;
            public string Errormsg;
            public long   Servertimestamp;
            /// <summary>
            /// Stays null when the response has no list, which FetchList treats as an empty result.
            /// </summary>
            public List<SubUserItem> List;
        }
    }
}
