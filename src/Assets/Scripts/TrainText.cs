using Globe;
using UnityEngine;

/// <summary>
/// 训练提示框：显示各训练的说明文字
/// </summary>
public class TrainText : MonoBehaviour
{
    public static TrainText _instance;

    public TrainText()
    {
        _instance = this;
    }

    public void ShowText(TipType type)
    {
    }
}
