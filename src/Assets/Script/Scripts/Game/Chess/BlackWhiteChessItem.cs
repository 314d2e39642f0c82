/*
 * Shows one two-sided board disc. Two coloured child faces are placed so that one faces the camera
 * and the other sits edge-on. A grey child stands for an empty cell.
 */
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
            Transform face = transform.Find(type.ToString());
            // The other face is the ChessType whose integer value is 3 minus this one's. Its
            // ToString name must match a child transform.
            Transform otherFace = transform.Find(((ChessType)(3 - (int)type)).ToString());

            face.gameObject.SetActive(true);
            otherFace.gameObject.SetActive(true);
            face.localEulerAngles = new Vector3(0, 0, 0);
            // Turning it 90 degrees about Y leaves this face edge-on, so only the chosen face is
            // seen.
            otherFace.localEulerAngles = new Vector3(0, 90, 0);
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
        Transform face = transform.Find(type.ToString());
        Transform otherFace = transform.Find(((ChessType)(3 - (int)type)).ToString());
        float time = 0.2f;
        // Both faces rotate over 0.2 s. The new colour's tween starts after a 0.2 s delay, so it
        // turns face-on only once the old face has turned away.
        TweenRotation.Begin(face.gameObject, time, Quaternion.Euler(0, 0, 0), 0.2f);
        TweenRotation.Begin(otherFace.gameObject, time, Quaternion.Euler(0, 90, 0), 0f);

    }


}
