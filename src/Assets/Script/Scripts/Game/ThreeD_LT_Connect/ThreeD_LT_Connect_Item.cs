/*
 * Builds the left and right images of a picture pair. It loads matching left and right textures,
 * sizes both UITexture children to the same square and moves them apart by an offset that grows
 * with id. The right image's blue-bearing, nearly opaque pixels are then added into a copy of the
 * left image, shifted left by twice the offset in texels.
 */
using UnityEngine;

public class ThreeD_LT_Connect_Item : MonoBehaviour
{
    public UITexture texture_1;
    public UITexture texture_2;
    public UITexture texture_3;
    public int _id;
    public int _index;
    private int TexSize;
    public const int IMAGE_Width = 256;
    public void SetTex(int width,int colorIndex, int id, int itemindex,int pictureindex)
    {
        _id = id;
        _index = itemindex;
        texture_1 = transform.Find("left").GetComponent<UITexture>();
        texture_2 = transform.Find("right").GetComponent<UITexture>();

        texture_1.width = width;
        texture_1.height = width;
        texture_2.width = width;
        texture_2.height = width;
        TexSize = width;
        // Picture indices are 1-based in resource names, so pictureindex 0 loads left/1 and
        // right/1.
        Texture2D rawTex1 = Resources.Load("texture/LT_Connect/left/"+(pictureindex+1)) as Texture2D;
        Texture2D rawTex2 = Resources.Load("texture/LT_Connect/right/" + (pictureindex + 1)) as Texture2D;
        Texture2D zanshiTexture = new Texture2D(rawTex1.width, rawTex1.height, TextureFormat.ARGB32, true);
        Texture2D zanshiTexture2 = new Texture2D(rawTex1.width, rawTex1.height, TextureFormat.ARGB32, true);

        texture_1.depth = 18;
        Color[] color1 = rawTex1.GetPixels();
        Color[] color2 = rawTex2.GetPixels();
        

        Color[] zanshicolor = new Color[IMAGE_Width * IMAGE_Width];
        Color[] zananshi2 = new Color[IMAGE_Width * IMAGE_Width];
        // The offset is in UI units: id 0 gives 8 and id 2 gives 24. The left child moves right by
        // it and the right child moves left.
        int distance = (id + 1) * 8;
        int imageWidth = IMAGE_Width;
        texture_1.transform.localPosition = new Vector3(distance, 0, 0);
        texture_2.transform.localPosition = new Vector3(-distance, 0, 0);
        // Converts the offset to texels of the 256-wide source. For example, distance 16 shown at
        // width 128 becomes 32 texels.
        int distanceTure = Mathf.RoundToInt((float)distance * imageWidth / TexSize);
        Debug.Log("11111111 " + distanceTure);
        // Both source textures must be at least 256 by 256 so that y*256+x stays inside their
        // pixel arrays.
        for (int y = 0; y < imageWidth; y++)
        {
            for (int x = 0; x < imageWidth; x++)
            {
                int index = y * imageWidth + x;
                zananshi2[index] = color2[index];
                zanshicolor[index] = color1[index];

                // The test x >= 2*distanceTure keeps the shifted target in the same row. Only
                // right pixels with blue above 0 and alpha above 0.98 are added.
                if (x >= distanceTure*2 && color2[index].b > 0 && color2[index].a > 0.98f)
                {
                    zanshicolor[index - distanceTure*2] = color2[index] + color1[index - distanceTure*2];
                    // Left of half width plus the offset, the summed pixel keeps the left image's
                    // alpha. Further right, it takes the right pixel's alpha.
                    if(x < imageWidth/2 + distanceTure)
                    zanshicolor[index - distanceTure * 2].a = color1[index - distanceTure * 2].a;
                    else
                     zanshicolor[index - distanceTure * 2].a = color2[index].a;

                }
            }
        }

        zanshiTexture2.SetPixels(color2);
        zanshiTexture2.Apply();
        texture_2.mainTexture = zanshiTexture2;
        zanshiTexture.SetPixels(zanshicolor);
        zanshiTexture.Apply();
        texture_1.mainTexture = zanshiTexture;
    }
}
