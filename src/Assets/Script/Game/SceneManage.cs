/*
 * Swaps full-screen views that are built from pooled prefabs named after each SceneType member,
 * and keeps a stack of earlier view indices for back navigation. A new view slides in vertically
 * while the old one slides out. The incoming view becomes CurrentView when its tween ends, and the
 * outgoing view is destroyed when its own tween ends. Start also launches a one-time version check
 * and registers an account check on a timer that Update drives each frame. The account check posts
 * a signed request and sends the user back to the login view when the server rejects it.
 */
using Globe;
using PathologicalGames;
using RalneNex;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneManage : MonoBehaviour
{
    String[] SceneTagArry;
    /// <summary>
    /// Set in the constructor, so instance() returns the most recently constructed component.
    /// </summary>
    static SceneManage _instance;
    GameObject _ThisView = null;
    int currentindex = -1;

    /// <summary>
    /// Ticked from Update, and its time-over event runs OnCheckAccount.
    /// </summary>
    Timer checkaccount = new Timer(60f);
    /// <summary>
    /// Holds the indices of views to return to; BackLastView pops them in reverse order of entry.
    /// </summary>
    Stack<int> SceneStack = new Stack<int>();

    public SceneManage()
    {
        _instance = this;
    }

    public static SceneManage instance()
    {
        return _instance;
    }

    void Start()
    {
        Init();

        checkaccount.SetTimeOverEvent(OnCheckAccount);
        checkaccount.Start();
        StartCoroutine(Trainversincheck());
    }

    private void OnCheckAccount()
    {
        if(Constans.isloged)
        {
            // The check runs only while logged in. Traincheck clears isloged when it fails, which
            // stops later checks.
            StartCoroutine(Traincheck());
        }
    }

    void Update()
    {
        checkaccount.Update(true);
    }

    private void Init()
    {
        //初始化SceneTag
        Type type = typeof(Globe.SceneType);
        // Enum names are copied in declaration order, and (int)SceneType is later used as an index
        // here, so each enum value must equal its declaration position.
        SceneTagArry = new string[Enum.GetNames(type).Length];
        int index = 0;
        foreach (String enumItem in Enum.GetNames(type))
        {
            SceneTagArry[index] = enumItem;
            ++index;
        }

        // The first enum member's prefab is the startup view at index 0.
        _ThisView = NGUITools.AddChild(gameObject, PoolManager.Pools["ViewPool"].prefabs[SceneTagArry[0]].gameObject);
        currentindex = 0;

    }

    public GameObject CurrentView
    {
        get { return _ThisView; }
    }

    float ViewHeight
    {
        get
        {
            // Uses the NGUI root's virtual height when there is one. For example, an activeHeight
            // of 1080 makes a view start at y = 1080 and the old one leave to y = -1080.
            UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
            if (root != null && root.activeHeight > 0)
                return root.activeHeight;
            return Screen.height;
        }
    }

    public void SetMainView(SceneType type)
    {
        // Asking for the current view adds nothing, but the LoginView check below still runs.
        if (currentindex != (int)type)
        {
            // The view being left is pushed. For example, going from 0 to 2 pushes 0, and
            // BackLastView later pops 0.
            SceneStack.Push(currentindex);
            GameObject go = NGUITools.AddChild(gameObject, PoolManager.Pools["ViewPool"].prefabs[SceneTagArry[(int)type]].gameObject);
            go.transform.localPosition = new Vector3(0, ViewHeight, 0);
            TweenPosition.Begin(go, 0.5f, new Vector3(0, 0, 0), false).SetTweenFinished(OnNextTweenFinish).method = UITweener.Method.EaseInOut;
            TweenPosition.Begin(_ThisView, 0.5f, new Vector3(0, -ViewHeight, 0), false).SetTweenFinished(OnLastTweenFinish).method = UITweener.Method.EaseInOut;
            currentindex = (int)type;
        }
        // Runs after the push, so returning to login also discards the entry just pushed, and back
        // navigation from login does nothing.
        if (type == SceneType.LoginView)
            SceneStack.Clear();
    }

    public void BackLastView()
    {
        if (SceneStack.Count > 0)
        {
            currentindex = SceneStack.Pop();
            // Returning slides in the opposite direction: in from below and out upward, over 0.4s
            // instead of 0.5s.
            GameObject go = NGUITools.AddChild(gameObject, PoolManager.Pools["ViewPool"].prefabs[SceneTagArry[currentindex]].gameObject);
            go.transform.localPosition = new Vector3(0, -ViewHeight, 0);
            TweenPosition.Begin(go, 0.4f, new Vector3(0, 0, 0), false).SetTweenFinished(OnNextTweenFinish).method = UITweener.Method.EaseOut;
            TweenPosition.Begin(_ThisView, 0.4f, new Vector3(0, ViewHeight, 0), false).SetTweenFinished(OnLastTweenFinish).method = UITweener.Method.EaseOut;
        }

    }


    private void OnNextTweenFinish(GameObject obj)
    {
        // CurrentView still points to the old view until this tween finishes.
        _ThisView = obj;
    }

    private void OnLastTweenFinish(GameObject obj)
    {
        NGUITools.Destroy(obj);
    }

    public IEnumerator Trainversincheck()
    {
        // The check is delayed by one second after Start and sends an empty form.
        yield return new WaitForSeconds(1);

        WWWForm form = new WWWForm();

        WWW getData = new WWW(Constans.trainversionurl, form);

        yield return getData;

        if (getData.error != null)
        {
            string errorstr = getData.error;
            LodingDlg.Close();
        }
        else
        {
            string sendback = getData.text;
            SF.JsonC json = new SF.JsonC(sendback, "LoginUser");

            int jsoncode = json.GetJsonResult();
            if (jsoncode == 200)
            {
                string versioncode = json.GetValue("Versioncode");
                int version = 0;
                if (int.TryParse(versioncode, out version))
                {
                    // A prompt appears only when the server's Versioncode parses as an int and is
                    // greater than Local_Version. Any other response is ignored.
                    if (Constans.Local_Version < version)
                    {
                        LodingDlg.Close();
                        MessageDlg.ShowMessage("检测到有最新版本,是否需要更新?", null, OnUpdateVersion);
                    }
                }

            }
        }
    }

    void OnUpdateVersion()
    {
        string tmpfile = Application.dataPath;
        // Drops the last path segment of dataPath to get its parent folder. For example,
        // "/a/b/Game_Data" becomes "/a/b/".
        string filePath = tmpfile.Remove(tmpfile.LastIndexOf('/')) + "/";
        Debug.Log(filePath);

        //直接启动更新程序update.exe
        try
        {
            System.Diagnostics.Process.Start(filePath + "update.exe");
            //关闭训练
            Application.Quit();
        }
        catch
        {
        }
    }

    public IEnumerator Traincheck()
    {
        WWWForm form = new WWWForm();
        long TimeStamp = Constans.TimeStamp();
        // Each request sends a fresh timestamp and a 16-character random string, and the sign is
        // computed from the same two values.
        string ramdom = Constans.getRandomString(16);
        form.AddField("userid", Constans._userinfo._userid);
        form.AddField("timestamp", TimeStamp.ToString());
        form.AddField("randomstring", ramdom);
        form.AddField("sign", Constans.GetSign(TimeStamp, ramdom));
        WWW getData = new WWW(Constans.Traincheckurl, form);

        yield return getData;

        if (getData.error != null)
        {
            string errorstr = getData.error;

        }
        else
        {
            string sendback = getData.text;
            SF.JsonC json = new SF.JsonC(sendback, "LoginUser");

            int jsoncode = json.GetJsonResult();
            // Any code other than 200 shows the server's Errormsg, clears the user cache, switches
            // to the login view and marks the user as logged out.
            if (jsoncode != 200)
            {
                MessageDlg.ShowMessage(json.GetValue("Errormsg"));
                UserManager.ClearCache();
                SceneManage.instance().SetMainView(SceneType.LoginView);
                Constans.isloged = false;

            }
            UnityEngine.Debug.Log(sendback);
        }
    }
}
