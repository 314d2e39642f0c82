/*
 * Wraps one server reply: the constructor parses the text once and keeps a detached copy of the
 * root, and the getters read top-level fields. Text that fails to parse is logged and leaves the
 * object marked as not an object. In that case GetJsonResult gives 0, GetJsonErr gives an empty
 * string and GetValue throws KeyNotFoundException.
 */
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace SF
{
    /// <summary>
    /// 服务器返回的 JSON：{Code, Errormsg, Servertimestamp, ...}，Code 为 200 表示成功
    /// </summary>
    public class JsonC
    {
        private readonly JsonElement _root;
        private readonly bool _isobject;

        /// <param name="json">返回的文本</param>
        /// <param name="tag">日志标记（接口名）</param>
        public JsonC(string json, string tag)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                    _root = doc.RootElement.Clone();
                _isobject = _root.ValueKind == JsonValueKind.Object;
            }
            catch (JsonException)
            {
                Debug.LogWarning("[" + tag + "] 返回数据解析失败: " + json);
            }
        }

        /// <summary>
        /// 返回码 Code（缺失时为 0）
        /// </summary>
        public int GetJsonResult()
        {
            JsonElement code;
            if (_isobject && _root.TryGetProperty("Code", out code) && code.ValueKind == JsonValueKind.Number)
                return code.GetInt32();
            return 0;
        }

        /// <summary>
        /// 错误信息 Errormsg
        /// </summary>
        public string GetJsonErr()
        {
            JsonElement err;
            if (_isobject && _root.TryGetProperty("Errormsg", out err))
                return err.ValueKind == JsonValueKind.String ? err.GetString() : err.GetRawText();
            return string.Empty;
        }

        /// <summary>
        /// 顶层字段的文本值；字段不存在时抛出 KeyNotFoundException
        /// </summary>
        public string GetValue(string key)
        {
            JsonElement value;
            if (!_isobject || !_root.TryGetProperty(key, out value))
                throw new KeyNotFoundException("JsonC: 没有字段 " + key);
            // Non-string values come back as raw JSON text, e.g. the number 5 gives "5" and an
            // object gives its full text.
            return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
        }
    }
}
