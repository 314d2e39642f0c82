/*
 * Sends one training result per call to the server for the selected trainee. The upload runs as a
 * TrainUserApi.AddSingleCollect coroutine on a hidden host object that lives across scenes.
 * Outcomes only reach the log: nothing is retried or stored locally. EnsureSelectedUser is the
 * gate a training screen checks before starting, so that a later Report call has a trainee to
 * attach to.
 */
using RalneNex;
using UnityEngine;

/// <summary>
/// 训练数据上报。
///
/// 纯静态、不需要挂到任何物体上：用 RuntimeInitializeOnLoadMethod 在场景加载前自动
/// 建出一个挂着 DontDestroyOnLoad 的常驻协程宿主，
/// 任何训练管理器里调一行 TrainCollect.Report(...) 即可。
/// </summary>
public static class TrainCollect
{
    /// <summary>是否已选中受训者。</summary>
    public static bool HasSelectedUser
    {
        get { return !string.IsNullOrEmpty(RalneNex.UserManager.SelectedUserId); }
    }

    /// <summary>开始训练前的前置检查：没选中受训者就弹窗提示。
    /// 返回 true 表示已选中、可以开始；false 表示拦住了（不要开始训练）。</summary>
    public static bool EnsureSelectedUser()
    {
        if (HasSelectedUser)
            return true;

        Debug.LogWarning("[TrainCollect] 未选中受训者，已阻止开始训练（训练数据无处归属）");
        // The prompt appears only when a MessageDlg instance exists; the warning is logged and
        // false is returned either way.
        if (MessageDlg.Instance() != null)
            MessageDlg.ShowMessage("还没有选择受训者，本次训练数据无法上传。\n请先返回【管理】选中受训者，再开始训练。");
        return false;
    }

    static CollectRunner _runner;

    /// <summary>上报一次训练数据：品类、点击次数、总时长（秒）、正确率、完成率。
    /// 未选中受训者或受训者 id 不是数字时本次不上报，只打印提示。</summary>
    public static void Report(string trainCategory, string trainSubCategory,
                              int clickCount = 0, float totalDurationSec = 0f,
                              float accuracyRate = 0f, float completionRate = 0f)
    {
        string userIdText = RalneNex.UserManager.SelectedUserId;
        if (string.IsNullOrEmpty(userIdText))
        {
            Debug.LogWarning("[TrainCollect] 未选中受训者，跳过上报: " + trainCategory + "/" + trainSubCategory);
            return;
        }

        int usersSubId;
        // The selected id is held as text but the upload takes an int, so an id that does not
        // parse is skipped instead of sent.
        if (!int.TryParse(userIdText, out usersSubId))
        {
            Debug.LogWarning("[TrainCollect] 受训者 id 不是数字，跳过上报: " + userIdText);
            return;
        }

        // The tag is built once and captured by both callbacks, so the later log lines name the
        // right category even after further Report calls.
        string tag = trainCategory + "/" + trainSubCategory;
        Runner.StartCoroutine(RalneNex.TrainUserApi.AddSingleCollect(
            usersSubId, trainCategory, trainSubCategory,
            clickCount, totalDurationSec, accuracyRate, completionRate,
            () => Debug.Log("[TrainCollect] 上报成功: " + tag),
            err => Debug.LogWarning("[TrainCollect] 上报失败: " + tag + " -> " + err)));
    }

    /// <summary>场景加载前自动建好收集宿主（不必手动挂到场景物体上）。</summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void Prepare()
    {
        EnsureRunner();
    }

    static CollectRunner EnsureRunner()
    {
        // Unity's == also reports a destroyed object as null, so the host is rebuilt if it was
        // destroyed; DontDestroyOnLoad keeps it alive through scene loads.
        if (_runner == null)
        {
            GameObject go = new GameObject("TrainCollectRunner");
            Object.DontDestroyOnLoad(go);
            _runner = go.AddComponent<CollectRunner>();
        }
        return _runner;
    }

    static CollectRunner Runner
    {
        get { return EnsureRunner(); }
    }

    /// <summary>
    /// Has no members; it exists only because StartCoroutine needs a MonoBehaviour to run on.
    /// </summary>
    class CollectRunner : MonoBehaviour
    {
    }
}
