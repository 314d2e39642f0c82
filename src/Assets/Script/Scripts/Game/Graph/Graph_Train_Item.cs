/*
 * Adjusts whichever NGUI widgets (UISprite, UILabel or UITexture) sit on its own GameObject for a
 * graph piece: sprite choice and size, rotation, value, colour, alpha and scale. The SetItem
 * overloads multiply the sprite's current size, so calling them twice compounds the scale. Each
 * overload puts the sprite at depth 13. The colour and alpha setters look up every widget type and
 * change only those present.
 */
using UnityEngine;

public class Graph_Train_Item : MonoBehaviour
{
    public int id;
    public int index;
    public bool FullScreenCanvasShow = true;
    void Start () {
      
    }

    /// <summary>
    /// 设置材料
    /// </summary>
    /// <param name="RotationAngle"></param>
    /// <param name="scale"></param>
    public void SetItem(Globe.Graph_Rotation RotationAngle, float scale = 1)
    {
        // Rotation comes from Globe.Constans.RotationArry, indexed by the enum's integer value.
        // Scale multiplies the current size and truncates it, e.g. width 100 at 0.75 gives 75.
        UISprite mSprite = transform.GetComponent<UISprite>();
        mSprite.width = (int)(mSprite.width * scale);
        mSprite.height = (int)(mSprite.height * scale);
        transform.localRotation = Quaternion.Euler(0, 0, Globe.Constans.RotationArry[(int)RotationAngle]);
        mSprite.depth = 13;
    }

    /// <summary>
    /// Sets an absolute size, unlike SetItem. It does nothing when there is no UISprite.
    /// </summary>
    public void SetWH(int w, int h)
    {
        UISprite mSprite = transform.GetComponent<UISprite>();
        if (mSprite != null)
        {
            mSprite.width = w;
            mSprite.height = h;
        }
    }

    public void SetItem(int SpriteIndex, float scale)
    {
        UISprite mSprite = transform.GetComponent<UISprite>();
        // The sprite name is built from the index, e.g. 3 selects graph_test_3.
        mSprite.spriteName = "graph_test_" + SpriteIndex;
        mSprite.width = (int)(mSprite.width*scale);
        mSprite.height = (int)(mSprite.height*scale);
        mSprite.depth = 13;
    }
    public void SetItem(string text, float scale)
    {
        UISprite mSprite = transform.GetComponent<UISprite>();
        mSprite.spriteName = text;
        mSprite.width =(int)( mSprite.width * scale);
        mSprite.height =(int)( mSprite.height * scale);
        mSprite.depth = 13;
    }

    /// <summary>
    /// The same string becomes label text and sprite name, for whichever of the two components
    /// exist.
    /// </summary>
    public void SetValue(string value)
    { 
        UILabel label = transform.GetComponent<UILabel>();
        UISprite sprite = transform.GetComponent<UISprite>();

        if (label != null)
        {
            label.text = value;
        }
        if (sprite != null)
        {
            sprite.spriteName = value;
        }
    }

    public void SetColor(Color color)
    {
        UISprite sprite = transform.GetComponent<UISprite>();
        UITexture tex = transform.GetComponent<UITexture>();
        UILabel lab = transform.GetComponent<UILabel>();
        if (tex != null)
        {
            // Each widget keeps its own alpha, so only the hue changes. SetAlpha or SetCAS change
            // opacity.
            tex.color = new Color(color.r, color.g, color.b, tex.alpha);
        }
        if (sprite != null)
        {
            sprite.color = new Color(color.r, color.g, color.b, sprite.alpha);
        }
        if (lab != null)
        {
            lab.color = new Color(color.r, color.g, color.b, lab.alpha);
        }
    }

    public void SetAlpha(float alpha)
    {
        UISprite sprite = transform.GetComponent<UISprite>();
        UILabel lab = transform.GetComponent<UILabel>();
        UITexture tex = transform.GetComponent<UITexture>();
        if (sprite != null)
        {
            sprite.alpha = alpha;
        }
        if (lab != null)
        {
            lab.alpha = alpha;
        }
        if (tex != null)
        {
            tex.alpha = alpha;
        }
    }

    public void SetCAS(Color color,float alpha,float scale = 1)
    {
        UISprite sprite = transform.GetComponent<UISprite>();
        UILabel lab = transform.GetComponent<UILabel>();
        UITexture tex = transform.GetComponent<UITexture>();
        if (sprite != null)
        {
            // The colour is set before the alpha, so the alpha argument replaces the colour's own
            // alpha.
            sprite.color = color;
            sprite.alpha = alpha;
           
        }
        if (lab != null)
        {
            lab.color = color;
            lab.alpha = alpha;
        }
        if (tex != null)
        {
            tex.color = color;
            tex.alpha = alpha;
        }
        // The scale argument is applied equally to x and y.
        transform.localScale = new Vector3(scale, scale, 0);
    }
    void Update () {
		
	}
}
