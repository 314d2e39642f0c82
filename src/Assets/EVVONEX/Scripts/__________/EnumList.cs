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
}
