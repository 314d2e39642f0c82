/*
 * Sets up one tile from a two-character code and reports its rotations. The first character picks
 * the sprite and LianJieType (end, straight, curve, or blank). The second picks a starting
 * orientation from 1 to 4. OverRotation maps the sprite's z angle back to an orientation ID, then
 * calls the success check given to SetSp.
 */
using UnityEngine;

public class GameLianjieItem : MonoBehaviour
{
    public delegate bool SuccessTest();
    private SuccessTest _successtest;
    public LianJieType _ljtype;

    public int nowRotationID;
    public void SetSp(string name, SuccessTest st)
    {
        if (name.Length > 0)
        {
            string spriteName = ConvertName(name[0]);
            if (spriteName.Length > 0)
            {
                transform.Find("sp").GetComponent<UISprite>().spriteName = spriteName;
                // For example "s2" shows the straight sprite turned -90 degrees and sets
                // nowRotationID to 2.
                transform.Find("sp").localEulerAngles = new Vector3(0, 0, ConverNameToAngle(name[1]));
            }
            else
            {
                transform.Find("sp").gameObject.SetActive(false);
            }
        }
        _successtest = st;
    }
    private void OverRotation()
    {
        float z = transform.Find("sp").localEulerAngles.z;
        // Angles within 5 degrees of a quarter turn match. Unity reports euler z in the 0 to 360
        // range, so the -90 set for '2' reads back as 270 and maps to ID 2 again. An angle
        // matching none of the four leaves the ID unchanged.
        if (Mathf.Abs(Mathf.Abs(z) - 0) < 5 || Mathf.Abs(z - 360) < 5)
        {
            nowRotationID = 1;

        }
        else if (Mathf.Abs(Mathf.Abs(z) - 270) < 5)
        {
            nowRotationID = 2;

        }
        else if (Mathf.Abs(Mathf.Abs(z) - 180) < 5)
        {
            nowRotationID = 3;
        }
        else if (Mathf.Abs(Mathf.Abs(z) - 90) < 5)
        {
            nowRotationID = 4;
        }

                    // The check runs after every rotation, whether or not an ID matched.
                    if (_successtest != null)
            _successtest();
    }

    private float ConverNameToAngle(char n)
    {
        // The ID is the digit's value and is set before the angle is chosen. Any character other
        // than 1 to 4 still yields 90 degrees.
        nowRotationID = n - '0';

        if (n == '1')
            return 0;
        else if (n == '2')
            return -90;
        else if (n == '3')
            return 180;
        else if (n == '4')
            return 90;
        return 90;

    }

    private string ConvertName(char n)
    {

        // 'b' hides the sprite. Unknown characters also hide it but leave _ljtype as it was.
        if (n == 'e')
        {
            _ljtype = LianJieType.end;
            return ("end");

        }
        else if (n == 's')
        {
            _ljtype = LianJieType.straight;
            return ("straight");
        }
        else if (n == 'c')
        {
            _ljtype = LianJieType.curve;
            return ("curve");
        }
        else if (n == 'b')
        {
            _ljtype = LianJieType.none;
            return string.Empty;
        }
        return string.Empty;
    }

    


}
