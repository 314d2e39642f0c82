/*
 * Declares the Globe enums for scenes, training and game kinds, directions, balloon motion and
 * colour, game groups, hint states and Sudoku boxes. Unless a value is set, members number from 0
 * in declared order.
 */
using UnityEngine;

namespace Globe
{
    public enum SceneType
    {
        LoginView,   //启动的页面
        ChooseView,   //界面选择
        TrainView,
        MoveView,
        WeakView,
        Train3DView,
        ProblemView,
        GuaidView,
        GameView,
    }


    public enum Weak_Train_Type
    {
      introduce,
        NumberChoose,
        FindDif,
        FindPicture,
        Path,
        Clock,
        PointLine
    }

    //视标的四个朝向，对应 Constans.RotationArry 的角度
    public enum Graph_Rotation
    {
        Rotation_0,
        Rotation_90,
        Rotation_180,
        Rotation_270,
    }

    public enum Game_Type
    {
        WeakPath,   //彩虹路径
    }

    //方向（八个方向，数值 0..7）
    public enum Direction
    {
        /// <summary>
        /// Down is 0 and UpRight is 7, and the four straight directions come before the four
        /// diagonals.
        /// </summary>
        Down,
        Up,
        Left,
        Right,
        DownRight,
        DownLeft,
        UpLeft,
        UpRight,
    }

    //气球的运动方式
    public enum MotionType
    {
        UpWard,     //往上飘
        SMove,      //S 形飘
        DownWard,   //往下落
    }

    //气球的颜色（qiqiu_1 / qiqiu_2）
    public enum BallType
    {
        /// <summary>
        /// Numbering starts at 1, so a default BallType of 0 names no colour.
        /// </summary>
        ballRed = 1,
        ballGreen = 2,
    }

    //游戏分组，顺序同 GameMenue 的四个按钮
    public enum GameGroup
    {
        Observe,    //观察训练
        Memory,     //记忆训练
        Number,     //数字训练
        Strategy,   //博弈训练
    }

    //拼图、旋转的提示状态：提示 / 成功 / 失败
    public enum NomalGameState
    {
        Tip,
        Success,
        Failed
    }

    //数独九宫的名字，依次为 GameShuDuParent 的九个宫格（i%3 为列，i/3 为行）
    public enum ShuDuEnum
    {
        /// <summary>
        /// For example, Right is 5, which gives column 5%3 = 2 and row 5/3 = 1.
        /// </summary>
        LeftTop,
        Top,
        RightTop,
        Left,
        Center,
        Right,
        LeftBottom,
        Bottom,
        RightBottom
    }
}
