// Stand-in for the training server: the HTTP listener on 127.0.0.1, the form/JSON protocol, the request signing
// (codes 101-107) and the hooks the tests use. The endpoints themselves are in Endpoints.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

namespace TrainServer
{
    public sealed partial class Server : IDisposable
    {
        sealed class ApiError : Exception
        {
            public readonly int Code;
            public ApiError(int code, string message) : base(message) { Code = code; }
        }

        delegate void Handler(Account a, Dictionary<string, string> form, Dictionary<string, object> reply);

        static readonly JsonSerializerOptions ReplyJson = new JsonSerializerOptions
        {
            IncludeFields = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        readonly object _lock = new object();
        readonly string _file;
        readonly HttpListener _listener = new HttpListener();
        readonly Dictionary<string, Handler> _signed;
        Thread _thread;

        public Server(int port, string dataFile)
        {
            _file = dataFile;
            Url = "http://127.0.0.1:" + port + "/";
            Data = Store.Load(dataFile);
            Versioncode = 1;
            _listener.Prefixes.Add(Url);
            _signed = new Dictionary<string, Handler>
            {
                { "/train/check", delegate { } },
                { "/train/editpassword", EditPassword },
                { "/train/subuser/list", SubuserList },
                { "/train/subuser/add", SubuserAdd },
                { "/train/subuser/edit", SubuserEdit },
                { "/train/subuser/delete", SubuserDelete },
                { "/train/singlecollect/add", CollectAdd },
                { "/train/report/add", ReportAdd },
                { "/train/report/get", ReportGet },
                { "/train/report/list", ReportList },
                { "/train/report/edit", ReportEdit },
            };
        }

        public string Url { get; private set; }

        /// <summary>The stored data, for assertions (read it between requests).</summary>
        public Store Data { get; private set; }

        /// <summary>The version /train/version answers.</summary>
        public int Versioncode { get; set; }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Loop) { IsBackground = true, Name = "TrainServer" };
            _thread.Start();
        }

        public void Dispose()
        {
            _listener.Close();
            if (_thread != null) _thread.Join(2000);
        }

        /// <summary>Test hook: sets the account's MenuPermissions (accounts have none by default).</summary>
        public void Grant(string loginname, string menuPermissions)
        {
            lock (_lock) { Find(loginname).MenuPermissions = menuPermissions ?? ""; Data.Save(_file); }
        }

        /// <summary>Test hook: from now on login and the account check of this account fail.</summary>
        public void Invalidate(string loginname)
        {
            lock (_lock) { Find(loginname).Invalid = true; Data.Save(_file); }
        }

        /// <summary>Lowercase hex MD5 of the UTF-8 bytes.</summary>
        public static string Md5(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in MD5.HashData(Encoding.UTF8.GetBytes(text ?? ""))) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        Account Find(string loginname)
        {
            Account a = Data.Accounts.Find(x => x.Loginname == loginname);
            if (a == null) throw new ArgumentException("no account " + loginname);
            return a;
        }

        void Loop()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); }
                catch (Exception) { if (_listener.IsListening) continue; return; }
                ThreadPool.QueueUserWorkItem(delegate { Serve(ctx); });
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
            byte[] json;
            try
            {
                string body;
                using (StreamReader r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
                json = Handle(ctx.Request.HttpMethod, path, ParseForm(body));
            }
            catch (Exception e)
            {
                Console.WriteLine("[TrainServer] " + path + " error: " + e);
                json = JsonSerializer.SerializeToUtf8Bytes(Reply(500, "服务器内部错误"), ReplyJson);
            }
            try
            {
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = json.Length;
                ctx.Response.OutputStream.Write(json, 0, json.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }   // the client went away
        }

        /// <summary>Runs one request under the store lock and returns the JSON reply.</summary>
        byte[] Handle(string method, string path, Dictionary<string, string> form)
        {
            Dictionary<string, object> reply = Reply(200, "");
            lock (_lock)
            {
                bool dirty = false;
                try
                {
                    Handler h;
                    if (method != "POST") throw new ApiError(405, "只支持 POST");
                    if (path == "/train/version") reply["Versioncode"] = Versioncode;
                    else if (path == "/train/login") { Login(form, reply); dirty = true; }
                    else if (!_signed.TryGetValue(path, out h)) throw new ApiError(404, "接口不存在");
                    else
                    {
                        Account a = Authenticate(form);
                        dirty = true;
                        h(a, form, reply);
                    }
                }
                catch (ApiError e) { reply = Reply(e.Code, e.Message); }
                finally { if (dirty) Data.Save(_file); }
                Console.WriteLine("[TrainServer] " + path + " -> " + reply["Code"] + " " + reply["Errormsg"]);
                return JsonSerializer.SerializeToUtf8Bytes(reply, ReplyJson);
            }
        }

        static Dictionary<string, object> Reply(int code, string errormsg)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            d["Code"] = code;
            d["Errormsg"] = errormsg;
            d["Servertimestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return d;
        }

        static Dictionary<string, string> ParseForm(string body)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                if (!form.ContainsKey(key)) form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }

        static string F(Dictionary<string, string> form, string key)
        {
            string v;
            return form.TryGetValue(key, out v) ? v : "";
        }

        static bool HexEquals(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Checks userid/timestamp/randomstring/sign in the documented order; returns the calling account.</summary>
        Account Authenticate(Dictionary<string, string> form)
        {
            string userid = F(form, "userid"), ts = F(form, "timestamp"), rs = F(form, "randomstring"), sign = F(form, "sign");
            if (userid == "" || ts == "" || rs == "" || sign == "") throw new ApiError(101, "缺少参数");
            Account a = Data.Accounts.Find(x => x.Userid == userid && x.Authtoken != null);
            if (a == null) throw new ApiError(102, "userid 无效");
            if (a.Invalid) throw new ApiError(102, "账号已失效，请重新登录");
            long t;
            if (!long.TryParse(ts, NumberStyles.AllowLeadingSign, Inv, out t)) throw new ApiError(103, "timestamp 无效");
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            if (t < now - 1800 || t > now + 1800) throw new ApiError(104, "timestamp 超时30分钟");
            if (rs.Length != 16) throw new ApiError(105, "randomstring 必须是16位");
            if (rs == a.LastRandomstring) throw new ApiError(106, "randomstring 与上次重复");
            if (!HexEquals(sign, Md5(userid + t.ToString(Inv) + rs + a.Authtoken))) throw new ApiError(107, "sign 签名校验失败");
            a.LastRandomstring = rs;
            return a;
        }
    }
}
