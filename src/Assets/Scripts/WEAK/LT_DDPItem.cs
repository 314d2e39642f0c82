/*
 * Holds a grid item's index and type. Setting Type redraws the UISprite: 0 clears the sprite name,
 * and any other value becomes the name itself, so 3 shows sprite "3".
 */
using UnityEngine;

public class LT_DDPItem : MonoBehaviour {

    int index;
    int type;

    public int Type
    {
        get
        {
            return type;
        }
        set
        {
            type = value;
            SetType(type);
        }
    }

    public int Index
    {
        get
        {
            return index;
        }
        set
        {
            index = value;
        }
    }

    public void SetSprite(int index, int type)
    {
        // Type goes first because its setter is what redraws the sprite; Index is only stored.
        Type = type;
        Index = index;
    }

    void SetType(int type)
    {
        UISprite titem = transform.GetComponent<UISprite>();

        if (type == 0)
        {
            titem.spriteName = string.Empty;
        }
        else
        {
            titem.spriteName = type.ToString();
        }
    }
}
