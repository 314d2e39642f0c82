/*
 * Shows an integer on its UILabel with the given font size and colour, and keeps the value in
 * _value.
 */
using UnityEngine;

public class ThreeD_TS_Number_Item : MonoBehaviour
{
    public int _value;
    public void SetInfo(int value, Color color,int frontsize)
    {
        _value = value;
        transform.GetComponent<UILabel>().fontSize = frontsize;
        transform.GetComponent<UILabel>().color = color;
        transform.GetComponent<UILabel>().text = value.ToString();
    }


    void Start () {
		
	}

    void Update () {
		
	}
}
