/*
 * Makes a square, coloured copy of texture ts_connect_<id> from each pixel's green channel and
 * alpha. colorIndex 1 gives a blue tint and any other value a red one.
 */
using UnityEngine;

public class ThreeD_TS_Connect_Item : MonoBehaviour
{
    public UITexture texture;
    public int _id;
    public int _index;
    public void SetTex(int width,int colorIndex, int id, int index)
    {
        _id = id;
        _index = index;
        texture = transform.GetComponent<UITexture>();

        texture.width = width;
        texture.height = width;

        Texture2D rawTex = Resources.Load("texture/TS_Connect/ts_connect_" + id) as Texture2D;
        Texture2D zanshiTexture = new Texture2D(rawTex.width, rawTex.height,TextureFormat.ARGB32,true);
        Color[] zanshicolor = rawTex.GetPixels();
        for(int j = 0; j < zanshicolor.Length; j++)
        {
            if(colorIndex == 1)
            {
                // Green g becomes (g, 0.5, 1), so black maps to (0, 0.5, 1) and white to (1, 0.5,
                // 1).
                zanshicolor[j] = new Color(zanshicolor[j].g, 0.5f, 1, zanshicolor[j].a);
            }
            else
            {
                // Becomes (1, g, g), so dark pixels turn pure red and white stays white.
                zanshicolor[j] = new Color(1, zanshicolor[j].g, zanshicolor[j].g, zanshicolor[j].a);
            }
            
        }
        zanshiTexture.SetPixels(zanshicolor);
        zanshiTexture.Apply();
        texture.mainTexture = zanshiTexture;
    }

    void Update () {
		
	}
}
