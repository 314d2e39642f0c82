/*
 * Builds a vertical menu of settings and game controls at run time. Each Create method takes an
 * item prefab from the "MenuePool" pool's prefab table, adds a copy as a child of `grid`, fills in
 * its labels and callbacks, and has the grid lay itself out again. A few Create methods also keep
 * a reference to a widget inside the new item (`findSp`, `findTex`, `lubiaoGrid`, `ScoreNum`). The
 * matching Set or Add methods then update that widget, so each Create call has to come before its
 * update call. Until then the null checks make the update methods do nothing.
 */
using UnityEngine;
using PathologicalGames;

public class BaseSettingItem : MonoBehaviour {

    /// <summary>
    /// Parent of every item the Create methods add; after each add they set repositionNow and call
    /// Reposition so the new child is placed at once rather than overlapping earlier items.
    /// </summary>
    public UIRelativeGrid grid;

    /// <summary>
    /// Assigned only by CreateFind; calling CreateFind again points it at the newest item, and
    /// SetFind only changes that one.
    /// </summary>
    public UISprite findSp;

    /// <summary>
    /// Assigned only by CreatePictureFind; SetPictureFind loads into whichever item was created
    /// last.
    /// </summary>
    public UITexture findTex;

    /// <summary>
    /// Inner grid of the item made by CreateLuBiao; AddLuBiao rebuilds its children.
    /// </summary>
    public UIRelativeGrid lubiaoGrid;

    /// <summary>
    /// Number label of the most recent CreateNumber item; callers write the score through this
    /// reference.
    /// </summary>
    public UILabel ScoreNum;

	public BaseSettingItem()
	{
		
	}

	/// <summary>
	/// The text field shows DefaultValue while the slider starts at slidevalue; the two are set
	/// independently and need not match. The change handler is attached only after the starting
	/// value is set.
	/// </summary>
	public void CreateSlide(string Title, UIProgressBar.OnChangeValue onchange, float slidevalue, float DefaultValue)
	{
		GameObject slide_item = NGUITools.AddChild(grid.gameObject,PoolManager.Pools["MenuePool"].prefabs["Slider_Item"].gameObject);

        slide_item.transform.Find("Title").GetComponent<UILabel>().text = Title;


        slide_item.transform.Find("InputBg/InputLabel").GetComponent<UILabel>().text = DefaultValue.ToString();

        UISlider slide = slide_item.transform.Find("Slider").GetComponent<UISlider>();
        slide.value = slidevalue;
        slide.SetOnChange(onchange);
		
		grid.repositionNow = true;
		grid.Reposition();
	}
	
    /// <summary>
    /// Unlike CreateSlide, the value text sits on the thumb and is cast to int, so 7.9 shows as
    /// "7"; ForceUpdate redraws the slider for the new value before the handler is attached.
    /// </summary>
    public void Create3DSlide(string Title, UIProgressBar.OnChangeValue onchange, float slidevalue, float DefaultValue)
    {
        GameObject slide_item = NGUITools.AddChild(grid.gameObject, PoolManager.Pools["MenuePool"].prefabs["3D_Slider_Item"].gameObject);

        slide_item.transform.Find("Title").GetComponent<UILabel>().text = Title;
        UISlider slide = slide_item.transform.Find("Slider").GetComponent<UISlider>();
        slide.transform.Find("Thumb/InputLabel").GetComponent<UILabel>().text = ((int)DefaultValue).ToString();
        slide.value = slidevalue;
        slide.ForceUpdate();
        slide.SetOnChange(onchange);
        
        grid.repositionNow = true;
        grid.Reposition();
    }
	/// <summary>
	/// The click handler goes on the TargetSprite child rather than the item root, so only the
	/// colour swatch responds; the swatch starts tinted with DefaultColor.
	/// </summary>
	public void CreateColor(string Title, UIEventListener.VoidDelegate listen, Color DefaultColor)
	{
		GameObject slide_item = NGUITools.AddChild(grid.gameObject,PoolManager.Pools["MenuePool"].prefabs["Weak_Color_Item"].gameObject);
		slide_item.transform.Find("Title").GetComponent<UILabel>().text = Title;
		UIEventListener.Get(slide_item.transform.Find("TargetSprite").gameObject).onClick = listen;
		slide_item.transform.Find("TargetSprite").GetComponent<UISprite>().color = DefaultColor;
		grid.repositionNow = true;
		grid.Reposition();
	}

	/// <summary>
	/// DefaultValue indexes arry and must be in range: with {"Low","Mid","High"} and 2 the popup
	/// starts on "High". The popup gets its own list built from arry.
	/// </summary>
	public void CreatePopUp(string Title, string[] arry, UIPopupList.OnChangeValue onchange, int DefaultValue)
	{
		GameObject slide_item = NGUITools.AddChild(grid.gameObject,PoolManager.Pools["MenuePool"].prefabs["Popup_Item"].gameObject);
		
		slide_item.transform.Find("Title").GetComponent<UILabel>().text = Title;
		
		UIPopupList popup = slide_item.transform.Find("Popup").GetComponent<UIPopupList>();
		popup.items = new System.Collections.Generic.List<string>(arry);
		
		popup.value = arry[DefaultValue];
		popup.SetOnChange(onchange);
		
		grid.repositionNow = true;
		grid.Reposition();
	}
    /// <summary>
    /// Same steps as CreatePopUp, using the "3D_Popup_Item" prefab.
    /// </summary>
    public void Create3DPopUp(string Title, string[] arry, UIPopupList.OnChangeValue onchange, int DefaultValue)
    {
        GameObject slide_item = NGUITools.AddChild(grid.gameObject, PoolManager.Pools["MenuePool"].prefabs["3D_Popup_Item"].gameObject);

        slide_item.transform.Find("Title").GetComponent<UILabel>().text = Title;

        UIPopupList popup = slide_item.transform.Find("Popup").GetComponent<UIPopupList>();
        popup.items = new System.Collections.Generic.List<string>(arry);

        popup.value = arry[DefaultValue];   
        popup.SetOnChange(onchange);

        grid.repositionNow = true;
        grid.Reposition();
    }

	public void CreateTitle(string Title)
	{
		GameObject slide_item = NGUITools.AddChild(grid.gameObject,PoolManager.Pools["MenuePool"].prefabs["Title_Item"].gameObject);
		
		slide_item.transform.Find("Title").GetComponent<UILabel>().text = Title;
		
		grid.repositionNow = true;
		grid.Reposition();
		
	}

    /// <summary>
    /// Virtual, so a subclass can replace how plain text rows are built; this version writes to a
    /// child named "text".
    /// </summary>
    public virtual void CreateLabel(string label)
    {
        GameObject slide_item = NGUITools.AddChild(grid.gameObject, PoolManager.Pools["MenuePool"].prefabs["Label_Item"].gameObject);

        slide_item.transform.Find("text").GetComponent<UILabel>().text = label;

        grid.repositionNow = true;
        grid.Reposition();
    }
    public void CreateGameTitle(string Title)
    {
        GameObject slide_item = NGUITools.AddChild(grid.gameObject, PoolManager.Pools["MenuePool"].prefabs["Game_Title_Item"].gameObject);

        slide_item.transform.Find("Title").GetComponent<UILabel>().text = Title;

        grid.repositionNow = true;
        grid.Reposition();
    }
    /// <summary>
    /// Each call adds a new number row and moves ScoreNum to it.
    /// </summary>
    public void CreateNumber()
    {
        GameObject item = NGUITools.AddChild(grid.gameObject, PoolManager.Pools["MenuePool"].prefabs["Number_Item"].gameObject);

        ScoreNum = item.transform.Find("Number").GetComponent<UILabel>();

        grid.repositionNow = true;
        grid.Reposition();
    }

	/// <summary>
	/// The click handler is on the item root, so a click anywhere on the button fires it; the item
	/// is returned so the caller can change it later.
	/// </summary>
	public GameObject CreateGameButton(string Title, UIEventListener.VoidDelegate listen)
	{
		GameObject slide_item = NGUITools.AddChild(grid.gameObject,PoolManager.Pools["MenuePool"].prefabs["Game_Button_Item"].gameObject);
		
		slide_item.transform.Find("Label").GetComponent<UILabel>().text = Title;
		UIEventListener.Get(slide_item).onClick = listen;
		grid.repositionNow = true;
		grid.Reposition();
        return slide_item;
	}

    /// <summary>
    /// Same as CreateGameButton but built from the "Button_Item" prefab.
    /// </summary>
    public GameObject CreateButton(string Title, UIEventListener.VoidDelegate listen)
    {
        GameObject slide_item = NGUITools.AddChild(grid.gameObject, PoolManager.Pools["MenuePool"].prefabs["Button_Item"].gameObject);

        slide_item.transform.Find("Label").GetComponent<UILabel>().text = Title;
        UIEventListener.Get(slide_item).onClick = listen;
        grid.repositionNow = true;
        grid.Reposition();
        return slide_item;
    }
    /// <summary>
    /// Same as CreateGameButton but built from the "3D_Button_Item" prefab.
    /// </summary>
    public GameObject Create3DButton(string Title, UIEventListener.VoidDelegate listen)
    {
        GameObject slide_item = NGUITools.AddChild(grid.gameObject, PoolManager.Pools["MenuePool"].prefabs["3D_Button_Item"].gameObject);

        slide_item.transform.Find("Label").GetComponent<UILabel>().text = Title;
        UIEventListener.Get(slide_item).onClick = listen;
        grid.repositionNow = true;
        grid.Reposition();
        return slide_item;
    }

    /// <summary>
    /// Same wiring as CreateColor, using the "Weak_Color_Title_Item" prefab.
    /// </summary>
    public void CreateColorWithHead(string Title, UIEventListener.VoidDelegate listen, Color DefaultColor)
    {
            GameObject slide_item = NGUITools.AddChild(grid.gameObject, PoolManager.Pools["MenuePool"].prefabs["Weak_Color_Title_Item"].gameObject);
            slide_item.transform.Find("Title").GetComponent<UILabel>().text = Title;
            UIEventListener.Get(slide_item.transform.Find("TargetSprite").gameObject).onClick = listen;
            slide_item.transform.Find("TargetSprite").GetComponent<UISprite>().color = DefaultColor;
            grid.repositionNow = true;
            grid.Reposition();
    }

    public void CreatePictureFind()
    {
        GameObject slide_item = NGUITools.AddChild(grid.gameObject, PoolManager.Pools["MenuePool"].prefabs["FindPicture_Item"].gameObject);
        findTex = slide_item.transform.Find("bg/targettex").GetComponent<UITexture>();
        grid.repositionNow = true;
        grid.Reposition();
    }


	/// <summary>
	/// The sprite name is cleared so the slot shows nothing until SetFind supplies one.
	/// </summary>
	public void CreateFind()
	{
		GameObject slide_item = NGUITools.AddChild(grid.gameObject,PoolManager.Pools["MenuePool"].prefabs["Find_Item"].gameObject);
		
		findSp = slide_item.transform.Find("bg/TargetSprite").GetComponent<UISprite>();
		
		findSp.spriteName = string.Empty;
		
		grid.repositionNow = true;
		grid.Reposition();
		
	}

    /// <summary>
    /// The image is loaded from a Resources folder numbered from one. For example, fileindex 0
    /// loads "texture/FindPicture/1/item_1". It starts at native size and is then shrunk to fit its
    /// parent.
    /// </summary>
    public void SetPictureFind(int fileindex)
    {
        if (findTex != null)
        {
            int num = fileindex + 1;
            findTex.mainTexture = Resources.Load("texture/FindPicture/" + num + "/item_" + num) as Texture;
            findTex.MakePixelPerfect();
            // Stays 0 when the texture has no parent widget.
            int height = 0;
            if(findTex.parent != null)
            {
                height = findTex.parent.GetComponent<UIWidget>().height;
            }
            
            // Only images taller than the parent are shrunk, with their aspect ratio kept. With a
            // parent 300 high and a 400x560 image, scale is 280/560 = 0.5, giving 200x280.
            if(findTex.height > height)
            {
                float scale = (float)(height - 20) / findTex.height;

                findTex.width = (int)(findTex.width * scale);
                findTex.height = height - 20;
             }
        }
    }

	/// <summary>
	/// The rotation is applied about the z axis in degrees; visible switches the sprite's whole
	/// GameObject on or off.
	/// </summary>
	public void SetFind(string spname,int roatation, bool visible)
	{
		if(findSp != null)
		{
			findSp.spriteName = spname;
			
			findSp.transform.localRotation = Quaternion.Euler(0,0,roatation);
			
			findSp.gameObject.SetActive(visible);
		}
	}
	
	public void CreateLuBiao()
	{
		GameObject slide_item = NGUITools.AddChild(grid.gameObject,PoolManager.Pools["MenuePool"].prefabs["LuBiao_Item"].gameObject);
		
		lubiaoGrid = slide_item.transform.Find("grid").GetComponent<UIRelativeGrid>();
		
		grid.repositionNow = true;
		grid.Reposition();
	}

    /// <summary>
    /// Any old entries are destroyed first, so each call replaces the row; with visible false the
    /// row is left empty. num must not exceed lubiaolist.Count, because entry i reads
    /// lubiaolist[i].
    /// </summary>
    public void AddLuBiao(System.Collections.Generic.List<int> lubiaolist, int num, bool visible)
    {
        if (lubiaoGrid != null)
        {
            NGUITools.DestroyChildren(lubiaoGrid.transform);
            if (!visible)
            {
                return;
            }
            for (int i = 0; i < num; i++)
            {
                GameObject slide_item = NGUITools.AddChild(lubiaoGrid.gameObject, PoolManager.Pools["MenuePool"].prefabs["LuBiao_Item_Sp"].gameObject);
                UISprite sp = slide_item.GetComponent<UISprite>();
                // Each stored value is shifted up by one in the sprite name, so the value 0
                // becomes "lb_1".
                sp.spriteName = ("lb_" + (lubiaolist[i] + 1));
                // The width scales with screen width against a 1920 base of 45 and shrinks as the
                // list grows. A 1280-wide screen with 3 entries gives 30; a 1920-wide screen with
                // 5 entries gives 27.
                sp.width = Mathf.RoundToInt(Screen.width / 1920.0f * 45.0f * (3f / lubiaolist.Count));
            }
            lubiaoGrid.repositionNow = true;
            lubiaoGrid.Reposition();
        }
    }

	/// <summary>
	/// Callback signatures kept in this class for settings menus: colour, popup index, slider
	/// value, slider value with its transform, and a no-argument action.
	/// </summary>
	public delegate void ColorChange(Color color);
	public delegate void PopUpChange(int index);
	public delegate void SlideChange(float value);
	public delegate void SlideChangeWithTrans(Transform trans, float value);
	public delegate void TrainControl();
}
