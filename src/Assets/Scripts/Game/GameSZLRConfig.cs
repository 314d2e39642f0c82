/*
 * Runs a counting round in which digit sprites drift around a background and the player types
 * their total. CreateTex finds the input, buttons and background, registers MoveUpdate as the
 * keyboard helper's success callback and starts the first round. StartTrain spawns CurrentLevel +
 * 2 digits at random positions with random velocities and adds each digit into numberSum.
 * MoveUpdate moves them and bounces them off the background edges. The continue button compares
 * the typed text with numberSum, ShowTip shows the result and raises the level on a right answer,
 * and the next button starts another round.
 */
using UnityEngine;

public class GameSZLRConfig : BaseConfig
{
    private Transform[] numberArry;

    private Vector2[] NumberSpeed;

    private GameSettingItem _gamesetttingitem;

    private UIInput _inputall;

    private int CurrentLevel;

    private Transform _bg;

    private int bgwidth;

    private int bgheight;

    private int spwidth;

    private int spheight;

    private int numberSum;

    private Transform _parent;

    /// <summary>
    /// Colours are picked by sprite index modulo 5, so the sixth digit reuses the first colour.
    /// </summary>
    private Color[] colorArry = new Color[5]
    {
        Color.red,
        Color.grey,
        Color.blue,
        Color.black,
        Color.magenta
    };

    public void CreateTex(Transform obj, GameSettingItem gamesettingitem)
    {
        _gamesetttingitem = gamesettingitem;
        _parent = obj;
        _inputall = obj.transform.Find("Submit/Input").GetComponent<UIInput>();
        UIEventListener.Get(obj.transform.Find("Submit/Continue").gameObject).onClick = OnClickContinue;
        _bg = obj.transform.Find("bg");
        bgwidth = _bg.GetComponent<UITexture>().width;
        bgheight = _bg.GetComponent<UITexture>().height;
        UIEventListener.Get(_parent.Find("Next/btn").gameObject).onClick = StartTrain;
        // MoveUpdate is driven by this callback, not by this class, and reads the arrays and sizes
        // that StartTrain fills.
        OnKeyBoardToggle._instance.SetSuccessDelehe(MoveUpdate);
        StartTrain(null);
    }

    /// <summary>
    /// Acts only after CreateTex has set _bg: it drops the scene references and replaces both
    /// arrays with one-slot arrays.
    /// </summary>
    public override void Clear()
    {
        if (_bg != null)
        {
            _parent = null;
            _bg = null;
            numberArry = new Transform[1];
            NumberSpeed = new Vector2[1];
        }
    }

    private void StartTrain(GameObject obj)
    {
        if (_gamesetttingitem != null)
        {
            _gamesetttingitem.InitProgress();
        }
        numberSum = 0;
        // The count is CurrentLevel + 2, so level 0 shows 2 digits and level 3 shows 5. Both
        // arrays share this length because MoveUpdate indexes them together.
        NumberSpeed = new Vector2[CurrentLevel + 2];
        numberArry = new Transform[CurrentLevel + 2];
        NGUITools.DestroyChildren(_bg);
        _parent.Find("Next").gameObject.SetActive(value: false);
        _parent.Find("Submit").gameObject.SetActive(value: true);
        for (int i = 0; i < CurrentLevel + 2; i++)
        {
            numberArry[i] = NGUITools.AddChild(_bg.gameObject, PathologicalGames.PoolManager.Pools["Graph_Group1"].prefabs["Graph_Item_Number"].gameObject).transform;
            // The integer Random.Range excludes its maximum and keeps 100 units clear of the left
            // and right edges and 50 clear of the top and bottom. With bgwidth 1000, x falls in
            // [-400, 400).
            numberArry[i].transform.localPosition = new Vector3(Random.Range(-bgwidth / 2 + 100, bgwidth / 2 - 100), Random.Range(-bgheight / 2 + 50, bgheight / 2 - 50));
            NumberSpeed[i] = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
            UISprite sprite = numberArry[i].GetComponent<UISprite>();
            sprite.color = colorArry[i % colorArry.Length];
            // The upper bound is exclusive, so each digit is 1 to 9, matching sprite names
            // number_1 to number_9.
            int num = Random.Range(1, 10);
            numberSum += num;
            sprite.spriteName = "number_" + num;
            sprite.MakePixelPerfect();
            // Width scales from a 1920-pixel reference: 80 at 1920 wide, 40 at 960.
            sprite.width = Mathf.RoundToInt(80f * Screen.width / 1920f);
        }
        // Only the first sprite's size is stored, and MoveUpdate uses it as the bounce margin for
        // every digit.
        spwidth = numberArry[0].GetComponent<UISprite>().width;
        spheight = numberArry[0].GetComponent<UISprite>().height;
        Debug.Log("numberhe" + numberSum);
    }

    private void MoveUpdate()
    {
        for (int i = 0; i < numberArry.Length; i++)
        {
            float x = numberArry[i].localPosition.x + NumberSpeed[i].x * Time.deltaTime * 100f;
            float y = numberArry[i].localPosition.y + NumberSpeed[i].y * Time.deltaTime * 100f;
            // The test uses the next position, and that position is still applied this frame. A
            // digit may step a little past the edge and turns back on the following frames. With
            // speed 0.5 and deltaTime 0.02, one step is 1 unit.
            if (x - spwidth / 2 < -bgwidth / 2 || x + spwidth / 2 > bgwidth / 2)
            {
                NumberSpeed[i].x *= -1f;
            }
            if (y - spheight / 2 < -bgheight / 2 || y + spheight / 2 > bgheight / 2)
            {
                NumberSpeed[i].y *= -1f;
            }
            numberArry[i].localPosition = new Vector3(x, y);
        }
    }

    public void OnPassTime()
    {
        _gamesetttingitem.StopProgress();
        // Clearing the input and hiding Submit means no answer can be given until the next button
        // restarts the round.
        _parent.Find("Submit/Input").GetComponent<UIInput>().value = string.Empty;
        _parent.Find("Submit/Input").GetComponent<UIInput>().isSelected = false;
        _parent.Find("Submit").gameObject.SetActive(value: false);
        string text = "您已超时，按继续重新开始";
        _parent.Find("Next").GetComponent<UILabel>().text = text;
        _parent.Find("Next").GetComponent<UILabel>().color = Color.red;
        _parent.Find("Next").gameObject.SetActive(value: true);
    }

    public void ShowTip(bool right)
    {
        _gamesetttingitem.StopProgress();
        string text = (right ? "恭喜,你做对了" : "太遗憾了,你做错了");
        _parent.Find("Next").gameObject.SetActive(value: true);
        _parent.Find("Submit").gameObject.SetActive(value: false);
        _parent.Find("Next").GetComponent<UILabel>().text = text;
        _parent.Find("Next").GetComponent<UILabel>().color = (right ? Color.green : Color.red);
        if (right)
        {
            // Only a right answer raises the level, so the next StartTrain spawns one more digit.
            CurrentLevel++;
        }
    }

    private void OnClickContinue(GameObject obj)
    {
        // Answers are ignored unless the settings item reports the round as started.
        if (_gamesetttingitem.GameStart)
        {
            // The typed text must match the decimal form of numberSum. For a sum of 17, "017" or
            // "17 " counts as wrong.
            ShowTip(numberSum.ToString().CompareTo(_inputall.text) == 0);
            _inputall.text = string.Empty;
        }
    }
}
