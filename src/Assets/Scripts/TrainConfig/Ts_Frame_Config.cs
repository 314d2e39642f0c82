/*
 * Runs a shape-alignment exercise. A red static shape and a blue movable shape are loaded from
 * Resources, the movable one is placed at a random offset, and arrow-key callbacks registered with
 * OnKeyBoardToggle move it at moveSpeed units per second. After every move, JugePos checks whether
 * it lies within 5 units of the origin on both axes, starting the 3-second timer and blinking both
 * shapes when it does. HunHe then repaints the overlapping opaque pixels of the movable shape
 * black. SetTex must run before any arrow callback, since it sets the textures, pixel arrays and
 * moveTrans those callbacks use.
 */
using System;
using UnityEngine;

public class Ts_Frame_Config : BaseConfig
{
    /// <summary>
    /// Display size of the static shape; SetTex copies TempEdgeWidth into it and into MoveWidth.
    /// </summary>
    public int EdgeWidth = 128;                //初始化边角素材大小
    public int MoveWidth = 128;                //初始化形状素材大小
    /// <summary>
    /// Set by SetWidth and applied at the next SetTex.
    /// </summary>
    public int TempEdgeWidth = 128;            //边角素材大小
    public int FramePosX;
    public int FramePosY;

    /// <summary>
    /// Units per second; the arrow handlers scale it by Time.deltaTime.
    /// </summary>
    public float moveSpeed = 80f;

    /// <summary>
    /// Started while aligned and stopped otherwise; SetTex gives it the success handler.
    /// </summary>
    public Timer time = new Timer(3f);

    /// <summary>
    /// Wrapped by NextTrain to 0..4 and 0..19, then loaded as image names 1..5 and 1..20.
    /// </summary>
    public int CurrentMoveIndex;
    public int CurrentStaticIndex;

    private UITexture _stativTex;
    private UITexture _moveTex;

    /// <summary>
    /// Working pixel copies of the loaded images; HunHe reads colorred and rewrites colorblue in
    /// place.
    /// </summary>
    private Color[] colorred;
    private Color[] colorblue;

    private Texture2D tex2dred;
    private Texture2D tex2dblue;

    private Transform moveTrans;

    private Action<bool> _onClickKey;            //按键点击事件回调

    #region
    public void SetWidth(int index)
    {
        // Index 0 gives 128 and index 1 gives 256.
        TempEdgeWidth = 128*(index+1);
    }
    public void InitRandomPos()
    {
        // Integer Random.Range excludes the upper bound, so each picks 0 or 1, the side of center
        // on that axis.
        int num_width_posx = UnityEngine.Random.Range(0, 2);
        int num_width_posy = UnityEngine.Random.Range(0, 2);

        // Side 0 draws from (E-W)/2 up to but not including -E/2, side 1 from E/2 up to (W-E)/2;
        // with E 128 and a 1280-wide screen that is -576..-65 or 64..575, at least half a width
        // off center.
        FramePosX = UnityEngine.Random.Range(num_width_posx == 0 ? (EdgeWidth - Screen.width)/2 : EdgeWidth / 2
            ,num_width_posx==0 ? -EdgeWidth/2 : (Screen.width-EdgeWidth)/2);
        FramePosY = UnityEngine.Random.Range(num_width_posy == 0 ? (EdgeWidth - Screen.height) / 2 : EdgeWidth / 2
            , num_width_posy == 0 ? -EdgeWidth / 2 : (Screen.height - EdgeWidth) / 2);
    }
    public void SetTex(UITexture statictex,UITexture movetex,Timer.EventHandler success,Action<bool> onclick=null)
    {
        // A null callback keeps whatever an earlier SetTex registered.
        if (onclick != null)
        {
            _onClickKey = onclick;
        }
        // Must precede InitRandomPos, which reads EdgeWidth.
        MoveWidth = EdgeWidth = TempEdgeWidth;
        _stativTex = statictex;
        _moveTex = movetex;
        
        InitRandomPos();

        statictex.height = statictex.width = EdgeWidth;
        movetex.height = movetex.width = MoveWidth;
        movetex.transform.localPosition = new Vector3(FramePosX, FramePosY, 0);
        moveTrans = movetex.transform;
        // Higher depth draws the movable shape above the static one.
        statictex.depth = 3;
        movetex.depth = 4;

        // Each SetTex call registers these arrow and success callbacks again.
        OnKeyBoardToggle._instance.SetArrowDelege(OnLeftArrow_TsFrame,OnRightArrow_TsFrame,OnUpArrow_TsFrame,OnDownArrow_TsFrame);
        OnKeyBoardToggle._instance.SetSuccessDelehe(OnSuccessUpdate);
        time.SetTimeOverEvent(success);

        SetStaticTex(statictex);
        SetMoveTex(movetex);
    }
    public void NextTrain()
    {
        CurrentMoveIndex++;
        CurrentMoveIndex %= 5;
        CurrentStaticIndex++;
        CurrentStaticIndex %= 20;
    }
    
    /// <summary>
    /// 设定静态的贴图
    /// </summary>
    /// <param name="utex"></param>
    public void SetStaticTex(UITexture utex)
    {
        // GetPixels needs the resource imported as readable; every pixel becomes pure red with its
        // own alpha, so only the image's alpha survives.
        Texture2D ttex = Resources.Load("texture/TS_Frame/static/"+(CurrentStaticIndex+1)) as Texture2D;

        tex2dred = new Texture2D(ttex.width,ttex.height,TextureFormat.ARGB32,true);

        colorred = ttex.GetPixels();

        for (int i = 0; i < colorred.Length; i++)
        {
            colorred[i] = new Color(1, 0, 0, colorred[i].a);
        }

        tex2dred.SetPixels(colorred);
        tex2dred.Apply();

        utex.mainTexture = tex2dred;
    }
    /// <summary>
    /// 设定形状贴图
    /// </summary>
    /// <param name="utex"></param>
    public void SetMoveTex(UITexture utex)
    {
        Texture2D ttex = Resources.Load("texture/TS_Frame/move/"+(CurrentMoveIndex+1)) as Texture2D;

        tex2dblue = new Texture2D(ttex.width, ttex.height, TextureFormat.ARGB32, true);

        colorblue = ttex.GetPixels();

        for (int i = 0; i < colorblue.Length; i++)
        {
            // Blue (0, 0.5, 1) is the base color that HunHe restores and compares against.
            colorblue[i] = new Color(0, 0.5f, 1f, colorblue[i].a);
        }

        tex2dblue.SetPixels(colorblue);
        tex2dblue.Apply();

        utex.mainTexture = tex2dblue;
    }

    /// <summary>
    /// 计算显示范围，将图片要显示出来的输出绘制在复制的tex2d贴图上
    /// </summary>
    public void HunHe()
    {
        float len_edge2tex;
        float len_move2tex;

        // Texels per display unit for 256-pixel images: 2 at width 128, 1 at width 256; the row
        // stride below works out to 256.
        len_edge2tex = 256.0f / EdgeWidth;
        len_move2tex = 256.0f / MoveWidth;

        // At most zero when the movable shape is within one width of the origin on that axis; both
        // must hold for the shapes to overlap.
        int w_1 = (int)(Mathf.Abs(_moveTex.transform.localPosition.x) - EdgeWidth);
        int h_1 = (int)(Mathf.Abs(_moveTex.transform.localPosition.y) - EdgeWidth);

        int w_2 = (int)(Mathf.Abs(_moveTex.transform.localPosition.x) - MoveWidth);
        int h_2 = (int)(Mathf.Abs(_moveTex.transform.localPosition.y) - MoveWidth);

        int Jue_Move_PosX;
        int Jue_Move_PosY;

        int Jue_Edge_PosX;
        int Jue_Edge_PosY;

        //先把上次叠加变黑的像素还原成蓝色，形状移开后不留黑块
        for (int i = 0; i < colorblue.Length; i++)
        {
            colorblue[i] = new Color(0, 0.5f, 1f, colorblue[i].a);
        }
        tex2dblue.SetPixels(colorblue);
        tex2dblue.Apply();

        // Outside this branch the texture stays plain blue from the reset above.
        if (w_1 <= 0 && h_1 <= 0)
        {
            // Recomputed as the overlap size in display units; since SetTex makes MoveWidth equal
            // EdgeWidth, w_2 and h_2 equal w_1 and h_1.
            w_1 = (int)(EdgeWidth - Mathf.Abs(_moveTex.transform.localPosition.x));
            h_1 = (int)(EdgeWidth - Mathf.Abs(_moveTex.transform.localPosition.y));

            w_2 = (int)(MoveWidth - Mathf.Abs(_moveTex.transform.localPosition.x));
            h_2 = (int)(MoveWidth - Mathf.Abs(_moveTex.transform.localPosition.y));

            #region 算术公式  原始坐标+显示宽度=position 绝对坐标
            // Each branch sets where the overlap begins inside each texture; e.g. width 128 at
            // (-100,-100) gives overlap 28, scaled to 56 texels, static from texel 0, movable from
            // 2*(128-28) = 200 up to 255.
            if (_moveTex.transform.localPosition.x < 0 && _moveTex.transform.localPosition.y < 0)
            {
                Jue_Edge_PosX = 0;
                Jue_Edge_PosY = 0;

                Jue_Move_PosX = Mathf.RoundToInt(len_move2tex * (EdgeWidth - w_2));
                Jue_Move_PosY = Mathf.RoundToInt(len_move2tex * (EdgeWidth - h_2));
            }
            else if (_moveTex.transform.localPosition.x > 0 && _moveTex.transform.localPosition.y > 0)
            {
                Jue_Edge_PosX = Mathf.RoundToInt(len_edge2tex * (EdgeWidth - w_1));
                Jue_Edge_PosY = Mathf.RoundToInt(len_edge2tex * (EdgeWidth - h_1));

                Jue_Move_PosX = 0;
                Jue_Move_PosY = 0;
            }
            else if (_moveTex.transform.localPosition.x > 0 && _moveTex.transform.localPosition.y < 0)
            {
                Jue_Edge_PosX = Mathf.RoundToInt(len_edge2tex * (EdgeWidth-w_1));
                Jue_Edge_PosY = 0;

                Jue_Move_PosX = 0;
                Jue_Move_PosY = Mathf.RoundToInt(len_move2tex*(EdgeWidth-h_2)) ;
            }
            else
            {
                // Covers x below 0 with y above 0, and any position with an axis exactly 0.
                Jue_Edge_PosX = 0;
                Jue_Edge_PosY = Mathf.RoundToInt(len_edge2tex * (EdgeWidth-h_1));

                Jue_Move_PosX = Mathf.RoundToInt(len_move2tex * (EdgeWidth-w_2));
                Jue_Move_PosY = 0;
            }
            #endregion
            // Loops count texels; both indices use row stride len*EdgeWidth.
            for (int _h = 0; _h < Mathf.RoundToInt(len_edge2tex * h_1); _h++)
            {
                for (int _w = 0; _w < Mathf.RoundToInt(len_edge2tex * w_1); _w++)
                {
                    int _pos_edge = (int)((Jue_Edge_PosY+_h) * len_edge2tex * EdgeWidth) + Jue_Edge_PosX + _w;
                    int _pos_Move = (int)((Jue_Move_PosY+_h) * len_move2tex * EdgeWidth) + Jue_Move_PosX + _w;

                    #region 叠加颜色
                    // Where both shapes exceed alpha 0.1 the movable pixel turns black with its
                    // alpha kept; elsewhere opaque movable pixels return to blue.
                    if (colorred[_pos_edge].a > 0.1f && colorblue[_pos_Move].a > 0.1f)
                    {
                        colorblue[_pos_Move] = new Color(0, 0, 0, colorblue[_pos_Move].a);
                    }
                    else if (colorblue[_pos_Move].a > 0.1f)
                    {
                        colorblue[_pos_Move] = new Color(0, 0.5f, 1f, colorblue[_pos_Move].a);
                    }
                    #endregion
                }
            }

            tex2dblue.SetPixels(colorblue);
            tex2dblue.Apply();

            _moveTex.mainTexture = tex2dblue;
        }
    }
    #endregion

    //判断位置是否在范围内
    public bool JugePos(Transform current)
    {
        // A tolerance of 5 units on each axis around the local origin counts as aligned.
        bool isAligned = Mathf.Abs(current.localPosition.y) <= 5 && Mathf.Abs(current.localPosition.x) <= 5;

        if (isAligned)
        {
            // Runs on every move that ends aligned, so the timer and blinking are started again
            // each time.
            time.Start();

            _stativTex.alpha = 1f;
            _moveTex.alpha = 1f;

            TweenAlpha.Begin(_stativTex.gameObject, 1f, 0f).style = UITweener.Style.Loop;
            TweenAlpha.Begin(_moveTex.gameObject, 1f, 0f).style = UITweener.Style.Loop;
        }
        else
        {
            // Leaving alignment stops both loops, restores full opacity and stops the timer.
            TweenAlpha.Begin(_stativTex.gameObject, 1f, 0f).enabled = false;
            _stativTex.alpha = 1f;

            TweenAlpha.Begin(_moveTex.gameObject, 1f, 0f).enabled = false;
            _moveTex.alpha = 1f;

            time.Stop();
        }
        return isAligned;
    }

    private void OnKeyClick(bool aligned)
    {
        if (_onClickKey != null)
        {
            _onClickKey(aligned);
        }
    }
    #region 键盘注册消息事件
    private void OnSuccessUpdate()
    {
        // Advances the timer each time OnKeyBoardToggle invokes the success delegate.
        time.Update(false);
    }

    private void Ts_Frame_Success()
    {
        Debug.Log("success");
    }

    private void OnLeftArrow_TsFrame()
    {
        if (moveTrans!=null)
        {
            Transform current = moveTrans;
            // Frame-rate independent: at 60 frames per second one call moves 80/60, about 1.33
            // units.
            current.localPosition += Vector3.left * Time.deltaTime * moveSpeed;

            // Alignment is checked and the overlap repainted on every call, but the click callback
            // fires only on the frame the key goes down.
            bool isAligned = JugePos(current);

            HunHe();

            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                OnKeyClick(isAligned);
            }
        }
    }

    private void OnRightArrow_TsFrame()
    {
        if (moveTrans!=null)
        {
            Transform current = moveTrans;
            // Same steps as the left handler, with the direction changed.
            current.localPosition += Vector3.right * Time.deltaTime * moveSpeed;

            bool isAligned = JugePos(current);

            HunHe();

            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                OnKeyClick(isAligned);
            }
        }
    }

    private void OnUpArrow_TsFrame()
    {
        if (moveTrans!=null)
        {
            Transform current = moveTrans;
            current.localPosition += Vector3.up * Time.deltaTime * moveSpeed;

            bool isAligned = JugePos(current);

            HunHe();

            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                OnKeyClick(isAligned);
            }
        }
    }

    private void OnDownArrow_TsFrame()
    {
        if (moveTrans!=null)
        {
            Transform current = moveTrans;
            current.localPosition += Vector3.down * Time.deltaTime * moveSpeed;

            bool isAligned = JugePos(current);

            HunHe();

            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                OnKeyClick(isAligned);
            }
        }
    }
    #endregion
}
