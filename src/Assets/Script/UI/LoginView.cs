/*
 * Holds the logged-in user's data and drives the login screen. Init finds the inputs and restores
 * remembered credentials, and OnLogin checks the fields and hashes the password. The LoginUser
 * coroutine then posts the credentials, parses the reply into Globe.Constans._userinfo, saves
 * remember-me state and, after a one-second pause, switches to the choose view. The password is
 * hashed with md5 before it is sent or stored.
 */
using UnityEngine;
using System.Collections;






public class UserInfo
{
    public string _name;
    public string _autoken;
    public string _userid;
    /// <summary>
    /// A single string; GameView looks up entries such as TrainGameC1 in it by substring search.
    /// </summary>
    public string _MenuPermissions;
    public string _about;

    public UserInfo(string name, string autoken, string userid, string MenuPermissions, string about)
    {
        _name = name;
        _autoken = autoken;
        _userid = userid;
        _MenuPermissions = MenuPermissions;
        _about = about;
    }

    /// <summary>
    /// Every field starts as an empty string, not null.
    /// </summary>
    public UserInfo()
    {
        _name = string.Empty;
        _autoken = string.Empty;
        _userid = string.Empty;
        _MenuPermissions = string.Empty;
        _about = string.Empty;
    }

    public override string ToString()
    {
        return string.Format("[UserInfo: _name={0}, _autoken={1}, _userid={2}, _MenuPermissions={3}, _about={4}]", _name, _autoken, _userid, _MenuPermissions, _about);
    }
}

public class LoginView : BaseView
{
    private UIButton _LoginBtn;
    private UIInput _AccountInput;
    private UIInput _PasswordInput;
    private UIToggle isRemember;
    private string _RemberPass = string.Empty;   //记住的密码（md5 值，不存明文）

    // Use this for initialization
    public override void Init()
    {
        _LoginBtn = transform.Find("LoginBth").GetComponent<UIButton>();
        _AccountInput = transform.Find("Account").GetComponent<UIInput>();
        _PasswordInput = transform.Find("Password").GetComponent<UIInput>();
        isRemember = transform.Find("RemberPassTog").GetComponent<UIToggle>();
        _LoginBtn.onClick.Add(new EventDelegate(this.OnLogin));
        this.InitTopView();
        GetRemberInfo();
    }

    private void GetRemberInfo()
    {
        // The flag is set to 1 only after a successful login with the toggle on; 0 or a missing
        // key leaves the fields empty.
        int rember = PlayerPrefs.GetInt(Globe.PlayerPrefsKey.isrember, 0);
        if (rember == 1)
        {
            isRemember.value = true;
            _AccountInput.value = PlayerPrefs.GetString(Globe.PlayerPrefsKey.account, string.Empty);
            _RemberPass = PlayerPrefs.GetString(Globe.PlayerPrefsKey.password, string.Empty);
            // The password box shows the stored hash; OnLogin recognises it by comparing with
            // _RemberPass and does not hash it again.
            _PasswordInput.value = _RemberPass;
        }
    }

    /// <summary>
    /// Unchecking only clears the flag; the saved account and hash stay in PlayerPrefs but are not
    /// loaded while the flag is 0.
    /// </summary>
    private void SetRemberInfo(string password)
    {
        if (isRemember.value)
        {
            PlayerPrefs.SetInt(Globe.PlayerPrefsKey.isrember, 1);
            PlayerPrefs.SetString(Globe.PlayerPrefsKey.account, _AccountInput.value);
            PlayerPrefs.SetString(Globe.PlayerPrefsKey.password, password);
        }
        else
        {
            PlayerPrefs.SetInt(Globe.PlayerPrefsKey.isrember, 0);
        }
    }

    private void OnLogin()
    {
        if (_AccountInput.value.Length == 0)
        {
            MessageDlg.ShowMessage("请输入账号");
            return;
        }

        if (_PasswordInput.value.Length == 0)
        {
			MessageDlg.ShowMessage ("请输入密码");
            return;
        }
        LodingDlg.Show("登录中..", null, 20);
        //输入框里仍是记住的密码时，它已是 md5 值
        string password = _PasswordInput.value == _RemberPass ? _RemberPass : Globe.Constans.md5(_PasswordInput.value);
        // The coroutine runs on this component, so it stops if the view is disabled or destroyed.
        StartCoroutine(LoginUser(_AccountInput.value, password));
    }

    public IEnumerator LoginUser(string account, string password)
    {
        WWWForm form = new WWWForm();
        form.AddField("loginname", account);
        form.AddField("password", password);
        WWW getData = new WWW(Globe.Constans.TrainloginUrl, form);
        yield return getData;
        // A transport failure closes the loading dialog and shows a generic network message; the
        // error text itself is not shown.
        if (getData.error != null)
        {
            LodingDlg.Close();
            string err = getData.error;
			MessageDlg.ShowMessage("连接网络失败");
        }
        else
        {
            string json = getData.text;
            SF.JsonC jsonCT = new SF.JsonC(json, "LoginUser");
			int code = jsonCT.GetJsonResult();
            // A reply is accepted only when its result code is 200; otherwise the server's error
            // text is shown.
            if (code != 200)
            {
                LodingDlg.Close();
                string body = jsonCT.GetJsonErr();
                MessageDlg.ShowMessage("登录失败:" + body);
            }
            else
            {
                string about = string.Empty;
                // About is optional: if reading it throws, the user still logs in with an empty
                // about text.
                try
                {
                    about = jsonCT.GetValue("About");
                }
                catch
                {
                    about = string.Empty;
                }
                // The user info and permission notice are set before ChangeView, so the next view
                // can read them.
                Globe.Constans._userinfo = new UserInfo(jsonCT.GetValue("Nicename"),
                                                        jsonCT.GetValue("Authtoken"),
                                                        jsonCT.GetValue("Userid"),
                                                        jsonCT.GetValue("MenuPermissions"),
                                                        about);
                Globe.Constans.ErrorPermissionsNotice = jsonCT.GetValue("ErrorPermissionsNotice");
                // Remember-me is saved only after a successful login, with the hashed password.
                SetRemberInfo(password);
                StartCoroutine(ChangeView());
            }
        }
    }

    public IEnumerator ChangeView()
    {
        // Keeps the loading dialog up for one more second before switching views; isloged is set
        // only after SetMainView returns.
        yield return new WaitForSeconds(1);
        LodingDlg.Close();
        SceneManage.instance().SetMainView(Globe.SceneType.ChooseView);
		Globe.Constans.isloged = true;
    }

    /// <summary>
    /// Posts the user id to the game list URL and logs the reply; nothing is kept from it.
    /// </summary>
    public IEnumerator FetchGameList(string userid)
    {
        WWWForm form = new WWWForm();
        form.AddField("userid", userid);
        WWW getData = new WWW(Globe.Constans.gamelist, form);
        yield return getData;
        if (getData.error != null)
        {
            string err = getData.error;
            Debug.Log("连接网络失败");
        }
        else
        {
            string json = getData.text;
            SF.JsonC jsonCT = new SF.JsonC(json, "LoginUser");
            int code = jsonCT.GetJsonResult();
            Debug.Log(json);
            if (code != 200)
            {
                string body = jsonCT.GetJsonErr();
            }
        }
    }

	private void Start()
	{
		Init();
	}


    void Update()
    {

    }
}
