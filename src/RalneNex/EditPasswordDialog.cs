/*
 * Builds and runs a modal change-password dialog in NGUI. The static Show creates one instance,
 * and Build lays out a full-screen mask and the form above every existing panel, with the buttons
 * wired to OnSubmit or Close. OnSubmit validates the three inputs locally and only then starts the
 * Submit coroutine. Submit posts the old and new passwords together with the auth fields and
 * interprets the JSON reply. The static _instance keeps Show from opening a second dialog, and
 * _submitting blocks both resubmission and closing while a request is pending.
 */
using System;
using System.Collections;
using UnityEngine;

namespace RalneNex
{
    public class EditPasswordDialog : MonoBehaviour
    {
        /// <summary>
        /// The reply code treated as success. Any other Code shows the server's message or a
        /// generic failure text that includes the code.
        /// </summary>
        const int CodeSuccess = 200;

        /// <summary>
        /// The characters CheckPassword counts as special. Anything that is not an ASCII digit, an
        /// ASCII letter or one of these is rejected.
        /// </summary>
        const string SpecialChars = "!@#$%^&*()_+-=[]{}|;:,.<>?/~";

        /// <summary>
        /// Set by Show and cleared by Close or OnDestroy. While it is non-null, Show does nothing.
        /// </summary>
        static EditPasswordDialog _instance;

        UIPanel _panel;
        Transform _screen;
        /// <summary>
        /// _w and _h hold the screen size in the 1920x1080 design space that all the layout
        /// coordinates below use.
        /// </summary>
        float _w;
        float _h;
        int _depth;

        UIInput _oldInput;
        UIInput _newInput;
        UIInput _confirmInput;
        UILabel _tipLabel;
        bool _submitting;

        /// <summary>
        /// If no scene manager exists, the object stays at the scene root. The local transform is
        /// reset either way, so the dialog starts at its parent's origin.
        /// </summary>
        public static void Show()
        {
            if (_instance != null) return;

            var go = new GameObject("EditPasswordDialog");
            go.layer = UIFactory.UILayer;
            var sceneManage = SceneManage.instance();
            if (sceneManage != null)
                go.transform.SetParent(sceneManage.transform, false);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;

            _instance = go.AddComponent<EditPasswordDialog>();
            _instance.Build();
        }

        void Build()
        {
            // Takes the highest depth among the current panels and adds 10, so the dialog draws
            // above everything already open.
            var maxDepth = 0;
            var panels = FindObjectsOfType<UIPanel>();
            for (var i = 0; i < panels.Length; i++)
                if (panels[i] != null && panels[i].depth > maxDepth) maxDepth = panels[i].depth;
            _depth = maxDepth + 10;

            _panel = gameObject.AddComponent<UIPanel>();
            _panel.depth = _depth;
            _panel.showInPanelTool = false;

            Vector2 topLeft;
            Vector2 size;
            UIFactory.GetScreenRect(transform, out topLeft, out size);
            // Scales the layout uniformly so the 1920x1080 design fits the screen. A 1280x720
            // screen gives a scale of 0.667 and a design space of 1920x1080, while a 2560x1080
            // screen gives a scale of 1 and a design width of 2560. The 0.2 floor bounds the scale
            // on a very small rect.
            float screenScale = Mathf.Min(size.x / 1920f, size.y / 1080f);
            if (screenScale < 0.2f) screenScale = 0.2f;
            _w = size.x / screenScale;
            _h = size.y / screenScale;

            _screen = UIFactory.Node(transform, "Screen").transform;
            _screen.localPosition = new Vector3(topLeft.x, topLeft.y, 0);
            _screen.localScale = new Vector3(screenScale, screenScale, 1);

            // The mask reaches 1200 units past every edge and gets a collider, so it covers the
            // whole screen and catches clicks meant for panels underneath.
            var mask = UIFactory.Img(_screen, "Mask", -1200f, -1200f, _w + 2400f, _h + 2400f,
                new Color(0f, 0f, 0f, 0.72f), 0);
            NGUITools.AddWidgetCollider(mask.gameObject);

            const float dlgW = 680f;
            const float dlgH = 520f;
            // Centres the dialog in the design space. The value is clamped at 0, so on a screen
            // smaller than the dialog it pins to the origin edge rather than going negative.
            var dlgX = Mathf.Max(0f, (_w - dlgW) * 0.5f);
            var dlgY = Mathf.Max(0f, (_h - dlgH) * 0.5f);

            UIFactory.Img(_screen, "DlgBg", dlgX, dlgY, dlgW, dlgH, new Color(0.11f, 0.18f, 0.28f, 1f), 2);
            UIFactory.Img(_screen, "DlgTitleBg", dlgX, dlgY, dlgW, 72f, UIFactory.HeaderBg, 3);
            UIFactory.Img(_screen, "DlgTitleLine", dlgX, dlgY + 72f, dlgW, 2f, UIFactory.CardLine, 3);
            UIFactory.TextVC(_screen, "DlgTitle", dlgX + 28f, dlgY, (int)dlgW - 150, 72, "修改密码", 30,
                Color.white, NGUIText.Alignment.Left, 4);
            UIFactory.Btn(_screen, "DlgClose", dlgX + dlgW - 96f, dlgY + 13f, 72f, 46f, "关闭", UIFactory.BtnGray,
                Color.white, 24, Close, 4);

            const float fieldW = 504f;
            var fieldX = dlgX + 140f;

            UIFactory.TextVC(_screen, "OldTip", dlgX + 30f, dlgY + 96f, 110, 54, "旧密码", 26,
                UIFactory.TextDim, NGUIText.Alignment.Left, 4);
            _oldInput = UIFactory.Inp(_screen, "OldInput", fieldX, dlgY + 96f, (int)fieldW, 54, "请输入旧密码", false, 4);

            UIFactory.TextVC(_screen, "NewTip", dlgX + 30f, dlgY + 172f, 110, 54, "新密码", 26,
                UIFactory.TextDim, NGUIText.Alignment.Left, 4);
            _newInput = UIFactory.Inp(_screen, "NewInput", fieldX, dlgY + 172f, (int)fieldW, 54, "请输入新密码", false, 4);

            UIFactory.Text(_screen, "PwdHint", fieldX, dlgY + 234f, (int)fieldW, 24,
                "8-32位，须同时包含数字、字母和特殊字符", 20, UIFactory.TextDim, NGUIText.Alignment.Left, 4);

            UIFactory.TextVC(_screen, "ConfirmTip", dlgX + 30f, dlgY + 268f, 110, 54, "确认密码", 26,
                UIFactory.TextDim, NGUIText.Alignment.Left, 4);
            _confirmInput = UIFactory.Inp(_screen, "ConfirmInput", fieldX, dlgY + 268f, (int)fieldW, 54, "请再次输入新密码",
                false, 4);

            // All three fields mask their text and cap input at 32 characters, which matches
            // CheckPassword's upper limit. They apply no NGUI validation, so punctuation reaches
            // CheckPassword unchanged.
            _oldInput.inputType = UIInput.InputType.Password;
            _newInput.inputType = UIInput.InputType.Password;
            _confirmInput.inputType = UIInput.InputType.Password;
            _oldInput.characterLimit = 32;
            _newInput.characterLimit = 32;
            _confirmInput.characterLimit = 32;
            _oldInput.validation = UIInput.Validation.None;
            _newInput.validation = UIInput.Validation.None;
            _confirmInput.validation = UIInput.Validation.None;

            // Starts empty. Tip writes validation errors, progress text and server messages here.
            _tipLabel = UIFactory.TextVC(_screen, "TipLabel", dlgX + 30f, dlgY + 340f, (int)dlgW - 60, 40, string.Empty,
                24, new Color(1f, 0.62f, 0.55f, 1f), NGUIText.Alignment.Left, 4);

            const float btnW = 150f;
            const float btnH = 56f;
            UIFactory.Btn(_screen, "OkBtn", dlgX + dlgW - 340f, dlgY + dlgH - 84f, btnW, btnH, "确定",
                UIFactory.BtnGreen, Color.white, 28, OnSubmit, 4);
            UIFactory.Btn(_screen, "CancelBtn", dlgX + dlgW - 180f, dlgY + dlgH - 84f, btnW, btnH, "取消",
                UIFactory.BtnGray, Color.white, 28, Close, 4);
        }

        void Tip(string msg)
        {
            if (_tipLabel != null) _tipLabel.text = msg ?? string.Empty;
        }

        /// <summary>
        /// The checks run in a fixed order and stop at the first failure: old password present, new
        /// password present, confirmation matches, new differs from old, then the composition
        /// rules. Because the match check runs before CheckPassword, an empty confirmation reports
        /// a mismatch rather than a format error.
        /// </summary>
        void OnSubmit()
        {
            if (_submitting) return;

            var oldPwd = _oldInput != null ? _oldInput.value : string.Empty;
            var newPwd = _newInput != null ? _newInput.value : string.Empty;
            var confirmPwd = _confirmInput != null ? _confirmInput.value : string.Empty;

            if (string.IsNullOrEmpty(oldPwd))
            {
                Tip("请输入旧密码");
                return;
            }
            if (string.IsNullOrEmpty(newPwd))
            {
                Tip("请输入新密码");
                return;
            }
            if (newPwd != confirmPwd)
            {
                Tip("两次输入的新密码不一致");
                return;
            }
            if (newPwd == oldPwd)
            {
                Tip("新密码不能与旧密码相同");
                return;
            }

            var pwdError = CheckPassword(newPwd);
            if (pwdError != null)
            {
                Tip(pwdError);
                return;
            }

            StartCoroutine(Submit(oldPwd, newPwd));
        }

        /// <summary>
        /// Sets _submitting before the request, so further clicks and Close are ignored. The flag
        /// is cleared as soon as the response arrives, before any outcome is handled, so every
        /// failure path leaves the dialog ready for another attempt.
        /// </summary>
        IEnumerator Submit(string oldPwd, string newPwd)
        {
            _submitting = true;
            Tip("正在提交...");

            var form = new WWWForm();
            TrainUserApi.AddAuth(form);
            form.AddField("oldpassword", oldPwd);
            form.AddField("newpassword", newPwd);

            // Passing a WWWForm makes this a POST carrying the auth fields and both passwords.
            var www = new WWW(Globe.Constans.TrainEditPasswordUrl, form);
            yield return www;
            _submitting = false;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning("[EditPassword] 网络错误: " + www.error);
                Tip("连接网络失败，请稍后重试");
                yield break;
            }

            ApiResp resp = null;
            // A malformed body is logged with its raw text and then handled like a null result.
            // JsonUtility matches field names exactly, so the reply must use the keys Code,
            // Errormsg and Servertimestamp.
            try
            {
                resp = JsonUtility.FromJson<ApiResp>(www.text);
            }
            catch (Exception e)
            {
                Debug.LogWarning("[EditPassword] 返回解析失败: " + e.Message + " | raw=" + www.text);
            }
            if (resp == null)
            {
                Tip("返回数据解析失败");
                yield break;
            }
            if (resp.Code != CodeSuccess)
            {
                var msg = string.IsNullOrEmpty(resp.Errormsg) ? "修改密码失败(code=" + resp.Code + ")" : resp.Errormsg;
                Debug.LogWarning("[EditPassword] 失败 code=" + resp.Code + " msg=" + msg);
                Tip(msg);
                yield break;
            }

            // The remembered password is replaced only when the remember flag is 1. It is stored
            // as Globe.Constans.md5 of the new password.
            if (PlayerPrefs.GetInt(Globe.PlayerPrefsKey.isrember, 0) == 1)
                PlayerPrefs.SetString(Globe.PlayerPrefsKey.password, Globe.Constans.md5(newPwd));

            Debug.Log("[EditPassword] 修改成功");
            // This works only because _submitting was already cleared above; otherwise Close would
            // return without destroying the dialog.
            Close();
            MessageDlg.ShowMessage("密码修改成功");
        }

        /// <summary>
        /// Returns null when the password is valid, otherwise the first problem found. Length
        /// outside 8 to 32 is checked first. Next, any character outside the digit, letter and
        /// special sets is reported as soon as the scan meets it. Finally, a missing digit, letter
        /// or special character is reported, in that order. For example, "abc12345" passes length
        /// and charset but returns the missing-special-character message, and "abc 1234!" fails on
        /// the space.
        /// </summary>
        static string CheckPassword(string pwd)
        {
            if (pwd.Length < 8) return "新密码不能少于8位";
            if (pwd.Length > 32) return "新密码不能多于32位";

            var hasDigit = false;
            var hasLetter = false;
            var hasSpecial = false;
            for (var i = 0; i < pwd.Length; i++)
            {
                var c = pwd[i];
                if (c >= '0' && c <= '9') hasDigit = true;
                else if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z')) hasLetter = true;
                else if (SpecialChars.IndexOf(c) >= 0) hasSpecial = true;
                else return "密码只能由字母、数字和特殊字符组成";
            }
            if (!hasDigit) return "密码必须包含数字";
            if (!hasLetter) return "密码必须包含字母";
            if (!hasSpecial) return "密码必须包含特殊字符";
            return null;
        }

        /// <summary>
        /// Does nothing while a request is pending. Otherwise it clears the singleton and destroys
        /// the whole dialog object, panel included.
        /// </summary>
        public void Close()
        {
            if (_submitting) return;
            if (_instance == this) _instance = null;
            Destroy(gameObject);
        }

        /// <summary>
        /// Also clears the singleton when the object is destroyed some other way, such as with its
        /// parent, so that Show can open a new dialog afterwards.
        /// </summary>
        void OnDestroy()
        {
            if (_instance == this) _instance = null;
        }

        /// <summary>
        /// The shape of the JSON reply. Servertimestamp is parsed but not read in this dialog.
        /// </summary>
        [Serializable]
        public class ApiResp
        {
            public int Code;
            public string Errormsg;
            public long Servertimestamp;
        }
    }
}
