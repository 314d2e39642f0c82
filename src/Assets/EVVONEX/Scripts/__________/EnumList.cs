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
}
