using UnityEngine;

namespace Globe
{
    public enum ViewGroup
    {
        LoginView,   //启动的页面
        ChooseView,   //界面选择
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
