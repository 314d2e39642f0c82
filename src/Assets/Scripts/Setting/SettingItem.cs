/*
 * Builds a settings panel of NGUI sliders, color swatches and popups for a training mode, and
 * edits the settings object that Awake takes from GameRecord. Each builder method adds pooled
 * prefab rows under the grid and keeps references to the controls it created. User edits arrive
 * through the On* handlers. These convert the slider position through the settings object, update
 * the row's label and pass the converted value to whichever public delegate a caller has assigned.
 * The Load*_DefaultSetting methods overwrite settings, and RestCompent then pushes the new values
 * onto any control still referenced; after ClearComponet, RestCompent skips every control.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
public class SettingItem : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake from GameRecord's trainsettinfo; the default loaders, popup handlers and
    /// color callbacks all read and write this field.
    /// </summary>
    public SettigInfo settinginfo;
    enum SettingType
    {
        Train_noRange,
        Train_Range,
        Move_Single,
        Move_Double
    }
    /// <summary>
    /// Parent of every generated row; each Create helper adds a child and calls Reposition so the
    /// rows lay out again at once.
    /// </summary>
    private UIGrid grid;

    /// <summary>
    /// The swatch last clicked; the click handlers set it before opening the color picker, and the
    /// picker callbacks recolor its UISprite.
    /// </summary>
    public GameObject chooseobj;
    public delegate void SlideChange(float value);
    public delegate void ColorChange(Color color);
    public delegate void PopUpChange(int index);
    public delegate void StartTrain();
    public delegate void TrainControl();

    /// <summary>
    /// Slider delegates receive converted setting values, the same numbers shown in the row labels,
    /// not raw 0–1 slider positions; each call is null-checked, so any may stay unassigned.
    /// </summary>
    public  SlideChange SizeChange;
    public SlideChange SpeedChange;
    public SlideChange MaxMoveSizeChange;
    public SlideChange MinMoveSizeChange;
    public SlideChange BriteChange;
    public SlideChange MoveTagSizeChange;
    public ColorChange FogColorChange;
    public ColorChange BgColorChange;
    public PopUpChange EyeRangeChange;
    public PopUpChange MoveDirectChange;
    public PopUpChange MoveTypeChange;

    /// <summary>
    /// OnStartTrain is replaced by the move-setting builders, and OnResetSet by SetRestTrain; the
    /// Start and Reset buttons wired in Awake fire them.
    /// </summary>
    public StartTrain OnStartTrain;
    public TrainControl OnResetSet;

    /// <summary>
    /// References to the controls the current builder created; a control the chosen group lacks
    /// stays null (unless set earlier), and RestCompent relies on that to skip it.
    /// </summary>
    UISlider _SizeSlide;
    UISlider _TagSizeSlide;
    UISlider _SpeedSlide;
    UISlider _BrightSlide;
    UISlider _MaxMoveSlide;
    UISlider _MinMoveSlide;
    UISprite _FogBgSp;
    UISprite _BackBgSp;
    UIPopupList _RangePop;
    UIPopupList _MoveTypePop;
    UIPopupList _MoveDirectPop;

    /// <summary>
    /// Drops the control references without destroying their GameObjects, so later RestCompent
    /// calls leave those rows alone; delegates and settinginfo are untouched.
    /// </summary>
    public void ClearComponet()
    {
        _SizeSlide = null;
        _SpeedSlide = null;
        _TagSizeSlide = null;
        _BrightSlide = null;
        _MaxMoveSlide = null;
        _MinMoveSlide = null;
        _FogBgSp = null;
        _BackBgSp = null;
        _RangePop = null;
        _MoveTypePop = null;
        _MoveDirectPop = null;
    }
    /// <summary>
    /// Button clicks are added once here, so they survive grid rebuilds and call whichever delegate
    /// is current at click time.
    /// </summary>
    void Awake()
    {
        settinginfo = GameRecord.instance().trainsettinfo;
        grid=transform.Find("bg/grid").GetComponent<UIGrid>();

        transform.Find("bg/StartButton").GetComponent<UIButton>().onClick.Add(new EventDelegate(StartTrainClick));
        transform.Find("bg/RestButton").GetComponent<UIButton>().onClick.Add(new EventDelegate(RestTrainClick));
    }
    /// <summary>
    /// Resets range index, speed, brightness, movement limits and both colors, then picks Big from
    /// the display type before refreshing the controls.
    /// </summary>
    public void LoadTrain_DefaultSetting(int index)
    {

        settinginfo.EyeRangeIndex = 0;
        settinginfo.Speed =  7.7f;
        settinginfo.Bright =  1;
        settinginfo.MaxMoveSize =  7.4f;
        settinginfo.MinMoveSize =  0.1f;
        settinginfo.FogColor = Color.black;
        settinginfo.BgColor = Color.white;

        // index is cast to Globe.Train_Dis_Type; Custom_Cross gets 0.1, each other listed type
        // 0.9, and a value matching no case leaves Big unchanged.
        switch ((Globe.Train_Dis_Type)index)
        {
            case Globe.Train_Dis_Type.E:
                settinginfo.Big = 0.9f;
                break;
            case Globe.Train_Dis_Type.C:
                settinginfo.Big = 0.9f;
                break;
            case Globe.Train_Dis_Type.Number:
                settinginfo.Big = 0.9f;
                break;
            case Globe.Train_Dis_Type.Character:
                settinginfo.Big = 0.9f;
                break;
            case Globe.Train_Dis_Type.Graph:
                settinginfo.Big = 0.9f;
                break;
            case Globe.Train_Dis_Type.Custom_Cross:
                settinginfo.Big = 0.1f;
                break;
            case Globe.Train_Dis_Type.Asti_Panel:
                settinginfo.Big = 0.9f;
                break;
        }
        RestCompent(settinginfo);
    }
    /// <summary>
    /// Sets exactly the eight values the single-move panel exposes (size, speed, brightness, target
    /// size, move type, direction, two colors), then refreshes the controls.
    /// </summary>
    public void LoadMoveSingle_DefaultSetting(int index)
    {
        settinginfo.Big = 12.3f;
       
        settinginfo.Speed =  8.2f;
        settinginfo.Bright =  1;
        settinginfo.MoveTagBig =  0.1f;
        settinginfo.FogColor = Color.black;
        settinginfo.BgColor = Color.white;
        settinginfo.MoveTypeIndex = 0;
        settinginfo.MoveDirectIndex = 0;
        RestCompent(settinginfo);
    }
    /// <summary>
    /// Sets only the four values the double-move panel shows: speed, brightness and the two colors.
    /// </summary>
    public void LoadMoveDouble_DefaultSetting(int index)
    {
        settinginfo.Speed = 4;
        settinginfo.Bright =  1;
        settinginfo.FogColor = Color.black;
        settinginfo.BgColor = Color.white;
        RestCompent(settinginfo);
    }
    public void SetRestTrain(TrainControl rt)
    {
        this.OnResetSet = rt;
    }
    void StartTrainClick()
    {
        if (OnStartTrain != null)
        {
            OnStartTrain();
        }
    }
    void RestTrainClick()
    {
        if (OnResetSet != null)
        {
            OnResetSet();
        }
    }
    /// <summary>
    /// Copies values onto each non-null control. Sliders take positions from sf's GetSlider*
    /// converters. Swatches become black and white and the range popup its first item, whatever sf
    /// holds. The move popups use sf's indices, which must lie within their item lists.
    /// </summary>
    public void RestCompent(SettigInfo sf)
    {
        if (_SizeSlide != null)
        {
            _SizeSlide.value = sf.GetSliderBigValue();
        }
        if (_SpeedSlide != null)
        {
            _SpeedSlide.value = sf.GetSliderSpeedValue();
        }
        if (_BrightSlide != null)
        {
            _BrightSlide.value = sf.GetSliderBrightValue();
        }
        if (_MaxMoveSlide != null)
        {
            _MaxMoveSlide.value = sf.GetSliderMaxMoveValue();
        }
        if (_MinMoveSlide != null)
        {
            _MinMoveSlide.value = sf.GetSliderMinMoveValue();
        }
        if (_TagSizeSlide != null)
        {
            _TagSizeSlide.value = sf.GetSliderMoveTagBigValue();
        }
        if (_FogBgSp != null)
        {
            _FogBgSp.color = Color.black;
        }
        if (_BackBgSp != null)
        {
            _BackBgSp.color = Color.white;
        }
        if (_RangePop != null)
        {
            _RangePop.value = _RangePop.items[0];
        }
        if (_MoveTypePop != null)
        {
            _MoveTypePop.value = _MoveTypePop.items[sf.MoveTypeIndex];
        }
        if (_MoveDirectPop != null)
        {
            _MoveDirectPop.value = _MoveDirectPop.items[sf.MoveDirectIndex];
        }

    }
    /// <summary>
    /// The row's children must sit at Title, InputBg/InputLabel and Slider, because the slider
    /// handlers find the label through transform.parent. The label shows DefaultValue unformatted,
    /// for example 12.3. The start position is set before onchange is attached, so it does not run
    /// the handler.
    /// </summary>
    UISlider CreateSlide(string Title, UIProgressBar.OnChangeValue onchange, float slidevalue,float DefaultValue)
    {

        GameObject tempobj = NGUITools.AddChild(grid.gameObject, PoolManager.Pools["MenuePool"].prefabs["Slider_Item"].gameObject);
        tempobj.transform.Find("Title").GetComponent<UILabel>().text = Title;
        tempobj.transform.Find("InputBg/InputLabel").GetComponent<UILabel>().text = DefaultValue.ToString();
        UISlider tempslide = tempobj.transform.Find("Slider").GetComponent<UISlider>();
        tempslide.value = slidevalue;
        tempslide.SetOnChange(onchange);
        grid.Reposition();
        return tempslide;
    }
    /// <summary>
    /// The click listener sits on TargetSprite itself, so the GameObject handed to
    /// OnClickForgGround or OnClickBackGround is the swatch whose UISprite gets recolored.
    /// </summary>
    UISprite CreateColor(string Title, UIEventListener.VoidDelegate listen,Color DefaultColor)
    {
        GameObject tempobj = NGUITools.AddChild(grid.gameObject, PoolManager.Pools["MenuePool"].prefabs["Color_Item"].gameObject);
         tempobj.transform.Find("Title").GetComponent<UILabel>().text = Title;

        UIEventListener.Get(tempobj.transform.Find("TargetSprite").gameObject).onClick = listen;
        tempobj.transform.Find("TargetSprite").GetComponent<UISprite>().color = DefaultColor;
        grid.Reposition();
        return tempobj.transform.Find("TargetSprite").GetComponent<UISprite>();
    }
    /// <summary>
    /// No reference is returned, so RestCompent and ClearComponet never touch buttons.
    /// </summary>
    public void CreateButton(string Title, UIEventListener.VoidDelegate listen)
    {
        GameObject tempobj = NGUITools.AddChild(grid.gameObject, PoolManager.Pools["MenuePool"].prefabs["3D_Button_Item"].gameObject);
        tempobj.transform.Find("Label").GetComponent<UILabel>().text = Title;
        UIEventListener.Get(tempobj).onClick = listen;
        grid.Reposition();
    }
    /// <summary>
    /// DefaultValue must index into arry, here 0 or 1 for two items; a larger index throws before
    /// the row is wired.
    /// </summary>
    UIPopupList CreatePopUp(string Title,string []arry,UIPopupList.OnChangeValue onchange,int DefaultValue)
    {
        GameObject tempobj = NGUITools.AddChild(grid.gameObject, PoolManager.Pools["MenuePool"].prefabs["Popup_Item"].gameObject);
        tempobj.transform.Find("Title").GetComponent<UILabel>().text = Title;
        UIPopupList temppop = tempobj.transform.Find("Popup").GetComponent<UIPopupList>();
        temppop.items = new List<string>(arry);
        temppop.value = arry[DefaultValue];
        temppop.SetOnChange(onchange);
        grid.Reposition();
        return  temppop;
    }
  
    /// <summary>
    /// Adds five sliders and two color rows, each starting from the current settinginfo values.
    /// </summary>
    public void CreateGroup_NoRange()
    {
            _SizeSlide = CreateSlide("大小", OnSlideBigChange, settinginfo.GetSliderBigValue(), settinginfo.Big);
            _SpeedSlide = CreateSlide("速度", OnSlideSpeedChange, settinginfo.GetSliderSpeedValue(), settinginfo.Speed);
            _BrightSlide = CreateSlide("亮度", OnSlideBrightChange, settinginfo.GetSliderBrightValue(), settinginfo.Bright);
            _MaxMoveSlide = CreateSlide("最大运动", OnSlideMaxMove, settinginfo.GetSliderMaxMoveValue(), settinginfo.MaxMoveSize);
            _MinMoveSlide = CreateSlide("最小运动", OnSlideMinMove, settinginfo.GetSliderMinMoveValue(), settinginfo.MinMoveSize);
            _FogBgSp = CreateColor("前景色", OnClickForgGround, settinginfo.FogColor);
            _BackBgSp = CreateColor("背景色", OnClickBackGround, settinginfo.BgColor);


      
    }
    public void CreateGroup_Range()
    {
        // The range popup has two items, so EyeRangeIndex must be 0 or 1.
        _RangePop = CreatePopUp("范围", new string[2] { "4.0~4.3", "4.4~4.8" }, OnPopUpRangeChange, settinginfo.EyeRangeIndex);
        CreateGroup_NoRange();
      
    }
    /// <summary>
    /// Replaces any earlier start callback. Control references this builder doesn't set keep
    /// earlier values unless ClearComponet ran first.
    /// </summary>
    public void CreateDoubleMoveSetting(StartTrain st)
    {
        OnStartTrain = null;
        this.OnStartTrain = st;
        _SpeedSlide = CreateSlide("速度", OnSlideSpeedChange, settinginfo.GetSliderSpeedValue(), settinginfo.Speed);
        _BrightSlide = CreateSlide("亮度", OnSlideBrightChange, settinginfo.GetSliderBrightValue(), settinginfo.Bright);
        _FogBgSp = CreateColor("前景色", OnClickForgGround, settinginfo.FogColor);
        _BackBgSp = CreateColor("背景色", OnClickBackGround, settinginfo.BgColor);
   
    }
    /// <summary>
    /// Both popups have two items, so MoveTypeIndex and MoveDirectIndex must be 0 or 1.
    /// </summary>
    public void CreateSingleMoveSetting(StartTrain st)
    {
        OnStartTrain = null;
        this.OnStartTrain = st;
        _SizeSlide = CreateSlide("大小", OnSlideBigChange, settinginfo.GetSliderBigValue(), settinginfo.Big);
        _SpeedSlide = CreateSlide("速度", OnSlideSpeedChange, settinginfo.GetSliderSpeedValue(), settinginfo.Speed);
        _BrightSlide = CreateSlide("亮度", OnSlideBrightChange, settinginfo.GetSliderBrightValue(), settinginfo.Bright);
        _TagSizeSlide = CreateSlide("视标大小", OnSlideTagSizeChange, settinginfo.GetSliderMoveTagBigValue(), settinginfo.MoveTagBig);
        _MoveTypePop = CreatePopUp("运动类型", new string[2]{"椭圆运动","倒八字运动"},OnPopUpMoveTypeChange, settinginfo.MoveTypeIndex);
        _MoveDirectPop = CreatePopUp("运动方向", new string[2] { "顺时针运动", "逆时针运动" }, OnPopUpMoveDirectChange, settinginfo.MoveDirectIndex);
        _FogBgSp = CreateColor("前景色", OnClickForgGround, settinginfo.FogColor);
        _BackBgSp = CreateColor("背景色", OnClickBackGround, settinginfo.BgColor);
    
    }
   

    void OnPopUpMoveTypeChange(int index)
    {
        Debug.Log("OnPopUpMoveTypeChange " + index);
        // Stores and forwards only a different index, so reselecting the current item sends
        // nothing.
        if (settinginfo.MoveTypeIndex != index)
        {
            this.settinginfo.MoveTypeIndex = index;
            if (MoveTypeChange != null)
            {
                MoveTypeChange(index);
            }
        }

    }
    void OnPopUpMoveDirectChange(int index)
    {
        Debug.Log("OnPopUpMoveDirectChange " + index);
        // Same guard: an unchanged direction index is neither stored again nor forwarded.
        if (settinginfo.MoveDirectIndex != index)
        {
            this.settinginfo.MoveDirectIndex = index;
            if (MoveDirectChange != null)
            {
                MoveDirectChange(index);
            }
        }
    }
   
    void OnPopUpRangeChange(int index)
    {
        // An unchanged range index is ignored; a new one is stored before EyeRangeChange sees it.
        if (settinginfo.EyeRangeIndex != index)
        {
            this.settinginfo.EyeRangeIndex = index;
            Debug.Log("indexChange " + index);
            if (EyeRangeChange != null)
            {
                EyeRangeChange(index);
            }
        }
    }
   
    /// <summary>
    /// Converts the slider position with GetBrightValue, shows it to one decimal in the sibling
    /// InputLabel, and forwards the converted number; for example 0.96 displays as "1.0".
    /// </summary>
    void OnSlideBrightChange(Transform transform, float value)
    {
        Transform nowT = transform.parent.Find("InputBg/InputLabel");
        if (nowT != null)
        {
            nowT.GetComponent<UILabel>().text = settinginfo.GetBrightValue(value).ToString("0.0");
        }
        if (BriteChange != null)
        {
            BriteChange(settinginfo.GetBrightValue(value));
        }
  
    }
    /// <summary>
    /// Same pattern for size: GetBigValue's result is shown with "0.0" and sent to SizeChange.
    /// </summary>
    void OnSlideBigChange(Transform transform, float value)
    {
        Transform nowT=transform.parent.Find("InputBg/InputLabel");
        if (nowT != null)
        {
            nowT.GetComponent<UILabel>().text = settinginfo.GetBigValue(value).ToString("0.0");
        }
        if (SizeChange != null)
        {
            SizeChange(settinginfo.GetBigValue(value));
        }
    
    }
    /// <summary>
    /// A converted speed of 7.74 shows as "7.7", but SpeedChange receives the full 7.74.
    /// </summary>
    void OnSlideSpeedChange(Transform transform, float value)
    {

        Transform nowT = transform.parent.Find("InputBg/InputLabel");
        if (nowT != null)
        {
            nowT.GetComponent<UILabel>().text = settinginfo.GetSpeedValue(value).ToString("0.0");
        }
        if (SpeedChange != null)
        {
            SpeedChange(settinginfo.GetSpeedValue(value));
        }

    }
    /// <summary>
    /// Label and MaxMoveSizeChange both get GetMaxMoveSizeValue's conversion.
    /// </summary>
    void OnSlideMaxMove(Transform transform, float value)
    {
        Transform nowT = transform.parent.Find("InputBg/InputLabel");
        if (nowT != null)
        {
            nowT.GetComponent<UILabel>().text = settinginfo.GetMaxMoveSizeValue(value).ToString("0.0");
        }
        if (MaxMoveSizeChange != null)
        {
            MaxMoveSizeChange(settinginfo.GetMaxMoveSizeValue(value));
        }

    }
    /// <summary>
    /// Label and MinMoveSizeChange both get GetMinMoveSizeValue's conversion.
    /// </summary>
    void OnSlideMinMove(Transform transform, float value)
    {
        Transform nowT = transform.parent.Find("InputBg/InputLabel");
        if (nowT != null)
        {
            nowT.GetComponent<UILabel>().text = settinginfo.GetMinMoveSizeValue(value).ToString("0.0");
        }
        if (MinMoveSizeChange != null)
        {
            MinMoveSizeChange(settinginfo.GetMinMoveSizeValue(value));
        }

    }    void OnSlideTagSizeChange(Transform transform, float value)
    {
        // Target-size handler: the parent lookup finds the row's InputLabel; a missing label skips
        // only the text update.
        Transform nowT = transform.parent.Find("InputBg/InputLabel");
        if (nowT != null)
        {
            nowT.GetComponent<UILabel>().text = settinginfo.GetMoveTagSizeValue(value).ToString("0.0");
        }
        if (MoveTagSizeChange != null)
        {
            MoveTagSizeChange(settinginfo.GetMoveTagSizeValue(value));
        }

    }
    /// <summary>
    /// Picker callback: writes FogColor, recolors the swatch in chooseobj, then notifies; chooseobj
    /// must already be set, as OnClickForgGround does.
    /// </summary>
    void ChangeFogColor(Color color)
    {
       
        settinginfo.FogColor = color;
        chooseobj.GetComponent<UISprite>().color = color;
        if (FogColorChange != null)
        {
            FogColorChange(color);
        }
       
    }

    /// <summary>
    /// Writes BgColor and recolors chooseobj, which OnClickBackGround set before opening the
    /// picker.
    /// </summary>
    void ChangeBackColor(Color color)
    {
        
        settinginfo.BgColor = color;
        chooseobj.GetComponent<UISprite>().color = color;
        if (BgColorChange != null)
        {
            BgColorChange(color);
        }
      
    }
    void OnClickBackGround(GameObject obj)
    {
        // Records the clicked swatch first so ChangeBackColor knows which sprite to recolor.
        chooseobj = obj;
        ColorManager._instance.Show(new ColorManager.ChangeColor(ChangeBackColor));
    }
    void OnClickForgGround(GameObject obj)
    {
        // Records the clicked swatch first so ChangeFogColor recolors that sprite.
        chooseobj = obj;
        ColorManager._instance.Show(new ColorManager.ChangeColor(ChangeFogColor));
    }
    void Update()
    {

    }
}
