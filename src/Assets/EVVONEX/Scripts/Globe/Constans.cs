/*
 * Holds process-wide state and helpers for talking to the training server: the signed-in account,
 * the server base address, the endpoint addresses built from it, and the request signature.
 * ServerUrl reads StreamingAssets/server.txt on first use and caches it. Each endpoint property
 * joins that base with its route on every read, so setting ServerUrl before any read skips the
 * file. GetSign hashes the account id, a timestamp and a random string together with the account
 * token, so _userinfo must hold the signed-in account before anything is signed. The rest are
 * small helpers for arrays and for mapping the mouse to texture pixels.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Globe
{
    /// <summary>
    /// 全局常量：当前登录账号、训练服务器的接口地址、签名与摘要工具
    /// </summary>
    public static class Constans
    {
        //客户端版本号，与服务器的 Versioncode 比较
        public const int Local_Version = 1;

        //当前登录的账号（登录前为空账号）
        public static UserInfo _userinfo = new UserInfo();

        //没有模块权限时的提示（登录时由服务器下发）
        public static string ErrorPermissionsNotice = "您没有该训练模块的权限";

        /// <summary>
        /// The Player games command refuses to open GameView while this is false.
        /// </summary>
        public static bool isloged = false;

        #region 服务器地址
        /// <summary>
        /// Null until ServerUrl is first read; setting it first means server.txt is never read.
        /// </summary>
        private static string _serverurl;

        /// <summary>
        /// 训练服务器地址，读自 StreamingAssets/server.txt
        /// </summary>
        public static string ServerUrl
        {
            get
            {
                // Only null triggers the file read, so an empty value is kept as is. If server.txt
                // is missing the read throws, nothing is cached, and the next read tries again.
                if (_serverurl == null)
                    _serverurl = File.ReadAllText(Application.streamingAssetsPath + "/server.txt").Trim();
                return _serverurl;
            }
            set { _serverurl = value; }
        }

        private static string Url(string api)
        {
            // TrimEnd drops any trailing slashes so the join always has exactly one, e.g. base
            // "x/" with "train/login" gives "x/train/login".
            return ServerUrl.TrimEnd('/') + "/" + api;
        }

        /// <summary>
        /// Every endpoint is rebuilt on each read, so a changed ServerUrl takes effect at once.
        /// </summary>
        public static string TrainloginUrl { get { return Url("train/login"); } }
        public static string Traincheckurl { get { return Url("train/check"); } }
        public static string trainversionurl { get { return Url("train/version"); } }
        public static string gamelist { get { return Url("game/list"); } }
        public static string TrainSubUserListUrl { get { return Url("train/subuser/list"); } }
        public static string TrainSubUserAddUrl { get { return Url("train/subuser/add"); } }
        public static string TrainSubUserEditUrl { get { return Url("train/subuser/edit"); } }
        public static string TrainSubUserDeleteUrl { get { return Url("train/subuser/delete"); } }
        public static string TrainSingleCollectAddUrl { get { return Url("train/singlecollect/add"); } }
        public static string TrainEditPasswordUrl { get { return Url("train/editpassword"); } }
        public static string TrainReportAddUrl { get { return Url("train/report/add"); } }
        public static string TrainReportEditUrl { get { return Url("train/report/edit"); } }
        public static string TrainReportGetUrl { get { return Url("train/report/get"); } }
        public static string TrainReportListUrl { get { return Url("train/report/list"); } }
        #endregion

        #region 签名
        /// <summary>
        /// 字符串的 MD5（32 位小写十六进制）
        /// </summary>
        public static string md5(string str)
        {
            using (MD5 md = MD5.Create())
            {
                // The hash is taken over the UTF-8 bytes and written as two lowercase hex digits
                // per byte, so 16 bytes give 32 characters.
                byte[] hash = md.ComputeHash(Encoding.UTF8.GetBytes(str));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// 当前 Unix 时间戳（秒）
        /// </summary>
        public static long TimeStamp()
        {
            // Whole seconds counted in UTC, so the local time zone does not change the value.
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// One shared generator, so successive calls continue a single sequence instead of
        /// reseeding.
        /// </summary>
        private static readonly System.Random _random = new System.Random();

        /// <summary>
        /// 指定长度的随机字符串（字母和数字）
        /// </summary>
        public static string getRandomString(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            StringBuilder sb = new StringBuilder();
            // Each character is drawn uniformly from the 62 in chars; a length of 0 or less gives
            // an empty string.
            for (int i = 0; i < length; i++)
                sb.Append(chars[_random.Next(chars.Length)]);
            return sb.ToString();
        }

        /// <summary>
        /// 请求签名：md5(userid + timestamp + randomstring + 登录令牌)
        /// </summary>
        public static string GetSign(long timestamp, string randomstring)
        {
            // The long becomes decimal text with no separators, e.g. id "7", timestamp 100, random
            // "ab" and token "t" hash the string "7100abt".
            return md5(_userinfo._userid + timestamp + randomstring + _userinfo._autoken);
        }
        #endregion

        //视标四个朝向的旋转角度（Graph_Rotation 为下标）
        public static readonly float[] RotationArry = new float[] { 0f, 90f, 180f, 270f };

        #region 工具
        public static void SwapInt(ref int a, ref int b)
        {
            int t = a;
            a = b;
            b = t;
        }

        /// <summary>
        /// 打印数组
        /// </summary>
        public static void LogArry(int[] arry)
        {
            Debug.Log(string.Join(",", arry));
        }

        /// <summary>
        /// 数组是否是乱序的（不是从小到大排好的）
        /// </summary>
        public static bool isdisorganize(int[] arry)
        {
            // Only adjacent pairs are compared, and only a strict drop counts, so equal neighbours
            // pass, and empty or one-element arrays give false.
            for (int i = 1; i < arry.Length; i++)
            {
                if (arry[i] < arry[i - 1])
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 鼠标在被点中的贴图上的像素坐标（左下角为原点）
        /// </summary>
        public static Vector2 GetMousePos(GameObject obj, int texWidth)
        {
            UIWidget widget = obj.GetComponent<UIWidget>();
            // Maps the mouse from screen space into the object's local space through the NGUI UI
            // camera.
            Vector3 local = obj.transform.InverseTransformPoint(UICamera.mainCamera.ScreenToWorldPoint(Input.mousePosition));
            // localCorners[0] is the widget's bottom-left corner, the origin for the pixel
            // coordinates.
            Vector3 corner = widget.localCorners[0];
            // Both axes use the width ratio, e.g. a 512-pixel texture on a 256-wide widget gives
            // scale 2, so a point 10 units right of the corner is pixel x 20.
            float scale = (float)texWidth / widget.width;
            return new Vector2((local.x - corner.x) * scale, (local.y - corner.y) * scale);
        }

        /// <summary>
        /// 像素坐标处的颜色
        /// </summary>
        public static Color GetMousePosColor(Vector2 pos, Color[] colors, int texWidth)
        {
            // Row-major with truncated coordinates, e.g. pos (3.7, 2.2) with width 100 reads
            // colors[203]; pos must lie inside the texture.
            return colors[(int)pos.y * texWidth + (int)pos.x];
        }
        #endregion
    }
}
