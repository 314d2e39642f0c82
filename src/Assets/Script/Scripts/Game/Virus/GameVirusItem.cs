/*
 * Controls one cell of a capture game. SetGameVirus builds the cell's look and stats from the info
 * entry at its id. A camp owns the cell, whose unit count grows over time and changes as units
 * arrive. UpdateProduction(float) adds one unit per interval unless the camp is normal.
 * UpdateProduction(GameVirusCell) applies one arriving unit, reinforcing or attacking, and a count
 * reaching zero hands the cell to the attacker's camp. Hovering shows a generated ring texture and
 * a tip label.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameVirusItem : MonoBehaviour
{
    public VirusType virustype;
    public VirusCamp viruscamp;
    public int virusid;

    public int SizeCircle = 0;
    public Color VirusColor;

    private Transform CircleTrans;
    private Transform TagTrans;
    private const int maxVirusNum = 200;
    private float NowProductionTime;
    private float ProductionTimeSpace = 0.8f;
    private UILabel VirNumLabel;
    /// <summary>
    /// Indexed by the integer value of VirusCamp. With five entries, camp values must be 0 to 4.
    /// </summary>
    private Color[] campColor = new Color[5] {Color.gray,new Color(1,0.447f,0.463f), new Color(1, 0.933f,0.125f),new Color(0.286f,0.757f,1) ,new Color(.3137f,.3137f,.3137f) };

    /// <summary>
    /// Chosen by (int)virustype - 1, so the type with value 0 gets no tip text.
    /// </summary>
    private string[] tipString = new string[4] { "2倍孵化", "2倍速度", "2倍防御", "2倍攻击" };


    public int virusNum = 0;
    public float moveSpeed = 1f;
    public float ProjectSpeed = 1f;
    public float DefenseFac = 1f;
    public float AttackFac = 1f;
    public int[] AttackRecord;  //一个cell 对其它cell的进攻记录；


    private int defenseCout = 0;
    private int AllVirusCout = 0;

    void Start () {
     
	}
    public void SetGameVirus(List<GameVirusinfo> info,int id)
    {
        // One slot per cell in the list, so target ids must be positions in info.
        AttackRecord = new int[info.Count];
        this.virusid = id;
        this.virustype = info[id].vtype;
        this.viruscamp = info[id].vcamp;
        Vector2Int siz = info[id].size;
        this.SizeCircle = siz.x;

        UISprite sp = transform.Find("bg").GetComponent<UISprite>();
        VirNumLabel = transform.Find("vnumber").GetComponent<UILabel>();
        // The background gets a random rotation of 30 to 199 degrees, since the int overload
        // excludes its maximum.
        sp.transform.localEulerAngles = new Vector3(0, 0, Random.Range(30, 200));


        VirusColor = sp.color = campColor[(int)viruscamp];
        // Speed cells owned by a camp other than normal keep a white background.
        if (viruscamp != VirusCamp.normal && virustype == VirusType.Speed)
        {
            sp.color = Color.white;
        }
        // The name uses the type value plus one, e.g. value 2 gives v_3. A Null type adds a random
        // suffix from 1 to 3.
        string name = string.Format("v_{0}", (int)virustype + 1);
        if (virustype == VirusType.Null)
        {
            name += "_" + Random.Range(1, 4);
        }

        if (viruscamp != VirusCamp.normal)
        {
            virusNum = 100;
            // Cells with a camp start at 100 units and show the count. The animator runs for every
            // camp except neutral.
            sp.GetComponent<Animator>().enabled = viruscamp != VirusCamp.neutral;
            VirNumLabel.text = virusNum.ToString();
            VirNumLabel.gameObject.SetActive(true);
            VirNumLabel.color = campColor[(int)viruscamp];
            // Scales with screen width against 1920 and cell size against 200. At 1920 wide and
            // size 200, the width is 98.
            VirNumLabel.width = Mathf.RoundToInt(98f * Screen.width / 1920f * siz.x / 200f);
        }

        sp.spriteName = name;


        transform.localPosition = info[id].pos;
        sp.height = sp.width = siz.x;

        GetComponent<BoxCollider>().size = new Vector3(siz.x, siz.x, 0);

        // The ring is 10 units wider than the cell, and CreateCircle receives half of that as its
        // radius.
        int cirew = siz.x + 10;
        this.CreateCircle(cirew/2);
        this.CircleTrans = transform.Find("circle");
        this.TagTrans = transform.Find("Tag");

        UIWidget tagwidg = TagTrans.GetComponent<UIWidget>();
        UIWidget cirwid = transform.Find("circle").GetComponent<UIWidget>();
        cirwid.width = cirwid.height = cirew;
        // Places the tag at 60 degrees around the ring, 5 units outside it.
        tagwidg.transform.localPosition = new Vector3(Mathf.Cos(Mathf.PI * 1f / 3f) * (cirew + 10) / 2, Mathf.Sin(Mathf.PI * 1f / 3f) * (cirew + 10) / 2, 0);
        // Integer division truncates first, e.g. a 1280-wide screen gives 126*1280/1920 = 84.
        tagwidg.width = Mathf.FloorToInt(126 * Screen.width / 1920);
 
        UILabel lab = tagwidg.transform.Find("Label").GetComponent<UILabel>();
        lab.width = Mathf.FloorToInt(87 * Screen.width / 1920);
        lab.transform.localPosition = new Vector3(tagwidg.width / 2, tagwidg.height + 5, 0);
        int ind = (int)virustype - 1;
        if (ind >= 0)
        {
            lab.text = tipString[ind];
        }


        CircleTrans.gameObject.SetActive(false);
        TagTrans.gameObject.SetActive(false);
        // Each special type doubles one stat, and all others stay at 1.
        moveSpeed = virustype == VirusType.Speed ? 2 : 1;
        AttackFac = virustype == VirusType.Attack ? 2 : 1;
        DefenseFac = virustype == VirusType.Defense ? 2 : 1;
        ProjectSpeed = virustype == VirusType.Project ? 2 : 1;

    }

    public void SetAttackRecord(int targetid,int num)
    {
        AttackRecord[targetid] += num;
    }
    public void CutAttactRecord(int targetid)
    {
        // The record never drops below zero.
        if (AttackRecord[targetid] > 0)
            AttackRecord[targetid]--;
    }
    public void InitAttackRecord()
    {
        for (int i = 0; i < AttackRecord.Length; i++)
        {
            AttackRecord[i] = 0;
        }
    }

    public void UpdateLabel()
    {
        VirNumLabel.text = virusNum.ToString();
    }

    public void UpdateProduction(GameVirusCell cell)
    {
        VirusCamp cellcamp = cell._fromVirusCamp;
        VirusType cellvirtype = cell._fromVirusType;
        // When the arriving unit's type matches its source cell's type, that source's record for
        // this cell drops by one.
        if (cell._fromCell.virustype == cellvirtype)
        {
            cell._fromCell.CutAttactRecord(virusid);
        }
        // Advantage is positive for an Attack unit against a non-Defense cell, negative for a
        // plain unit against a Defense cell, and zero otherwise.
        float fac = cellvirtype == VirusType.Attack ? 2 : 1;
        float advantage = fac - DefenseFac;
        if (cellcamp != viruscamp)
        {
            if (advantage < 0)
            {
                // In the negative case the first, third, fifth and later odd hits return early, so
                // only every second hit lands.
                if (defenseCout++ % 2 == 0)
                {
                    return;
                }
            }

            // A unit with attack advantage removes 2 from the count; any other hostile unit
            // removes 1.
            if (advantage > 0)
                virusNum -= 2;  //攻击系
            else
                virusNum--;
            if (virusNum <= 0)
            {
                // On capture the count settles at 0, attack records clear and every colour
                // switches to the new camp. Speed cells keep a white background.
                InitAttackRecord();
                virusNum = 0;
                viruscamp = cellcamp;
                transform.Find("bg").GetComponent<UISprite>().color = virustype == VirusType.Speed ? Color.white : campColor[(int)viruscamp];
                VirusColor = campColor[(int)viruscamp];
                VirNumLabel.color = campColor[(int)viruscamp];
                VirNumLabel.gameObject.SetActive(true);

            }

        }
        else
        {
            // A unit of the same camp reinforces the cell, capped at 200.
            virusNum++;
            if (virusNum > maxVirusNum)
            {
                virusNum = maxVirusNum;
            }
        }
        UpdateLabel();
    }
    public void UpdateProduction(float delatime)
    {
        if (viruscamp != VirusCamp.normal)
        {
            NowProductionTime += delatime;
            // The 0.8 s interval is divided by ProjectSpeed, giving 0.4 s for Project cells. The
            // timer resets to 0, so time beyond the interval is not carried over.
            if (NowProductionTime >= ProductionTimeSpace/ProjectSpeed)
            {
                 virusNum++;
                if (virusNum > maxVirusNum)
                {
                    virusNum = maxVirusNum;
                }
                VirNumLabel.text = virusNum.ToString();
                NowProductionTime = 0;
            }
        }
    }
    public void ShowTag(bool enable)
    {
        // Cells of type Null never show a tag.
        if (virustype != VirusType.Null)
        {
            TagTrans.gameObject.SetActive(enable);
        }
    }

    public void ShowCircle(bool enable)
    {
        
            CircleTrans.gameObject.SetActive(enable);
       

    }

    public void CreateCircle( int width )
    {
        // width is the ring's outer radius. The texture side is 2*width+5, so radius 60 gives 125.
        UITexture tex = transform.Find("circle").GetComponent<UITexture>();
        tex.width = width*2 + 5;
        tex.height = width * 2 + 5;
        tex.depth = 19;
        int ringWidth = 6;
        Texture2D circleTexture = new Texture2D(tex.width, tex.width, TextureFormat.RGBA32, true);
        Color[] pixcolor = new Color[circleTexture.width * circleTexture.height];
    
        for (int y = 0; y < circleTexture.height; y++)
        {
            for (int x = 0; x < circleTexture.width; x++)
            {
                float f = Vector2.Distance(new Vector2(x, y), new Vector2(circleTexture.width / 2f, circleTexture.height / 2f));
                // Pixels are opaque white only where their distance from the centre lies strictly
                // between width-6 and width, giving a ring 6 texels thick. All other pixels are
                // transparent.
                float alpha = f > (width - ringWidth) && f < width ? 1 : 0;
                pixcolor[y * circleTexture.width + x] = new Color(1, 1, 1, alpha);
            }
        }
        circleTexture.SetPixels(pixcolor);
        circleTexture.Apply();
        tex.mainTexture = circleTexture;

    }


    public void ShowHover(bool enable)
    {
        ShowCircle(enable);
        ShowTag(enable);

    }

    public void InitCell()
    {

    
    }

    void Update () {
	}
}
