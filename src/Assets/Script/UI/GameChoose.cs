/*
 * Lists the games of one group as buttons and launches the chosen game. InstanceBtnGroup clears
 * the grid, adds one pooled button per game in the group with its display name, and lays the
 * buttons out. A click creates a GameCanvas under the sibling FullCanvas node and starts that
 * game. Both tables are indexed by enum values, so they must follow the order of GameType and
 * GameGroup.
 */
using Globe;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// 游戏选择：GameView 点一个分组后列出该组的游戏按钮，点按钮打开 GameCanvas 开始该游戏
/// </summary>
public class GameChoose : MonoBehaviour
{
    //按钮上的名字，顺序同 GameType
    static readonly string[] GameNames = { "拼图", "旋转", "图片大师", "寻图大师", "火星钞票", "色彩大师", "数字猎人", "记忆大师", "数独", "连接",
        "找数字", "泡泡数字", "黑白棋", "孪生彩色", "大家来找茬", "洗牌杯", "英国跳棋", "数字华容道", "记忆路径", "抓字母",
        "中国跳棋", "七巧板", "六角拼图", "消消乐", "穿针引线", "病毒战争" };

    //每组的游戏，顺序同 GameGroup：观察、记忆、数字、博弈
    static readonly GameType[][] GroupGames =
    {
        new GameType[] { GameType.pt, GameType.xz, GameType.finddiff, GameType.pandanum, GameType.zm, GameType.brother, GameType.lj, GameType.qqb, GameType.ljpt },
        new GameType[] { GameType.tpds, GameType.xt, GameType.jy, GameType.sc, GameType.path, GameType.guesscup },
        new GameType[] { GameType.szlr, GameType.hx, GameType.sd, GameType.ballnum, GameType.numhrd },
        new GameType[] { GameType.blackwhitechess, GameType.jumpchess, GameType.zgtq, GameType.xxl, GameType.czyx, GameType.bdzz },
    };

    private UIGrid grid;

    void Awake()
    {
        // Requires a child named Grid, found here before InstanceBtnGroup can run.
        grid = transform.Find("Grid").GetComponent<UIGrid>();
    }

    public void InstanceBtnGroup(GameGroup group)
    {
        // Buttons from the previously shown group are removed first, so switching groups does not
        // stack lists.
        NGUITools.DestroyChildren(grid.transform);
        foreach (GameType type in GroupGames[(int)group])
        {
            GameObject btn = NGUITools.AddChild(grid.gameObject, PoolManager.Pools["MenuePool"].prefabs["Button_Item"].gameObject);
            // The display name is the GameNames entry at the enum's integer value.
            btn.transform.Find("Label").GetComponent<UILabel>().text = GameNames[(int)type];
            // Copied into a per-iteration local so each button's delegate keeps its own game.
            GameType game = type;
            UIEventListener.Get(btn).onClick = delegate (GameObject obj) { OnClickGame(game); };
        }
        // Reposition lays the new buttons out immediately.
        grid.Reposition();
    }

    void OnClickGame(GameType type)
    {
        GameObject fullcanvas = transform.parent.Find("FullCanvas").gameObject;
        // Each click adds a new canvas; earlier canvases are not removed here.
        GameObject go = NGUITools.AddChild(fullcanvas, PoolManager.Pools["CanvasPool"].prefabs["GameCanvas"].gameObject);
        GameCanvas canvas = go.AddComponent<GameCanvas>();
        // Init runs before StartGame so the canvas is set up before the game begins.
        canvas.Init();
        canvas.StartGame(type);
    }
}
