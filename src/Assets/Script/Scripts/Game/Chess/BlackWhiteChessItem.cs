using UnityEngine;

public class BlackWhiteChessItem : MonoBehaviour
{


    public BlackWhiteChessItem()
    {

    }

    public void SetChess(ChessType type)
    {
        if (type != ChessType.grey)
        {
            Transform graytrans = transform.Find(type.ToString());
            Transform graytrans1 = transform.Find(((ChessType)(3 - (int)type)).ToString());

            graytrans.gameObject.SetActive(true);
            graytrans1.gameObject.SetActive(true);
            graytrans.localEulerAngles = new Vector3(0, 0, 0);
            graytrans1.localEulerAngles = new Vector3(0, 90, 0);
            transform.Find("Grey").gameObject.SetActive(false);
        }
        else
        {
            transform.Find("Blue").gameObject.SetActive(false);
            transform.Find("Yellow").gameObject.SetActive(false);
            transform.Find("Grey").gameObject.SetActive(true);
        }
    }

    public void ChangeColor(ChessType type)
    {
        Transform graytrans = transform.Find(type.ToString());
        Transform graytrans1 = transform.Find(((ChessType)(3 - (int)type)).ToString());
        float time = 0.2f;
        TweenRotation.Begin(graytrans.gameObject, time, Quaternion.Euler(0, 0, 0), 0.2f);
        TweenRotation.Begin(graytrans1.gameObject, time, Quaternion.Euler(0, 90, 0), 0f);

    }


}
