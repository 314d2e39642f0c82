/*
 * Counts how often a line segment is entered and left. It colours the LineRenderer white when
 * unused, green when passed once and red when passed more than once.
 */
using UnityEngine;

public class OneLineGame_Static : MonoBehaviour
{
    public int EnterCout = 0;

    public void UpdateLine(bool foward)
    {
        // Backtracking passes false. A count of zero or below still shows white.
        EnterCout += foward ? 1 : -1;
        LineRenderer lr = transform.GetComponent<LineRenderer>();
        if (EnterCout >1)
        {
            lr.startColor = lr.endColor = Color.red;
        }
        else if (EnterCout == 1)
        {
            lr.startColor = lr.endColor = Color.green;
        }
        else
        {
            lr.startColor = lr.endColor = Color.white;
        }
    }
    void Start () {
	}

    void Update () {
		
	}
}
