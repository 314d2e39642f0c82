/*
 * Builds and checks a 9×9 sudoku. Init clears all state and makes a full solution by backtracking
 * from a random first row. CreateTex lays out cells from pooled prefabs, hides about a quarter of
 * them, and binds number input from on-screen buttons and OnKeyBoardToggle. Confirming through
 * "Next" calls VerifyShuDu, which marks wrong cells. OnSuccess, OnFailed and OnPassTime then point
 * the button to the retrain callback.
 */
using System.Linq;
using UnityEngine;
using Globe;
using PathologicalGames;

public class GameSDConfig : BaseConfig {
    Transform SelectSp;
    /// <summary>
    /// Indexed [column, row], the reverse of ShuDuArry.
    /// </summary>
    ShuDuItem[,] itemArry = new ShuDuItem[9, 9];
    GameObject SelectObj;
    Transform _parent;
    /// <summary>
    /// Indexed [row, column]; 0 means an empty cell.
    /// </summary>
    byte[,] ShuDuArry = new byte[9, 9];
    int[] RandomArry;
    /// <summary>
    /// ExistH is indexed [column, digit] and ExistV [row, digit]. The digit dimension has size 10,
    /// so digits 1..9 index it directly.
    /// </summary>
    bool[,] ExistH = new bool[9, 10];
    bool[,] ExistV = new bool[9, 10];
    /// <summary>
    /// Indexed [row/3, column/3, digit] for the nine 3×3 boxes.
    /// </summary>
    bool[,,] ExistPiece = new bool[3, 3, 10];
    GameSettingItem _GameSettingItem;
    UIEventListener.VoidDelegate _OnReTrain;
    
    public GameSDConfig() { }

    public void CreateTex(GameObject parent, GameSettingItem settingitem,UIEventListener.VoidDelegate onretrain)
    {
        // Init clears _parent and SelectSp, so it must run before those fields are set below.
        Init();
        _GameSettingItem = settingitem;
        _parent = parent.transform;
        _OnReTrain = onretrain;
        System.Type type = typeof(ShuDuEnum);
        BindControlBtn(parent.transform.Find("ControlPanel"));
        string[] str = System.Enum.GetNames(type);
        SelectSp = NGUITools.AddChild(parent.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["Gameshudu_select"].gameObject).transform;
        SelectSp.gameObject.SetActive(false);
        for (int i = 0; i < str.Length; i++)
        {
            // Each enum name must match a child transform that holds one box of cells.
            Transform t = parent.transform.Find(str[i]);
            for (int j = 0; j < 9; j++) {
                GameObject obj = NGUITools.AddChild(t.gameObject, PoolManager.Pools["Graph_Group1"].prefabs["ShuDuItem"].gameObject);
                ShuDuItem item = obj.transform.GetComponent<ShuDuItem>();
                // Box i and child j map to a board column and row. For example, i=4 and j=5 give
                // column 3+2=5 and row 3+1=4.
                item.itemidH = (i%3)*3+ j%3;
                item.itemidV = (i / 3)*3 + j/3;
                item.SdType = i;//记录的类型
                // Random.Range(0, 4) returns 0..3, so about one cell in four becomes editable and
                // is blanked.
                item.canChange = Random.Range(0, 4) == 0;
                if (item.canChange) {
                    ShuDuArry[item.itemidV, item.itemidH] = 0;
                }
                item.SetNumber(ShuDuArry[item.itemidV, item.itemidH]);
                itemArry[item.itemidH, item.itemidV] = item;
                UIEventListener.Get(obj).onClick = ClickObj;
            }
            UIGrid _grid = t.GetComponent<UIGrid>();
            if (_grid != null) {
                _grid.Reposition();
            }
        }
        UIEventListener.Get(_parent.Find("Next/btn").gameObject).onClick = ContiueClick;
        OnKeyBoardToggle._instance.SetNumberDelege(SetNumber);
        OnKeyBoardToggle._instance.SetBackSpaceDelege(SetClear);
    }

    void ContiueClick(GameObject obj) {
        // Only asks for confirmation; PostResult is passed as the callback that does the check.
        MessageDlg.ShowMessage("数独填写完毕？点击确认提交结果", null, PostResult);
    }
    void PostResult() {
        if (VerifyShuDu()) {
            OnSuccess();
        }
        else {
            OnFailed();
        }
    }
    void OnSuccess() {
        _GameSettingItem.StopProgress();
        _parent.Find("Next/Label").GetComponent<UILabel>().text = "恭喜你，成功完成数独，点击继续可以重新开始";
        _parent.Find("Next/Label").GetComponent<UILabel>().color = Color.green;
        // Rebinds the Next button so the next click restarts instead of asking to submit again.
        UIEventListener.Get(_parent.Find("Next/btn").gameObject).onClick = _OnReTrain;
    }
    void OnFailed() {
        _GameSettingItem.StopProgress();
        _parent.Find("Next/Label").GetComponent<UILabel>().text = "数独填写有误，错误结果已标记，点击继续重新开始";
        _parent.Find("Next/Label").GetComponent<UILabel>().color = Color.red;
        UIEventListener.Get(_parent.Find("Next/btn").gameObject).onClick = _OnReTrain;
    }
    //时间结束,超时了,与点击继续一样
    public void OnPassTime() {
        _parent.transform.Find("Next").gameObject.SetActive(true);
        _parent.Find("Next/Label").GetComponent<UILabel>().text = "您已超时，按继续重新开始";
        _parent.Find("Next/Label").GetComponent<UILabel>().color = Color.red;
        UIEventListener.Get(_parent.Find("Next/btn").gameObject).onClick = _OnReTrain;
    }
    //初始化数据
    public override void Init() {
        _parent = null;
        SelectObj = null;
        SelectSp = null;
        ExistH = new bool[9, 10];
        ExistV = new bool[9, 10];
        ExistPiece = new bool[3, 3, 10];
        ShuDuArry = new byte[9, 9];
        itemArry = new ShuDuItem[9, 9];
        // This order of 1..9 fills the first row and is the order in which each later cell tries
        // its candidates.
        RandomArry = Enumerable.Range(1, 9).ToArray().OrderBy(x => System.Guid.NewGuid()).ToArray();//简单随机函数
        CreateShuduArry();
    }
    //生成数组
    void CreateShuduArry()
    {
        // Row 0 cannot conflict because it is a permutation, so it is recorded in all three sets
        // before backtracking starts at row 1, column 0.
        for (int i = 0; i < 9; i++) {
            ShuDuArry[0, i] = (byte)RandomArry[i];
            ExistH[i, RandomArry[i]] = true;
            ExistV[0, RandomArry[i]] = true;
            ExistPiece[0, i / 3, RandomArry[i]] = true;
        }
        DiguiShudu(1, 0);
    }
    //添加数组新数据
    bool DiguiShudu(int hangindex,int lieindex) {
        if (lieindex > 8) {
            hangindex++;
            lieindex = 0;
        }
        if (hangindex > 8) {
            return true;
        }
        if (ShuDuArry[hangindex, lieindex] == 0) {
            for (int i = 0; i < 9; i++) {
                //维护横排存在的数字             //维护竖排存在的数字             //维护9宫格存在的数字
                bool exists = ExistH[lieindex, RandomArry[i]] || ExistV[hangindex, RandomArry[i]] || ExistPiece[hangindex / 3, lieindex / 3, RandomArry[i]];
                if (!exists) {//当横排 竖排 和九宫格中都不存在这个数字时，才可以向里面填充这个数字
                    ShuDuArry[hangindex, lieindex] = (byte)(RandomArry[i]);
                    ExistH[lieindex, RandomArry[i]] = true;
                    ExistV[hangindex, RandomArry[i]] = true;
                    ExistPiece[hangindex / 3, lieindex / 3, RandomArry[i]] = true;
                    if (DiguiShudu(hangindex, lieindex + 1)) {
                        return true;
                    }
                    else {//赋值失败,回退然后尝试下一个备用数
                        ShuDuArry[hangindex, lieindex] = 0;
                        ExistH[lieindex, RandomArry[i]] = false;
                        ExistV[hangindex, RandomArry[i]] = false;
                        ExistPiece[hangindex / 3, lieindex / 3, RandomArry[i]] = false;
                    }
                }
            }
        }//如果存在,直接走向下一个
        else {
            return DiguiShudu(hangindex, lieindex + 1);
        }
        return false;
    }
    bool VerifyShuDu() {
        // The column, row and box sets are rebuilt from scratch to check the player's board.
        ExistH = new bool[9, 10];
        ExistV = new bool[9, 10];
        ExistPiece = new bool[3, 3, 10];
        bool right = true;
        //先填写已有的位置
        for (int hang = 0; hang < 9; hang++) {
            for (int lie = 0; lie < 9; lie++) {
                bool exists = ExistH[lie, ShuDuArry[hang, lie]] || ExistV[hang, ShuDuArry[hang, lie]] || ExistPiece[hang / 3, lie / 3, ShuDuArry[hang, lie]];
                if (!exists&&!itemArry[lie,hang].canChange ) {//当横排 竖排 和九宫格中都不存在这个数字时，才可以向里面填充这个数字
                    ExistH[lie, ShuDuArry[hang, lie]] = true;
                    ExistV[hang, ShuDuArry[hang, lie]] = true;
                    ExistPiece[hang / 3, lie / 3, ShuDuArry[hang, lie]] = true;
                }
            }
        }
        //填写完成之后,补全可以更改的位置
        for (int hang = 0; hang < 9; hang++) {
            for (int lie = 0; lie < 9; lie++) {
                if (!itemArry[lie, hang].canChange) {
                    continue;
                }
                // An empty editable cell counts as wrong and gets a half-transparent error icon.
                if (ShuDuArry[hang, lie] == 0) {
                    GameObject _error = NGUITools.AddChild(itemArry[lie, hang].gameObject, PoolManager.Pools["Graph_Group1"].prefabs["resultItem"].gameObject);
                    _error.transform.GetComponent<UISprite>().spriteName = "icon_error";
                    _error.transform.GetComponent<UISprite>().alpha = 0.5f;
                    right = false;
                }
                else {
                    bool exists = ExistH[lie, ShuDuArry[hang, lie]] || ExistV[hang, ShuDuArry[hang, lie]] || ExistPiece[hang / 3, lie / 3, ShuDuArry[hang, lie]];
                    // The digit is already in this column, row or box, from a fixed cell or an
                    // earlier editable one, so this cell is marked wrong.
                    if (exists) {
                        GameObject _error = NGUITools.AddChild(itemArry[lie, hang].gameObject, PoolManager.Pools["Graph_Group1"].prefabs["resultItem"].gameObject);
                        _error.transform.GetComponent<UISprite>().spriteName = "icon_error";
                        _error.transform.GetComponent<UISprite>().alpha = 0.5f;
                        right = false;
                    }
                    else {
                        ExistH[lie, ShuDuArry[hang, lie]] = true;
                        ExistV[hang, ShuDuArry[hang, lie]] = true;
                        ExistPiece[hang / 3, lie / 3, ShuDuArry[hang, lie]] = true;
                    }
                }
            }
        }
        return right;
    }

    void ClickObj(GameObject obj) {
        SelectObj = obj;
        SelectSp.gameObject.SetActive(true);
        // Starts at alpha 0 and tweens to 1 over 0.2 seconds, after being moved into the clicked
        // cell's parent and position.
        SelectSp.GetComponent<UISprite>().alpha = 0;
        SelectSp.parent = obj.transform.parent;
        SelectSp.localPosition = obj.transform.localPosition;
        TweenAlpha.Begin(SelectSp.gameObject, 0.2f, 1f, 0);
    }

    void BindControlBtn(Transform _ControlParent) {
        Transform _grid = _ControlParent.Find("grid");
        for (int i = 0; i < _grid.childCount; i++) {
            UIEventListener.Get(_grid.GetChild(i).gameObject).onClick = OnClickNumber;
        }
        UIEventListener.Get(_ControlParent.Find("ClearBtn").gameObject).onClick = OnClickClear;
    }
    void DestoryAll() {
        System.Type type = typeof(ShuDuEnum);
        string[] str = System.Enum.GetNames(type);
        for (int i = 0; i < str.Length; i++)
        {
            Transform t = _parent.transform.Find(str[i]);
            NGUITools.DestroyChildren(t);
        }
        NGUITools.Destroy(SelectSp);
        SelectSp = null;
    }
    void SetClear() {
        // Input is ignored before the game starts and on fixed cells. Clearing writes 0 both to
        // the display and to ShuDuArry.
        if (!_GameSettingItem.GameStart) { return; }
        if (SelectObj != null) {
            ShuDuItem item = SelectObj.GetComponent<ShuDuItem>();
            if (item != null && item.canChange) {
                item.SetNumber(0);
                ShuDuArry[item.itemidV, item.itemidH] = 0;
            }
        }
    }
    void OnClickClear(GameObject obj) {
        SetClear();
    }
    void SetNumber(int number) {
        if (!_GameSettingItem.GameStart) { return; }
        if (SelectObj != null) {
            ShuDuItem item = SelectObj.GetComponent<ShuDuItem>();
            if (item != null && item.canChange) {
                item.SetNumber(number);
                // Written at [row, column], matching the layout that VerifyShuDu reads.
                ShuDuArry[item.itemidV, item.itemidH] = (byte)number;
            }
        }
    }
    void OnClickNumber(GameObject obj) {
        // The digit comes from the button label text; int.Parse throws if the label is not a
        // number.
        int number = int.Parse(obj.transform.GetComponentInChildren<UILabel>().text);
        SetNumber(number);
       
    }
}
