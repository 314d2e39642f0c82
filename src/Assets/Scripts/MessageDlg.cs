/*
 * Shows a single modal message box that survives scene loads. Static ShowMessage calls act only
 * while the dialog is hidden, so a second message arriving while one is shown is dropped. Showing
 * fades the dialog in, lifts its panel above all others and adds a dimming, click-blocking mask
 * the first time. The Enter and Cancel paths each run their handler once, then clear both
 * handlers. Cancel fades out before hiding, while Enter hides at once. One-button mode centres the
 * Enter button and hides Cancel; two-button mode restores the saved layout.
 */
using UnityEngine;
public class MessageDlg : MonoBehaviour {
	public UILabel Lab_Message;

	private static MessageDlg MessageDialog;

	public Transform EnterBtnTrans;
	public Transform CancleBtnTrans;

	public delegate void OnCloseHandler();

	public delegate void OnEnterHandler();

    public static bool showMask;
    private UITexture _fullMask;

    private static Texture2D _solidWhiteCache;

	public event OnCloseHandler OnClose;
	public event OnEnterHandler OnEnter;
    Vector3 _enterBtnDefaultPos;
    UIAnchor _enterAnchor;
    UIAnchor.Side _enterAnchorSide;
    Vector2 _enterAnchorOffset;
	/// <summary>
	/// Only the first constructed instance claims the static slot; Awake destroys any later one.
	/// </summary>
	public MessageDlg()
	{
		if (MessageDialog == null)
			MessageDialog = this;
	}

	//return the ShowMessageDlg SingleTonObject
	public static MessageDlg Instance()
	{
		return MessageDialog;
	}
	
	void Awake()
	{
        // A reloaded scene brings its own copy: the persisting dialog stays the one, the copy goes.
        if (MessageDialog != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        gameObject.transform.localPosition = new Vector3(0, 0, 0);
		// The dialog starts inactive; the button transforms and the Enter button's original
		// position and anchor settings are captured here so ApplyEnterBtnLayout can return to
		// them.
		MessageDialog = gameObject.GetComponent<MessageDlg>();
		NGUITools.SetActive(gameObject, false);
		EnterBtnTrans = transform.Find("EnterBtn");
		CancleBtnTrans = transform.Find("CancleBtn");
        if (EnterBtnTrans != null)
        {
            _enterBtnDefaultPos = EnterBtnTrans.localPosition;
            _enterAnchor = EnterBtnTrans.GetComponent<UIAnchor>();
            if (_enterAnchor != null)
            {
                _enterAnchorSide = _enterAnchor.side;
                _enterAnchorOffset = _enterAnchor.relativeOffset;
            }
        }
        showMask = true;
	}

	/// <summary>
	/// Used for single-button notices. OnClose keeps whatever value it had, which both close paths
	/// reset to null.
	/// </summary>
	public static void ShowMessage(string strMsg, OnEnterHandler enterHandle)
	{
		if (!NGUITools.GetActive(MessageDialog))
		{
			MessageDialog.Show(strMsg);
			MessageDialog.OnEnter = enterHandle;
            MessageDialog.SetOneBtn(true);
		}
	}

	public static void ShowMessage(string strMsg)
	{
		if (!NGUITools.GetActive(MessageDialog))
		{
			MessageDialog.Show(strMsg);
            MessageDialog.ResetBtn();
		}
	}	
	
	/// <summary>
	/// The handlers are assigned after Show, and both buttons are restored to two-button mode.
	/// </summary>
	public static void ShowMessage(string strMsg, OnCloseHandler closeHandle, OnEnterHandler enterHandle)
	{
		if (!NGUITools.GetActive(MessageDialog))
		{
			MessageDialog.Show(strMsg);
			MessageDialog.OnClose = closeHandle;
			MessageDialog.OnEnter = enterHandle;
            MessageDialog.ResetBtn();
		}
	}

    public static void SetWindowSide()
    {
        MessageDialog.transform.localPosition = new Vector3(364, 0, 0);
    }
	// 显示信息
	private void Show(string strMsg)
	{
		// An empty message does nothing, leaving the dialog hidden.
		if (strMsg.Length > 0)
		{
			Lab_Message.maxLineCount = 0 ;
			Lab_Message.overflowMethod = UILabel.Overflow.ShrinkContent;
			Lab_Message.text = strMsg;
            // Text with a newline or more than 16 characters is left-aligned, and shorter text is
            // centred. For example, "Saved" is centred while a 20-character line is left-aligned.
            bool multiline = strMsg.IndexOf('\n') >= 0 || strMsg.Length > 16;
            Lab_Message.alignment = multiline ? NGUIText.Alignment.Left : NGUIText.Alignment.Center;
            EnsureFullMask();
			NGUITools.SetActive(gameObject , true);
			TweenAlpha.Begin(gameObject, 0.3f, 1, 0);			
			// Removes a pending OnCloseFinsish left from an earlier fade-out, so it cannot hide
			// the dialog that was just shown.
			gameObject.GetComponent<UITweener>().onFinished.Clear();
			
		}
	}	
	
    /// <summary>
    /// Runs its body only once per dialog. The panel depth is raised to one above the deepest panel
    /// found at that moment. Panels created later can still end up above it.
    /// </summary>
    private void EnsureFullMask()
    {
        if (_fullMask != null)
            return;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel == null)
            panel = GetComponentInChildren<UIPanel>();
        if (panel != null)
        {
            int maxDepth = panel.depth;
            UIPanel[] panels = FindObjectsOfType<UIPanel>();
            for (int i = 0; i < panels.Length; i++)
            {
                if (panels[i] != null && panels[i].depth > maxDepth)
                    maxDepth = panels[i].depth;
            }
            panel.depth = maxDepth + 1;
        }

        GameObject mask = new GameObject("FullMask");
        mask.layer = gameObject.layer;
        mask.transform.SetParent(transform, false);
        mask.transform.localPosition = Vector3.zero;
        mask.transform.localScale = Vector3.one;
        UITexture tex = mask.AddComponent<UITexture>();
        tex.pivot = UIWidget.Pivot.Center;
        tex.mainTexture = NewSolidWhite();
        // A 4000 by 4000 tinted quad behind the dialog's other widgets (depth -100). Its collider
        // swallows clicks meant for the scene below.
        tex.SetDimensions(4000, 4000);
        // Brightened: keeps it obviously modal but lets the scene shine through.
        tex.color = new Color(0.02f, 0.04f, 0.08f, 0.85f);
        tex.depth = -100;
        NGUITools.AddWidgetCollider(mask);
        _fullMask = tex;
    }

    /// <summary>
    /// A 2x2 white texture created once and shared by every later call through the static cache.
    /// </summary>
    private static Texture2D NewSolidWhite()
    {
        if (_solidWhiteCache != null)
            return _solidWhiteCache;
        _solidWhiteCache = new Texture2D(2, 2, TextureFormat.ARGB32, false);
        _solidWhiteCache.SetPixels(new[] { Color.white, Color.white, Color.white, Color.white });
        _solidWhiteCache.wrapMode = TextureWrapMode.Clamp;
        _solidWhiteCache.filterMode = FilterMode.Bilinear;
        _solidWhiteCache.Apply();
        return _solidWhiteCache;
    }
    public static void Close()
    {
        MessageDialog.OnBtnClose();
    }
	/// <summary>
	/// Cancel path: the close handler runs before both handlers are cleared, and the dialog is
	/// deactivated only when the fade-out tween finishes.
	/// </summary>
	public void OnBtnClose()
	{
		if (OnClose != null)
		{
			OnClose();
		}
        OnClose = null;
        OnEnter = null;
        showMask = true;
		TweenAlpha.Begin(gameObject, 0.3f, 0, 0);
		gameObject.GetComponent<UITweener>().onFinished.Add(new EventDelegate(OnCloseFinsish));
	}
	
	private void OnCloseFinsish()
	{
		NGUITools.SetActive(gameObject, false);
	}

	public void ResetBtn()
    {
        if (EnterBtnTrans != null)
        {
            EnterBtnTrans.gameObject.SetActive(true);
        }
        if (CancleBtnTrans != null)
        {
            CancleBtnTrans.gameObject.SetActive(true);
        }
        ApplyEnterBtnLayout(false);
	}

    public void SetOneBtn(bool NoShowCancle)
    {
        if (EnterBtnTrans != null)
        {
            EnterBtnTrans.gameObject.SetActive(true);
        }
        if (CancleBtnTrans != null)
        {
            CancleBtnTrans.gameObject.SetActive(!NoShowCancle);
        }
        ApplyEnterBtnLayout(NoShowCancle);
    }

    /// <summary>
    /// Single-button mode: enable the UIAnchor and switch it to Center (horizontal center).
    /// Two-button mode restores the original anchor side and relative offset.
    /// </summary>
    void ApplyEnterBtnLayout(bool oneBtn)
    {
        if (EnterBtnTrans == null)
            return;

        if (_enterAnchor != null)
        {
            _enterAnchor.enabled = true;
            // oneBtn -> Center: horizontal center, Y preserved by offset.
            _enterAnchor.side = oneBtn ? UIAnchor.Side.Center : _enterAnchorSide;
            _enterAnchor.relativeOffset = oneBtn
                ? new Vector2(0f, _enterAnchorOffset.y)
                : _enterAnchorOffset;
            // Applies the new side and offset right away rather than waiting for the anchor's own
            // update.
            _enterAnchor.Update();
        }
        else
        {
            // Without an anchor the button is moved directly: x 0 for one button, or the x saved
            // in Awake, keeping the saved y and z.
            float x = oneBtn ? 0f : _enterBtnDefaultPos.x;
            EnterBtnTrans.localPosition = new Vector3(x, _enterBtnDefaultPos.y, _enterBtnDefaultPos.z);
        }
    }
	/// <summary>
	/// Enter path: unlike OnBtnClose it hides the dialog at once with no fade and does not run
	/// OnClose.
	/// </summary>
	public void OnBtnOk()
	{
		if (OnEnter != null)
		{
			OnEnter();
		}
		NGUITools.SetActive(gameObject, false);
        OnEnter = null;
        OnClose = null;
        showMask = true;

	}
}
