/*
 * Runs a 12-piece sliding puzzle: a source image is cut into a 4×3 grid of 256×341 tiles, the
 * tiles are shuffled onto the UI textures under "Grid", and the player drags tiles to swap them.
 * GenRandomPicture must run before CreateTex, because CreateTex reads pictureSeq to choose the
 * image. OnPress starts a drag and, on release, calls Triggle to swap tiles and test the order.
 * Success or the external OnFailed changes the "Next" panel through UpdateUIWithState. OnContinue
 * frees the generated tiles and calls CreateTex again, moving to the next image only after a
 * success.
 */
using System.Linq;
using UnityEngine;
using Globe;

public class GamePTConfig : BaseConfig {
    public Vector3 _oldPosition;
    int _Texwidth = 1024;
    int _Texheight = 1024;
    int _smallWidth = 256;//一张是生成的拼图的长方形
    int _smallHeight = 341;//高度
    UITexture[] _texarry;
    GameObject _parent;
    GameSettingItem _Gamesetting;
    private int _imageIndex = 0;//默认
    /// <summary>
    /// Sized for 12 tiles, so the "Grid" must hold no more than 12 UITextures.
    /// </summary>
    private Vector3[] _posarry = new Vector3[12];//本次游戏乱序之前的初始化顺序
    private int[] _disturbarry = new int[12];//乱序之后的结果
    NomalGameState gamestate = NomalGameState.Tip;
    public GameObject choosedobj;
    int[] pictureSeq;

    public GamePTConfig() { }
    //随机函数
    public void GenRandomPicture() {
        // Picture numbers run 1..12, unlike the tile numbers 0..11 shuffled in CreateTex.
        int[] orderdarry = Enumerable.Range(1, 12).ToArray();
        pictureSeq = orderdarry.OrderBy(x => System.Guid.NewGuid()).ToArray();
    }
    //提供给外部使用的创建接口
    public void CreateTex(GameObject parent, GameSettingItem gamesetting)
    {
        _parent = parent;
        _Gamesetting = gamesetting;
        int[] orderdarry = Enumerable.Range(0, 12).ToArray();
        // Tile i shows source piece _disturbarry[i], so each new board gets a fresh random layout.
        _disturbarry = orderdarry.OrderBy(x => System.Guid.NewGuid()).ToArray();
        _texarry = parent.transform.Find("Grid").GetComponentsInChildren<UITexture>();
        Texture2D textureimage = Resources.Load("texture/game/pingtu/" + pictureSeq[_imageIndex]) as Texture2D;
        for (int i = 0; i < _texarry.Length; i++) {
            _posarry[i] = _texarry[i].transform.localPosition;
            UIEventListener.Get(_texarry[i].gameObject).onDrag = OnTexDrag;
            UIEventListener.Get(_texarry[i].gameObject).onPress = OnPress;
            Texture2D tex = new Texture2D(_smallWidth, _smallHeight, TextureFormat.RGB24, true);
            // Pieces are numbered row by row, four per row. For example, piece 6 is at row 1, col
            // 2.
            int row = _disturbarry[i] / 4;//计算起始位置
            int col = _disturbarry[i] % 4;//计算起始位置
            // GetPixels counts y from the bottom of the 1024×1024 image, so row r starts at 1024 -
            // (r+1)*341. For piece 6 this gives x=512 and y=342. Three rows use 1023 pixels and
            // four columns use all 1024.
            Color[] pixels = textureimage.GetPixels(col * _smallWidth, _Texheight - (row + 1) * _smallHeight, _smallWidth, _smallHeight);
            tex.SetPixels(pixels);
            tex.Apply();
            _texarry[i].mainTexture = tex;

            // _imageid keeps the piece each tile shows, and _id keeps its slot; Triggle swaps _id
            // and isOrganize checks them through Equel.
            _texarry[i].transform.GetComponent<itemInfo>()._imageid = _disturbarry[i];
            _texarry[i].transform.GetComponent<itemInfo>()._id = i;
        }
        parent.transform.Find("Grid").GetComponent<UIGrid>().Reposition();
        Debug.Log(_disturbarry[0]+" "+ _disturbarry[1]);
        UpdateUIWithState(NomalGameState.Tip);
    }
    
    /// <summary>
    /// Stores the state so that OnContinue can tell a success from a failure later.
    /// </summary>
    void UpdateUIWithState(NomalGameState state) {
        gamestate = state;
        switch (state)
        {
            case NomalGameState.Tip:
                _parent.transform.Find("Next/Label").GetComponent<UILabel>().text = string.Empty;
                _parent.transform.Find("Next/btn").gameObject.SetActive(false);
                break;
            case NomalGameState.Success:
                _parent.transform.Find("Next/Label").GetComponent<UILabel>().text = "恭喜您,拼图成功,点击按钮可以进入下一张图片";
                _parent.transform.Find("Next/btn").gameObject.SetActive(true);
                UIEventListener.Get(_parent.transform.Find("Next/btn").gameObject).onClick = OnContinue;
                break;
            case NomalGameState.Failed:
                _parent.transform.Find("Next/Label").GetComponent<UILabel>().text = "非常遗憾,时间结束,拼图未成功,点击按钮可以重新开始哦";
                _parent.transform.Find("Next/btn").gameObject.SetActive(true);
                UIEventListener.Get(_parent.transform.Find("Next/btn").gameObject).onClick = OnContinue;
                break;
        }

    }
    public void OnFailed() {
        _Gamesetting.StopProgress();
        UpdateUIWithState(NomalGameState.Failed);
    }
    public void OnSuccess() {
        _Gamesetting.StopProgress();
        UpdateUIWithState(NomalGameState.Success);
    }
    /// <summary>
    /// Only a success moves on to the next image; a failure rebuilds the same picture with a new
    /// shuffle.
    /// </summary>
    void OnContinue(GameObject obj) {
        if (gamestate == NomalGameState.Success) {//如果已经成功,继续进行下一关

            NextImage();
        }
        //如果失败了,继续重新开始
        _Gamesetting.InitProgress();
        for (int i = 0; i < _texarry.Length; i++) {//释放上一局生成的小图
            // Each tile texture is created with new in CreateTex, so it is destroyed here before
            // that method replaces it.
            Object.Destroy(_texarry[i].mainTexture);
        }
        CreateTex(_parent, _Gamesetting); //重新生成
    }
    /// <summary>
    /// 判断移动obj是否满足
    /// </summary>
    public bool Triggle(GameObject obj) {
        if (choosedobj == null) {
            return false;
        }
        int id = -1;
        int wid = _texarry[0].width;
        int hei = _texarry[0].height;
        float mindistance = hei;//最小距离是高
        for (int i = 0; i < _texarry.Length; i++) {
            // Sibling index is used as the array index here, which assumes the Grid children and
            // _texarry share the same order.
            if (i==obj.transform.GetSiblingIndex()) {
                continue;
            }
            float distance = Vector3.Distance(_texarry[i].transform.localPosition, obj.transform.localPosition);
            if (distance < mindistance) {
                id = i;
                mindistance = distance;
            }
        }
        if (id >= 0) {
            // The target tile takes the dragged tile's position from press time (_oldPosition),
            // not its current drag position.
            Vector3 temppos = _oldPosition;
            obj.transform.localPosition = _texarry[id].transform.localPosition;
            _texarry[id].transform.localPosition = temppos;

            Constans.SwapInt(ref _texarry[id].transform.GetComponent<itemInfo>()._id, ref obj.transform.GetComponent<itemInfo>()._id);
        }
        else {
            obj.transform.localPosition = _oldPosition;
        }
        return isOrganize();
    }
    //判断排列是否已经有序                  
    bool isOrganize() {
        for (int i = 0; i < _texarry.Length; i++) {
            if (!_texarry[i].transform.GetComponent<itemInfo>().Equel()) {
                return false;
            }
        }
        return true;
    }

    void OnTexDrag(GameObject go, Vector2 delta)
    {
        if (choosedobj != null)
        {
            Vector3 worldpostion = UICamera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
            choosedobj.transform.localPosition = go.transform.parent.InverseTransformPoint(worldpostion);
        }
    }
    void OnPress(GameObject go, bool state)
    {
        if (!_Gamesetting.GameStart) {
            return;
        }
        if (state)
        {
            _oldPosition = go.transform.localPosition;
            choosedobj = go;
            // A higher depth draws the dragged tile above the others; depth 12 restores it on
            // release.
            go.GetComponent<UITexture>().depth = 20;
        }
        else if (choosedobj != null)
        {
            if (Triggle(choosedobj))
            {//如果已经移动到正确的位置
                Debug.Log("已经有序了");
                OnSuccess();
            }
            choosedobj.GetComponent<UITexture>().depth = 12;
            choosedobj = null;
        }
    }
    public void NextImage() {
        // Wraps from 11 back to 0, cycling through the 12 entries of pictureSeq.
        _imageIndex += 1;
        _imageIndex %= 12;
    }
}
