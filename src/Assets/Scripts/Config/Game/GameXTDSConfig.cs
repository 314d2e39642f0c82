/*
 * Runs a three-stage picture memory round. Five distinct images are shown in order on flow1,
 * offered as shuffled clickable tiles on flow2, and on flow3 the player's sequence is shown and
 * scored. CreateTex must run first, because it caches the parent, setting item and continue
 * callback that every later handler uses. FlowState holds the stage, and ClickEnuser moves flowone
 * to flowtwo (starting the progress timer) and flowtwo to flowthree (stopping it). Tile clicks
 * fill AnswerArry slot by slot, and clicks on the frame grid take the last slot back.
 */
using UnityEngine;
using System.Linq;
using Globe;
using System;
public class GameXTDSConfig : BaseConfig
{

    public delegate void Continue();
    private Continue _oncontinue;
    public XTFLOW FlowState;
    private int[] TrueArry = new int[5];
    /// <summary>
    /// Image number chosen for each answer slot, or 0 when the slot is empty; image numbers start
    /// at 1, so 0 never matches a real choice.
    /// </summary>
    private int[] AnswerArry = new int[5];
    private Transform _parent;
    private Texture _white;
    private GameSettingItem _Gamesetting;
    public void CreateTex(Transform parent, Continue oncontinue, GameSettingItem settingitem)
    {
        this._oncontinue = oncontinue;
        this._parent = parent;
        this._Gamesetting = settingitem;
        this._white = Resources.Load("texture/game/xuntudashi/whiteTex") as Texture;
        // Shuffles 1..37 by sorting on fresh Guids and keeps the first five, giving five distinct
        // image numbers in random order.
        this.TrueArry = Enumerable.ToArray(
            Enumerable.Take(
                Enumerable.OrderBy(Enumerable.ToArray(Enumerable.Range(1, 37)), x => Guid.NewGuid()), 5
            )
            );
        // The same five numbers reshuffled for the flow2 tiles, so the choices appear in a
        // different layout from the one to remember, though they can match by chance.
        int[] sortarray = Enumerable.ToArray(Enumerable.OrderBy(this.TrueArry, x => Guid.NewGuid()));
        Constans.LogArry(TrueArry);
        itemInfo[] sampleFlof1items = parent.Find("flow1/SampleGrid").GetComponentsInChildren<itemInfo>(true);
        itemInfo[] gameflow2items = parent.Find("flow2/GameGrid").GetComponentsInChildren<itemInfo>(true);
        itemInfo[] flow3items = parent.Find("flow3/SampleGrid").GetComponentsInChildren<itemInfo>(true);
        // The three grids are indexed together by flow1's count, so flow2 and flow3 need at least
        // as many items, and flow1 can hold at most five, the length of TrueArry.
        for (int i = 0; i < sampleFlof1items.Length; i++)
        {
            Texture truetex = Resources.Load("texture/game/xuntudashi/" + this.TrueArry[i]) as Texture;
            Texture sorttex = Resources.Load("texture/game/xuntudashi/" + sortarray[i]) as Texture;

            sampleFlof1items[i].transform.Find("Tex").GetComponent<UITexture>().mainTexture = truetex;
            flow3items[i].transform.Find("Tex").GetComponent<UITexture>().mainTexture = truetex;
            gameflow2items[i].transform.Find("Tex").GetComponent<UITexture>().mainTexture = sorttex;
            // Each choice tile carries its image number, which OnClickTex records and
            // FindAnswerItem matches on undo.
            gameflow2items[i]._id = gameflow2items[i]._imageid = sortarray[i];
            
            UIEventListener.Get(gameflow2items[i].gameObject).onClick = OnClickTex; ;
        }
        parent.Find("flow1").GetComponent<UIWidget>().alpha = 1;
        parent.Find("flow2").GetComponent<UIWidget>().alpha = 0;
        parent.Find("flow3").GetComponent<UIWidget>().alpha = 0;

        _parent.Find("Tip").GetComponent<UILabel>().text = "按照顺序记住以上图片排列后点击继续";

        UIEventListener.Get(_parent.Find("Tip/btn").gameObject).onClick = OnClickTPDSEnusre;
        UIEventListener.Get(_parent.Find("flow2/FrameGrid").gameObject).onClick = UndoTex;
        this.FlowState = XTFLOW.flowone;

    }
    void OnClickTPDSEnusre(GameObject obj)
    {
        if (this._oncontinue != null)
        {
            this._oncontinue();
        }
    }
    public override void Clear()
    {
        base.Clear();
        Init();
    }
    /// <summary>
    /// Drops the cached parent and white texture, so CreateTex must run again before any handler is
    /// used.
    /// </summary>
    public override void Init()
    {
        this.TrueArry = new int[5];
        this.AnswerArry = new int[5];
        this.FlowState = XTFLOW.flowone;
        this._parent = null;
        this._white = null;
    }
    /// <summary>
    /// Advances one stage per call; in flowthree, which OnFailed also sets, it does nothing.
    /// </summary>
    public void ClickEnuser()
    {
        if (this.FlowState == XTFLOW.flowone)
        {
            this._Gamesetting.InitProgress();
            GoToFlow2();

        }
        else if (this.FlowState == XTFLOW.flowtwo)
        {
            GoToFlow3();
            this._Gamesetting.StopProgress();

        }
    }
    public void OnFailed()
    {
        this._Gamesetting.StopProgress();
        this.FlowState = XTFLOW.flowthree;
        this._parent.Find("Tip").GetComponent<UILabel>().color = Color.red;
        this._parent.Find("Tip").GetComponent<UILabel>().text = "您已经超时,点击继续重新开始";
    
    }
    void GoToFlow2()
    {
        Debug.Log("flow2");
        this.FlowState = XTFLOW.flowtwo;
        this._parent.Find("Tip").GetComponent<UILabel>().text = "按照前面的顺序点击以下的图片";
        TweenAlpha.Begin(this._parent.Find("flow1").gameObject, 0.3f, 0, 0);
        TweenAlpha.Begin(this._parent.Find("flow2").gameObject, 0.3f, 1, 0);


    }
    void GoToFlow3()
    {
        Debug.Log("flow3");
        this.FlowState = XTFLOW.flowthree;

        TweenAlpha.Begin(this._parent.Find("flow2").gameObject, 0.3f, 0, 0);
        TweenAlpha.Begin(this._parent.Find("flow3").gameObject, 0.3f, 1, 0);

        itemInfo[] gamegrid = this._parent.Find("flow3/GameGrid").GetComponentsInChildren<itemInfo>();
        for (int i = 0; i < gamegrid.Length; i++)
        {
            if (this.AnswerArry[i] > 0)
            {
                Texture tax = Resources.Load("texture/game/xuntudashi/" + this.AnswerArry[i]) as Texture;
                gamegrid[i].GetComponentInChildren<UITexture>().mainTexture = tax;
            }
            else
            {
                gamegrid[i].GetComponentInChildren<UITexture>().mainTexture = _white;
            }

        }

        // Exact order is required: every slot must equal TrueArry at the same index, and an
        // unfilled slot (0) never matches, so an incomplete answer fails.
        bool isCorrenct = true;
        for (int i = 0; i < AnswerArry.Length; i++)
        {
            if (this.AnswerArry[i] != this.TrueArry[i])
            {
                isCorrenct = false;
                break;
            }
        }
        this._parent.Find("Tip").GetComponent<UILabel>().text = isCorrenct ? "恭喜你记忆成功!点击继续重新开始" : "抱歉,记忆失败!点击继续重新开始";
        this._parent.Find("Tip").GetComponent<UILabel>().color = isCorrenct ? Color.green : Color.red;
        Constans.LogArry(this.TrueArry);
        Constans.LogArry(this.AnswerArry);


    }
    void OnClickTex(GameObject obj)
    {
        if (!_Gamesetting.GameStart)
        {
            return;
        }


        itemInfo info = obj.GetComponent<itemInfo>();
        if (info != null)
        {
            int index = 0;
            // Finds the first empty slot, or ignores the click if the tile is already chosen; e.g.
            // AnswerArry {12, 5, 0, 0, 0} and a click on image 30 puts 30 into slot 2.
            for (int i = 0; i < AnswerArry.Length; i++)
            {
                if (this.AnswerArry[i] == info._id)
                {
                    return;
                }
                else if (this.AnswerArry[i] == 0)
                {
                    index = i;
                    break;
                }
            }
            AddTex(info, index);

        }

    }
    void AddTex(itemInfo info, int index)
    {
        ChangeFlow2Frame(index, info, true);
    }
    /// <summary>
    /// With enable true it shows the image in the frame slot, hides the slot number, records the id
    /// and hides the source tile. With false it restores the pale tint and number, sets the slot to
    /// 0 and shows the tile again.
    /// </summary>
    void ChangeFlow2Frame(int index, itemInfo info, bool enable)
    {
        itemInfo[] answerGrid = this._parent.Find("flow2/FrameGrid").GetComponentsInChildren<itemInfo>();
        UITexture texture = answerGrid[index].transform.Find("Tex").GetComponent<UITexture>();
        texture.color = enable ? Color.white : new Color(209 / 255f, 220 / 255f, 240 / 255f);
        answerGrid[index].transform.Find("num").gameObject.SetActive(!enable);
        texture.mainTexture = enable ? Resources.Load("texture/game/xuntudashi/" + info._id) as Texture : this._white;


        AnswerArry[index] = enable ? info._id : 0;
        info.gameObject.SetActive(!enable);
    }
    void UndoTex(GameObject obj)
    {
        if (!_Gamesetting.GameStart)
        {
            return;
        }


        // Walks back from the last slot, so each click on the frame grid removes only the most
        // recently filled slot.
        for (int i = 4; i >= 0; i--)
        {
            if (this.AnswerArry[i] > 0)
            {
                ChangeFlow2Frame(i, FindAnswerItem(this.AnswerArry[i]), false);
                break;
            }
        }
    }
    itemInfo FindAnswerItem(int id)
    {
        // Passes true to include inactive objects, because a chosen tile was deactivated by
        // ChangeFlow2Frame and is the one undo needs to find.
        itemInfo[] info = this._parent.Find("flow2/GameGrid").GetComponentsInChildren<itemInfo>(true);
        for (int i = info.Length - 1; i >= 0; i--)
        {
            if (info[i]._id == id)
            {
                return info[i];
            }
        }
        return null;
    }
}
