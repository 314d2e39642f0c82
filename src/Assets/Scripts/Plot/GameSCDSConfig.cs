/*
 * Runs a light-memory game. A timer flashes a random sequence of five coloured lights, and the
 * player must then click the lights back in the same order. CreateTex wires the clicks and the
 * timer, and registers TimeUpdate with OnKeyBoardToggle, which drives the timer. Each TimeOver
 * adds one light until the sequence is complete, then enables input. Once LightNum clicks are
 * made, the two recorded digit strings are compared, and NextTrain raises the level only if they
 * matched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Globe;

public class GameSCDSConfig : BaseConfig {
    int CurrentLevel = 0;
    int LightNum;
    int CurrentLightNum;
    int currentIndex;
    UISprite[] LightSp;
    /// <summary>
    /// Each time it fires, TimeOver is called, which adds one light to the sequence.
    /// </summary>
    Timer LightTimer = new Timer(1.5f);
    bool canTouch = false;
    int TouchNum;
    /// <summary>
    /// The flashed sequence as digits 0..4, compared with currentstream, which holds the player's
    /// clicks.
    /// </summary>
    string lightstream=string.Empty;
    string currentstream = string.Empty;
    MonoBehaviour _behavour;
    Transform _parent;
    GameSettingItem _GameSetting;
    /// <summary>
    /// Five base colours, one per light. They are indexed by Random.Range(0, 5) and by the light's
    /// sibling index, so there must be at most five lights.
    /// </summary>
    Color[] colornomal =new Color[] { new Color(0,88f/255,145f/255),new Color(0,123f / 255,116f / 255), new Color(0, 162f / 255, 81f / 255),new Color(195f/255,158f/255,0f),new Color(182f/255,0,0) };

    public GameSCDSConfig() { }
    //提供给外部使用的创建接口

    public void CreateTex(Transform obj, GameSettingItem gamesettingitem,MonoBehaviour behavour)
    {
        _GameSetting = gamesettingitem;
        CurrentLevel = 0;
        _parent = obj;
        _behavour = behavour;
        LightSp = obj.Find("bg").GetComponentsInChildren<UISprite>();
        for (int i = 0; i < LightSp.Length; i++) {
            UIEventListener.Get(LightSp[i].gameObject).onClick = ClickLight;
        }
        LightTimer.SetTimeOverEvent(TimeOver);
        OnKeyBoardToggle._instance.SetSuccessDelehe(TimeUpdate);
        UIEventListener.Get(_parent.Find("Next/btn").gameObject).onClick = OnClickNext;
        Init();
    }
    //超时了
    public void OnPassTime() {
        _parent.transform.Find("Next").gameObject.SetActive(true);
        _parent.Find("Next/Label").GetComponent<UILabel>().text = "您已超时，按继续重新开始";
        _parent.Find("Next/Label").GetComponent<UILabel>().color = Color.red;
    }
    void OnClickNext(GameObject obj) {
        _parent.transform.Find("Next").gameObject.SetActive(false);
        NextTrain();
   }
    void ShowTip(bool right) {
        if (!_GameSetting.GameStart) {//游戏结束之后不再显示提示
            return;
        }
        _GameSetting.StopProgress();
        string str = right ? "恭喜,你做对了" : "太遗憾了,你做错了";
        _parent.transform.Find("Next").gameObject.SetActive(true);
        _parent.Find("Next/Label").GetComponent<UILabel>().text = str;
        _parent.Find("Next/Label").GetComponent<UILabel>().color = right ? Color.green : Color.red;
    }
    public override void Init() {
        // The sequence length grows every two levels. Level 0 gives 4, levels 1 and 2 give 5, and
        // level 3 gives 6.
        LightNum = (CurrentLevel + 1) / 2 + 4;
        CurrentLightNum = 0;
        TouchNum = 0;
        lightstream = string.Empty;
        currentstream = string.Empty;
        canTouch = false;
        _GameSetting.InitProgress();
        // Resets and halts the progress bar while the sequence plays; TimeOver restarts it once
        // input is allowed.
        _GameSetting.StopProgress();
        LightTimer.Start();
    }
    public void NextTrain() {
        if (currentstream.CompareTo(lightstream) == 0) {
            CurrentLevel += 1;
        }
        Init();
    }
    public void TimeUpdate() {
        LightTimer.Update(true);
    }
    void TimeOver() {
        // canTouch is true only after the whole sequence has been shown.
        if (CurrentLightNum < LightNum && !canTouch) {
            int num = Random.Range(0, 5);
            lightstream += num.ToString();
            OnLightOnStream(num);
           CurrentLightNum+=1;
        }
        else {
            _GameSetting.InitProgress();
            LightTimer.Stop();

            canTouch = true;
        }
    }
    //停止时的函数
    public void Destory() {
        LightTimer.Stop();
    }
    //直接点亮正确灯号的时候
    void ClickLight(GameObject obj) {
        if (!_GameSetting.GameStart) { return; }
        if (!canTouch) {
            return;
        }
        int lightId = obj.transform.GetSiblingIndex();
        currentstream += lightId.ToString();
        Color nomalcolor = colornomal[lightId];

        // Doubling each channel brightens the base colour to show a lit light.
        Color darklight = new Color(nomalcolor.r * 2, nomalcolor.g * 2, nomalcolor.b * 2);
        TweenColor.Begin(LightSp[lightId].gameObject, 0.3f, darklight);
        _behavour.StartCoroutine(closelight(obj));
        // Input is blocked until the reverse tween finishes and EnableTouch runs, so each click is
        // counted once.
        canTouch = false;
        TouchNum += 1;
    }
    //按下按钮,恢复灯的颜色
    IEnumerator closelight(GameObject obj) {
        yield return new WaitForSeconds(0.3f);
        TweenColor tc = obj.transform.GetComponent<TweenColor>();
        tc.PlayReverse();
        tc.SetTweenFinished(EnableTouch);
    }
    void EnableTouch(GameObject obj) {

        if (TouchNum < LightNum) {
            canTouch = true;
        }
        else {
            // This runs after the last allowed click, and the result is an exact string match.
            ShowTip(currentstream.CompareTo(lightstream) == 0);
        }
    }
    //开始闪烁的灯
    void OnLightOnStream(int index) {
        TweenColor tc = LightSp[index].GetComponent<TweenColor>();
        if (tc != null) {
            // Clears any earlier finish callback, such as EnableTouch, so that a flash does not
            // trigger it.
            tc.SetTweenFinished(null);
        }
        Color nomalcolor = colornomal[index];

        Color darklight = new Color(nomalcolor.r * 2, nomalcolor.g * 2, nomalcolor.b * 2);
        TweenColor.Begin(LightSp[index].gameObject, 0.5f, darklight).SetTweenFinished(OnLightOffStream);
    }
    void OnLightOffStream(GameObject obj) {
        TweenColor tc = obj.transform.GetComponent<TweenColor>();
        tc.PlayReverse();
    }
}
