/*
 * Runs the startup splash. Awake requests a 1920x1080 full-screen window and shows an opaque black
 * cover. Start fades the cover out, waits a second, fades it back in and then loads SampleScene.
 * Errors are logged with stack traces, and outside the editor a garbage collection runs every 50
 * frames.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
using System;
using Globe;

public class main : MonoBehaviour
{

    public GameObject m_MainLoop;

    const uint SWP_SHOWWINDOW = 0x0040;
    const int GWL_STYLE = -16;
    const int WS_BORDER = 1;
    const int WS_POPUP = 0x800000;

    public static Rect screenPosition = new Rect(0, 0, 1920f, 1080f);
    const int SM_CXSCREEN = 0;
    const int SM_CYSCREEN = 1;

    private float time;

    private Transform blackbg;

    /// <summary>
    /// Only Error and Exception entries pass; its own Debug.Log calls come back as LogType.Log and
    /// are ignored, so they cannot loop.
    /// </summary>
    void ProcessExceptionReport(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception)
        {
            Debug.Log("异常信息如下:" + condition);
            Debug.Log("堆栈信息如下:" + stackTrace);
        }
    }

    void OnDestroy()
    {
    }

    void Awake()
    {
        ApplyFullScreen();
        QualitySettings.SetQualityLevel(4);
        blackbg = transform.Find("blackbg");
        // Starts fully opaque so the scene stays hidden until the fade begins in Start.
        blackbg.GetComponent<UIWidget>().alpha = 1.0f;
        Debug.Log("Check window"+Screen.width+" "+Screen.height);
    }

    /// <summary>请求 1920x1080 的全屏窗口。</summary>
    void ApplyFullScreen()
    {
        // The display size is only logged; the requested size is 1920x1080 whatever the display.
        int systemW = Display.main.systemWidth;
        int systemH = Display.main.systemHeight;
        Screen.SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
        Debug.Log("ApplyFullScreen system=" + systemW + "x" + systemH + " set=1920x1080");
    }

    void Start()
    {
        time = 0;
        Application.RegisterLogCallback(ProcessExceptionReport);

        TweenAlpha.Begin(blackbg.gameObject, 0.3f, 0f);
        StartCoroutine(ChangeAlphaOne());

    }

    IEnumerator ChangeAlphaOne()
    {
        yield return new WaitForSeconds(1.0f);
        TweenAlpha.Begin(blackbg.gameObject, 0.3f, 1f).onFinished.Add(new EventDelegate(ChangeScene));
    }

    void ChangeScene()
    {
		UnityEngine.SceneManagement.SceneManager.LoadScene("SampleScene");
    }

    public void CheckWin()
    {
        return;
    }

    // Update is called once per frame
    void Update()
    {
        if (Application.platform != RuntimePlatform.WindowsEditor)
        {
            // For the first 3 seconds CheckWin is called every frame, but it returns at once.
            if (time < 3f)
            {
                time += Time.deltaTime;
                CheckWin();
            }

            if (Time.frameCount % 50 == 0)
            {
                System.GC.Collect();
            }
        }
    }

}
