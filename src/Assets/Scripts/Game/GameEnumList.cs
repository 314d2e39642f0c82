//游戏用到的枚举

//GameCanvas.StartGame 的游戏
public enum GameType
{
    pt,                 //拼图
    xz,                 //旋转
    tpds,               //图片大师
    xt,                 //寻图大师
    hx,                 //火星钞票
    sc,                 //色彩大师
    szlr,               //数字猎人
    jy,                 //记忆大师
    sd,                 //数独
    lj,                 //连接
    pandanum,           //找数字
    ballnum,            //泡泡数字
    blackwhitechess,    //黑白棋
    brother,            //孪生彩色
    finddiff,           //大家来找茬
    guesscup,           //洗牌杯
    jumpchess,          //英国跳棋
    numhrd,             //数字华容道
    path,               //记忆路径
    zm,                 //抓字母
    zgtq,               //中国跳棋
    qqb,                //七巧板
    ljpt,               //六角拼图
    xxl,                //消消乐
    czyx,               //穿针引线
    bdzz,               //病毒战争
}

//图片大师的三步：记忆 / 作答 / 结果
public enum XTFLOW
{
    flowone,
    flowtwo,
    flowthree
}

//连接的管道块
public enum LianJieType
{
    end,
    straight,
    curve,
    none
}

//棋子颜色；none 与 grey 同值（落子提示的灰子）
public enum ChessType
{
    none = 0,
    grey = 0,
    Yellow = 1,
    Blue = 2
}

//跳棋棋子：普通子 / 王
public enum JumpChessIdentify
{
    normal,
    crown
}

//病毒的加成
public enum VirusType
{
    Null = 0,
    Project = 1,    //2倍孵化
    Speed = 2,      //2倍速度
    Defense = 3,    //2倍防御
    Attack = 4      //2倍攻击
}

//病毒的阵营：空、自己、两家电脑、中立
public enum VirusCamp
{
    normal = 0,
    Self = 1,
    yellow = 2,
    blue = 3,
    neutral = 4
}
