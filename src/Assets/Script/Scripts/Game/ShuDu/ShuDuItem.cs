/*
 * Shows a number sprite in a cell. The sprite is hidden for 0, and it is tinted orange when
 * canChange is true.
 */
using UnityEngine;

public class ShuDuItem : MonoBehaviour
{

    public int SdType = 0;
    public int itemidH;
    public int itemidV;
    public bool canChange = false;
    public void SetNumber(int number)
    {
        UISprite sp = transform.Find("number").GetComponent<UISprite>();
        // Zero still sets the name number_0, but the sprite is hidden.
        sp.gameObject.SetActive(number != 0);
        sp.spriteName = "number_" + number;
        if (canChange)
        {
            // Only changeable cells are recoloured. Other cells keep the sprite's existing colour.
            sp.color = new Color(0xfa/255f, 0xa8/255f, 0x05 / 255f);
        }
    }
}
