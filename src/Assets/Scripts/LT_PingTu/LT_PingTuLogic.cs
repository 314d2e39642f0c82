/*
 * Runs a two-stage picture puzzle. Init loads one candidate image per ChooseGroup/grid child and
 * records which child is correct. Picking that child locks the choices, scatters the four
 * TextureGroup pieces with DisOrderTexture and enables their colliders, while a wrong pick makes
 * the frame image blink through ShowMainTex. In the second stage ClickItem pairs taps on pieces,
 * and Swap exchanges their positions while keeping NowArry in step. When Swap reports completion
 * (state 2), later taps are ignored and SwapSuccess shows the full image, then calls the success
 * callback after two seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class LT_PingTuLogic : MonoBehaviour {

    public delegate void OnSuccess();

    /// <summary>
    /// Four slots; Init fills them from TextureGroup's children and later loops touch all four, so
    /// that group must have exactly four children.
    /// </summary>
    public UITexture[] _TextureArry = new UITexture[4];

    /// <summary>
    /// NowArry[i] is the original slot whose position piece i now occupies; a piece is in place
    /// when NowArry[i] == i, so {1,0,2,3} means pieces 0 and 1 are exchanged.
    /// </summary>
    public int[] NowArry;

    /// <summary>
    /// Sibling index of the correct choice under ChooseGroup/grid.
    /// </summary>
    private int _answerindex;

    /// <summary>
    /// Image id of the correct choice, used to build the frame and choose resource paths in
    /// ShowMainTex.
    /// </summary>
    private int _answer_image_id;

    /// <summary>
    /// Counts taps on pieces within the current pair; reset to 0 after the second tap.
    /// </summary>
    private int clickcout = 0;

    private OnSuccess _successcallback;

    private System.Action<bool> _onclick;

    /// <summary>
    /// Set once the puzzle is solved so ClickItem ignores taps during and after the SwapSuccess
    /// delay.
    /// </summary>
    private bool _finished = false;

    /// <summary>
    /// Last choice picked in stage one; tapping it again skips the success and failure handlers.
    /// </summary>
    int lastChooseIndex = -1;
    /// <summary>
    /// Piece tapped first in the current pair, read by the second tap.
    /// </summary>
    int lastindex = -1;
    /// <summary>
    /// 规则说明:
    /// answerArry是随机产生的一个数组各个值不能重复
    /// answerIndex是随机产生的一个需要答对的下标
    /// 任何错误的选择都是选择的下标和answerIndex不相同
    /// 当正确是才执行onsuccess
    /// </summary>
    /// <param name="answerArry"></param>
    /// <param name="answerIndex"></param>
    /// <param name="onsuccess"></param>
    public void Init(int[] answerArry, int answerIndex, OnSuccess onsuccess, System.Action<bool> onclick = null) {

        _successcallback = onsuccess;
        _onclick = onclick;
        _answerindex = answerIndex;

        // answerArry needs at least as many entries as ChooseGroup/grid has children, because
        // entry i supplies the image for choice i.
        _answer_image_id = answerArry[answerIndex];

        Transform parent = transform.Find("TextureGroup");

        Transform Chooseparent = transform.Find("ChooseGroup/grid");

        for (int i = 0; i < parent.childCount; i++)
        {
            _TextureArry[i] = parent.GetChild(i).GetComponent<UITexture>();
        }

        for (int i = 0; i < Chooseparent.childCount; i++)
        {
            Chooseparent.GetChild(i).GetComponent<UITexture>().mainTexture = Resources.Load("texture/LT_PingTu/choose/" + answerArry[i]) as Texture;
            // Each choice starts unchecked, with its child sprite hidden and its collider on, so
            // calling Init again restores a fresh round.
            Chooseparent.GetChild(i).GetComponent<UIToggle>().Set(false, true);
            Chooseparent.GetChild(i).GetComponentInChildren<UISprite>().alpha = 0;
            UIEventListener.Get(Chooseparent.GetChild(i).gameObject).onClick = ClickChoose;
            Chooseparent.GetChild(i).GetComponent<BoxCollider>().enabled = true;
        }

        for (int i = 0; i < _TextureArry.Length; i++)
        {
            UIEventListener.Get(_TextureArry[i].gameObject).onClick = this.ClickItem;
            // Pieces stay untappable until the correct choice is made.
            _TextureArry[i].GetComponent<BoxCollider>().enabled = false;
        }
        
        // Hides the main image; it appears only after a wrong choice or on completion.
        ShowMainTex(false);
        clickcout = 0;
        lastindex = -1;
        lastChooseIndex = -1;
        _finished = false;
    }

    void ClickChoose(GameObject obj) {

        // A choice is identified by its sibling index, so the grid order must match the order of
        // answerArry.
        int index = obj.transform.GetSiblingIndex();

        bool state = index == _answerindex;
        if (_onclick != null)
        {
            _onclick(state);
        }

        // _onclick above reports every tap, but the handlers run only when the pick differs from
        // the previous one.
        if (lastChooseIndex != index)
        {
            if (state)
            {
                OnChooseSuccess();
            }
            else {
                OnChooseFailed();
            }
        }

        lastChooseIndex = index;
    }

    void OnChooseSuccess() {
        // Shuffles the pieces and records their arrangement before any swap can read NowArry.
        NowArry = DisOrderTexture();

        Globe.Constans.LogArry(NowArry);

        for (int i = 0; i < _TextureArry.Length; i++)
        {
            _TextureArry[i].GetComponent<BoxCollider>().enabled = true;
        }

        // Removing the listeners and colliders ends stage one, so the correct choice cannot re-run
        // the shuffle.
        Transform Chooseparent = transform.Find("ChooseGroup/grid");
        for (int i = 0; i < Chooseparent.childCount; i++)
        {
            UIEventListener.Get(Chooseparent.GetChild(i).gameObject).onClick = null;
            Chooseparent.GetChild(i).GetComponent<BoxCollider>().enabled = false;
        }

        // Stops any blinking left from an earlier wrong choice.
        ShowMainTex(false);
    }

    void OnChooseFailed() {
        ShowMainTex(true);
    }

    void ShowMainTex(bool enable,int type = 0) {
        // type 0 loads from the frame folder (blinking hint); any other value loads from the
        // choose folder (completed image).
        string prename = type == 0 ? "frame":"choose";

        UITexture tex = transform.Find("mainTexture").GetComponent<UITexture>();
        tex.gameObject.SetActive(enable);
        tex.mainTexture = Resources.Load("texture/LT_PingTu/" + prename + "/" + _answer_image_id) as Texture;
        tex.alpha = 1;
        // Square size scaled from 800 on a 1920-wide screen; at width 1280, 800*1280/1920 = 533.3,
        // truncated to 533.
        tex.width = tex.height = (int)(800 * Screen.width / 1920f);
        if (enable && type == 0)
        {
            // Loops the alpha between its current value and 0 over 0.5 s so the frame blinks.
            TweenAlpha.Begin(tex.gameObject, 0.5f, 0).style = UITweener.Style.Loop;
        }
        else
        {
            // Disabling the tweener returned by Begin stops a blinking loop left by an earlier
            // call.
            TweenAlpha.Begin(tex.gameObject, 0.5f, 0).enabled = false;
        }
    }

    public int[] DisOrderTexture() {
        // Starts in identity order; the loop keeps reshuffling for as long as
        // Globe.Constans.isdisorganize returns false for the current array.
        int[] xArray = { 0, 1, 2, 3 };//构建依次递增的数组

        IEnumerable<int> xIEnumerable = Enumerable.Range(0, 4);
        int[] xArray01 = xIEnumerable.ToArray();

        //当数组没有乱序时创建随机乱序数组
        while (!Globe.Constans.isdisorganize(xArray))
        {
            // Sorting by fresh GUIDs yields a random permutation of 0..3.
            xArray = xArray01.OrderBy(x => System.Guid.NewGuid()).ToArray();
        }

        //获取初始状态的如下位置
        Vector3[] oldposarry = new Vector3[_TextureArry.Length];
        // Positions are copied first because the next loop overwrites them; reading them live
        // would place pieces on spots that have already moved.
        for (int i = 0; i < oldposarry.Length; i++)
        {
            oldposarry[i] = _TextureArry[i].transform.localPosition;
        }

        //乱序散列图片
        for (int i = 0; i < xArray.Length; i++)
        {
            // Piece i goes to the original spot of piece xArray[i]; with {2,0,1,3}, piece 0 moves
            // to where piece 2 was.
            _TextureArry[i].transform.localPosition = oldposarry[xArray[i]];
        }

        return xArray;
    }

    public void ClickItem(GameObject obj) {

        if (_finished) {
            return;
        }

        clickcout++;

        int index = obj.transform.GetSiblingIndex();
        // The first tap of a pair only records lastindex; the second tap acts.
        if (clickcout == 2)
        {
            // Tapping the same piece twice reports a wrong click and cancels the pair without
            // swapping.
            if (index == lastindex) {
                if (_onclick != null)
                {
                    _onclick(false);
                }
                clickcout = 0;
                return;
            }
            int state = Swap(index, lastindex);

            if (_onclick != null) {
                // A swap counts as right when it puts more pieces in place or solves the puzzle.
                _onclick(state > 0);
            }

            if (state == 2)
            {
                // Set before the coroutine starts so that taps during its two-second wait are
                // ignored.
                _finished = true;
                StartCoroutine(SwapSuccess());
            }

            clickcout = 0;
        }

        // After a completed pair this value is not read again, because the next tap starts a new
        // pair and overwrites it.
        lastindex = index;
    }


    IEnumerator SwapSuccess() {

        // Shows the image from the choose folder without blinking, then waits two seconds before
        // reporting success.
        ShowMainTex(true,1);
        yield return new WaitForSeconds(2);

        if (_successcallback!= null)
        {
            _successcallback();
        }
    }

    //交换位置
    int Swap(int i, int j)
    {

        // Returns 2 when the check below reports NowArry as finished, 1 when the swap raised the
        // count of pieces in place, and 0 otherwise; {1,0,2,3} has 2 in place, and swapping pieces
        // 0 and 1 gives {0,1,2,3}.
        int oldcorrntcount = CorrectCount();

        //交换位置
        Vector3 temp = _TextureArry[i].transform.localPosition;
        _TextureArry[i].transform.localPosition = _TextureArry[j].transform.localPosition;
        _TextureArry[j].transform.localPosition = temp;

        //更新数组
        int tempvalue = NowArry[i];
        NowArry[i] = NowArry[j];
        NowArry[j] = tempvalue;

        Globe.Constans.LogArry(NowArry);

        // A false result from Globe.Constans.isdisorganize on the new arrangement ends the puzzle.
        if (!Globe.Constans.isdisorganize(NowArry))
        {
            return 2;
        }
        else
        {
            int nowcorrentcount = CorrectCount();
            return nowcorrentcount > oldcorrntcount ? 1 : 0;
        }
    }

    /// <summary>
    /// 图片位置正确的个数
    /// </summary>
    /// <returns></returns>
    int CorrectCount()
    {
        int OKCount = 0;

        // Compares each entry with its own index, so {1,0,2,3} gives 2.
        for (int i = 0; i < NowArry.Length; i++)
        {
            if (NowArry[i] == i)
            {
                OKCount++;
            }
        }

        return OKCount;
    }

    void OnDestroy()
    {
        _TextureArry = null;
    }
}
