/*
 * Cuts one picture into an 8 by 6 grid of pieces, each set at a random quarter-turn, which the
 * player clicks to turn upright again. GenRandomPicture must run before CreateTex, which slices
 * the picture at _imageIndex in the shuffled sequence into new per-piece textures. Each click adds
 * a quarter-turn through iTween. OnSuccess or OnFailed stop the timer and show the Next button.
 * OnContinue then rebuilds the grid, moving to the next picture only after a success.
 */
using System;
using UnityEngine;
using System.Linq;
using Globe;
public class GameXuanZhuanConfig : BaseConfig
{
    private int _Texwidth = 1024;
    private int _Texheight = 1024;
    private int _smallWidth;
    private int _smallHeight;
    private int _imageIndex;
    private UITexture[] _texarry;
    private MonoBehaviour _behavior;
    private GameObject _parent;
    private NomalGameState gamestate;
    private GameSettingItem _Gamesetting;
    private int[] pictureSeq;
    private bool canclick = true;
    public void GenRandomPicture()
    {
        // Shuffles image numbers 1..22 by Guid sort; CreateTex indexes it with _imageIndex, which
        // NextImage keeps in 0..21.
        this.pictureSeq = Enumerable.ToArray(Enumerable.OrderBy(Enumerable.ToArray(Enumerable.Range(1, 22)), x => Guid.NewGuid()));
    }
    public void CreateTex(GameObject parent, GameSettingItem gamesetting, MonoBehaviour behavior)
    {
        this._Gamesetting = gamesetting;
        this._parent = parent;
        this._texarry = parent.transform.Find("Grid").GetComponentsInChildren<UITexture>();
        this._behavior = behavior;

        this.Horizontal_Numbers = 8;
        this.Vertical_Numbers = 6;
               
        // With a 1024 square source this gives 128 by 170 pixel pieces; integer division drops the
        // remainder, so the bottom 4 pixel rows go unused.
        this._smallWidth = _Texwidth / this.Horizontal_Numbers;
        this._smallHeight = _Texwidth / this.Vertical_Numbers;


        Texture2D texture2d = Resources.Load("texture/game/xuanzhuan/" + pictureSeq[this._imageIndex]) as Texture2D;

        for (int i = 0; i < _texarry.Length; i++)
        {
            Texture2D tex2d = new Texture2D(this._smallWidth, this._smallHeight, TextureFormat.RGB24, true);
            
            int row = i / 8;
            int col = i % 8;
            // GetPixels counts y from the bottom, so row 0 takes the top strip; e.g. piece 9 is
            // row 1, col 1, read from x 128, y 684. The source texture must be readable for
            // GetPixels.
            Color[] colors = texture2d.GetPixels(col * this._smallWidth, this._Texheight - (row + 1) * this._smallHeight, this._smallWidth, this._smallHeight);

            tex2d.SetPixels(colors);
            tex2d.Apply();
            _texarry[i].mainTexture = tex2d;
            _texarry[i].transform.GetComponent<itemInfo>()._id = i;
            UIEventListener.Get(_texarry[i].gameObject).onClick = OnPressImage;
            // Starts each piece at 0, 90, 180 or 270 degrees, so a piece may already be upright.
            _texarry[i].transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 4) * 90);


        }
        UpdateUIWithState(NomalGameState.Tip);
    }
    void OnPressImage(GameObject obj)
    {
        if (!_Gamesetting.GameStart)
        {
            return;
        }
        // A piece that still has an iTween component is mid-turn, so clicks during its 0.2 s turn
        // are dropped.
        iTween itween = obj.GetComponent<iTween>();
        if (itween != null)
        {
            return;
        }
        obj.transform.localEulerAngles = new Vector3(0, 0, Mathf.Round(obj.transform.localEulerAngles.z / 90) * 90);//去掉每次多转的0.09度,免得累积
        iTween.RotateBy(obj, iTween.Hash(
                "z", 0.250245f, //旋转角度(360度为1)
                "time", 0.2f,
                "oncomplete", "OverRotation",
                "oncompletetarget",
            _behavior.gameObject)
            );

    }
    void UpdateUIWithState(NomalGameState state)
    {
        this.gamestate = state;

        switch (state)
        {
            case NomalGameState.Tip:
                _parent.transform.Find("Next/Label").GetComponent<UILabel>().text = string.Empty;
                _parent.transform.Find("Next/btn").gameObject.SetActive(false);
                break;
            case NomalGameState.Success:
                _parent.transform.Find("Next/Label").GetComponent<UILabel>().text = "恭喜您,拼接成功,点击按钮可以进入下一张图片";
                _parent.transform.Find("Next/btn").gameObject.SetActive(true);
                UIEventListener.Get(_parent.transform.Find("Next/btn").gameObject).onClick = OnContinue;
                break;
            case NomalGameState.Failed:
                _parent.transform.Find("Next/Label").GetComponent<UILabel>().text = "非常遗憾,时间结束,拼接未成功,点击按钮可以重新开始哦";

                _parent.transform.Find("Next/btn").gameObject.SetActive(true);
                UIEventListener.Get(_parent.transform.Find("Next/btn").gameObject).onClick = OnContinue;
                break;
        }

    }
    public void OnFailed()
    {
        this._Gamesetting.StopProgress();
        UpdateUIWithState(NomalGameState.Failed);

    }
    public void OnSuccess()
    {
        this._Gamesetting.StopProgress();
        UpdateUIWithState(NomalGameState.Success);
    }
    void OnContinue(GameObject obj)
    {
        // After a timeout the index is kept, so the same picture is sliced again with new
        // rotations.
        if (this.gamestate == NomalGameState.Success)
        {
            NextImage();
        }
        this._Gamesetting.InitProgress();
        for (int i = 0; i < _texarry.Length; i++)//释放上一局生成的小图
        {
            UnityEngine.Object.Destroy(_texarry[i].mainTexture);
        }

        CreateTex(this._parent, this._Gamesetting, this._behavior);

    }
    public bool isOrganize()
    {
        for (int i = 0; i < _texarry.Length; i++)
        {
            // Counts a piece as upright when its z angle is in [0, 1). Each turn is about 90.09
            // degrees from a snapped angle, so 270 turns to about 0.09 degrees, which passes.
            if (_texarry[i].transform.localEulerAngles.z < 0 || _texarry[i].transform.localEulerAngles.z >= 1)
            {
                return false;
            }
        }
        return true;
    }
    public void NextImage()
    {
        this._imageIndex++;
        this._imageIndex %= 22;
    }
}
