/*
 * Drives a find-the-hidden-item task over ten numbered pictures. Init wraps ten fixed arrays of
 * candidate item positions into PictureInfo entries, and currentIndex selects one picture.
 * LoadPicture loads that picture's background, foreground and item textures, wires the click
 * handlers, and places the item at a random candidate position scaled to the screen. NextTrain and
 * LastTrain move currentIndex with wrap-around, and OnTip adds a pulsing red circle around the
 * item as a hint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Candidate positions for one picture's item.
/// </summary>
class PictureInfo
{
    public List<Vector2> poslist = new List<Vector2>();

    /// <summary>
    /// 数组化列表
    /// </summary>
    /// <param name="arry"></param>
    public PictureInfo(Vector2[] arry)
    {
        // Copies the array into a new list, replacing the empty list created by the field
        // initialiser.
        poslist = new List<Vector2>(arry);
    }
}
public class WeakFindPictureConfig : BaseConfig
{
    UITexture _ItemTex;

    List<PictureInfo> PictureInfoList = new List<PictureInfo>();


    /// <summary>
    /// Candidate item positions for each picture, in units for a 1920-pixel-wide screen;
    /// LoadPicture multiplies them by Screen.width / 1920.
    /// </summary>
    Vector2[] posarry1 = new Vector2[]{new Vector2(494, -333), new Vector2(356, 77), new Vector2(-409f, -210), new Vector2(-372.6f, -157) ,new Vector2(193.6f, -406.5f), new Vector2(562, -406.5f)
     ,new Vector2(431, 76)};

    Vector2[] posarry2 = new Vector2[]{new Vector2(-28, -415), new Vector2(628, -32), new Vector2(-54.8f, 79.2f), new Vector2(-59, 70), new Vector2(-221, 79f)
     ,new Vector2(-441, 28), new Vector2(640, -276), new Vector2(640, -6) ,new Vector2(37, 167), new Vector2(-104f, 224)};

    Vector2[] posarry3 = new Vector2[]{new Vector2(591, 259), new Vector2(-299f, 402), new Vector2(-154, -216), new Vector2(-90f, -116), new Vector2(-447f, -95)
     ,new Vector2(532, -95), new Vector2(202f, -241), new Vector2(8, -241), new Vector2(-624f, -98), new Vector2(178f, -6), new Vector2(117, 355)};

    Vector2[] posarry4 = new Vector2[]{new Vector2(153, -370), new Vector2(568, -230), new Vector2(579, 303), new Vector2(395f, 303), new Vector2(-70f, 373),
      new Vector2(-548, 271), new Vector2(-548, -298), new Vector2(493, -136), new Vector2(240, 128)};

    Vector2[] posarry5 = new Vector2[]{new Vector2(26.8f, -215), new Vector2(-522f, 400), new Vector2(226, -373), new Vector2(90, -106) ,new Vector2(-505, -308),
        new Vector2(-545, 395), new Vector2(508, 399), new Vector2(441, -106), new Vector2(607, 77), new Vector2(606, 292)};

    Vector2[] posarry6 = new Vector2[]{new Vector2(-71, 291), new Vector2(534, -102), new Vector2(-247f, 220), new Vector2(-140f, 181), new Vector2(-313, 28)
     ,new Vector2(-492, 116), new Vector2(-146, 194), new Vector2(-368, 228), new Vector2(-401, -290), new Vector2(527, -123)};

    Vector2[] posarry7 = new Vector2[]{new Vector2(-280f, -399), new Vector2(-608f, -324), new Vector2(-514, -20), new Vector2(470, -83), new Vector2(390, -348)
     , new Vector2(503, -157), new Vector2(152, -222), new Vector2(-42, -65), new Vector2(145, 0), new Vector2(-57, -66), new Vector2(-111, -62)};

    Vector2[] posarry8 = new Vector2[]{new Vector2(46, -135), new Vector2(218, -174), new Vector2(399, -164), new Vector2(-275, -263), new Vector2(-412f, -101)
     ,new Vector2(-72, -362), new Vector2(64, -362), new Vector2(496f, 62), new Vector2(-158f, -110), new Vector2(576, 268)};

    Vector2[] posarry9 = new Vector2[]{new Vector2(-223f, -15), new Vector2(-469f, -28), new Vector2(614, -22), new Vector2(468, -263), new Vector2(626, -400)
     ,new Vector2(201, -400), new Vector2(-222, -393), new Vector2(-414, -396), new Vector2(-468f, -212), new Vector2(-588f, -231)};

    Vector2[] posarry10 = new Vector2[]{new Vector2(548, -386), new Vector2(351, -373), new Vector2(-55, -292), new Vector2(-368, -386), new Vector2(-552, -237)
     ,new Vector2(128, -203), new Vector2(0f, -176), new Vector2(-339f, -177), new Vector2(-499f, -324), new Vector2(-91f, -356)};



    public int currentIndex;

    /// <summary>
    /// 当前第一张照片
    /// </summary>
    private int pictureIndex;

    /// <summary>
    /// Number of pictures. It must equal the entries Init adds, since NextTrain and LastTrain wrap
    /// within 0..allNum - 1 and LoadPicture indexes PictureInfoList with currentIndex.
    /// </summary>
    private int allNum = 10;


    /// <summary>
    /// Calls Init so the position lists exist before any LoadPicture.
    /// </summary>
    public WeakFindPictureConfig()
    {
        Init();
    }

    /// <summary>
    /// 添加点到坐标集合
    /// </summary>
    public override void Init()
    {
        // Clearing first keeps repeated Init calls from duplicating pictures, and currentIndex
        // returns to the first picture.
        PictureInfoList.Clear();
        PictureInfoList.Add(new PictureInfo(posarry1));
        PictureInfoList.Add(new PictureInfo(posarry2));
        PictureInfoList.Add(new PictureInfo(posarry3));
        PictureInfoList.Add(new PictureInfo(posarry4));
        PictureInfoList.Add(new PictureInfo(posarry5));
        PictureInfoList.Add(new PictureInfo(posarry6));
        PictureInfoList.Add(new PictureInfo(posarry7));
        PictureInfoList.Add(new PictureInfo(posarry8));
        PictureInfoList.Add(new PictureInfo(posarry9));
        PictureInfoList.Add(new PictureInfo(posarry10));
        currentIndex = 0;
    }
    /// <summary>
    /// 加载图片
    /// </summary>
    public void LoadPicture(GameObject parent, UIEventListener.VoidDelegate clickitem,UIEventListener.VoidDelegate clickbg =null)
    {
        // The parent must have children named bg, fg and item, each carrying a UITexture.
        UITexture bg = parent.transform.Find("bg").GetComponent<UITexture>();
        UITexture fg = parent.transform.Find("fg").GetComponent<UITexture>();
        UITexture item = parent.transform.Find("item").GetComponent<UITexture>();
        _ItemTex = item;
        UIEventListener.Get(item.gameObject).onClick = clickitem;
        // The background gets a collider, which NGUI needs to deliver clicks, only when a
        // background handler is given.
        if (clickbg != null)
        {
            NGUITools.AddWidgetCollider(bg.gameObject);
            UIEventListener.Get(bg.gameObject).onClick = clickbg;
        }
        // Resource folders are numbered from 1, so currentIndex 2 loads
        // texture/FindPicture/3/bg_3, fg_3 and item_3.
        int picturenum = currentIndex + 1;
        Texture bgsrc = Resources.Load("texture/FindPicture/" + picturenum + "/bg_" + picturenum) as Texture;
        Texture fgsrc = Resources.Load("texture/FindPicture/" + picturenum + "/fg_" + picturenum) as Texture;
        Texture itemsrc = Resources.Load("texture/FindPicture/" + picturenum + "/item_" + picturenum) as Texture;
        bg.mainTexture = bgsrc;
        fg.mainTexture = fgsrc;
        item.mainTexture = itemsrc;
        item.MakePixelPerfect();
        item.GetComponent<AdpatWidget>().Awake();
        bool falg = UnityEngine.Random.Range(0, 1) % 2 == 0;
        // The integer Random.Range excludes Count, so any candidate can be chosen; (494, -333) at
        // Screen.width 1280 becomes about (329.3, -222).
        Vector2 pos = PictureInfoList[currentIndex].poslist[UnityEngine.Random.Range(0, PictureInfoList[currentIndex].poslist.Count)] * ((float)Screen.width / 1920);

        item.transform.localPosition = pos;
    }

    /// <summary>
    /// 下一张图片
    /// </summary>
    public void NextTrain()
    {
        // From 9, NextTrain wraps to 0; LastTrain below does the reverse, going from 0 to 9.
        currentIndex++;
        if (currentIndex >= allNum)
        {
            currentIndex = 0;
        }
    }

    /// <summary>
    /// 上一张图片
    /// </summary>
    public void LastTrain()
    {
        currentIndex--;
        if (currentIndex < 0)
        {
            currentIndex = allNum - 1;
        }
    }

    /// <summary>
    /// 提示一下
    /// </summary>
    public void OnTip()
    {
        // The child-count check allows at most one hint circle on the item object.
        if (_ItemTex != null && _ItemTex.transform.childCount == 0)
        {
            GameObject circle = NGUITools.AddChild(_ItemTex.gameObject, PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["Weak_findpicture_Circle"].gameObject);
            // The circle is 10 pixels larger than the item's longer side, so an 80×60 item gets a
            // 90-pixel circle.
            circle.GetComponent<UIWidget>().width = circle.GetComponent<UIWidget>().height = Mathf.Max(_ItemTex.width, _ItemTex.height) + 10;
            circle.GetComponent<UIWidget>().color = Color.red;
            // PingPong keeps the scale swinging between its starting value and 1.2, taking one
            // second each way.
            TweenScale ts = TweenScale.Begin(circle.gameObject, 1f, new Vector2(1.2f, 1.2f));
            ts.style = UITweener.Style.PingPong;
        }

    }
}
