/*
 * Builds a full-screen black overlay with a soft-edged transparent circle and wires its close
 * button. CreateTex sizes the UITexture to the screen, then fills a texture one tenth of the
 * screen resolution pixel by pixel and assigns it, so the UITexture stretches it tenfold.
 * SetCloseDelege or CreateTex sets the callback that OnCloseClick invokes.
 */
using UnityEngine;

public class MaskRadioTex : MonoBehaviour {

    public delegate void OnClose();

    UITexture tex;
    OnClose closefull;
    float radius = 40;
    float thickness = 3;

    public void SetCloseDelege(OnClose close)
    {
        closefull = close;
    }

    void OnCloseClick(GameObject obj) {
        if (closefull != null) {
            closefull();
        }
    }

    #region 创建遮罩
    /// <summary>
    /// 创建遮罩，生成黑底镂空的透明贴图
    /// </summary>
    public void CreateTex(OnClose close)
    {
        closefull = close;
        UIEventListener.Get(transform.Find("closeBtn").gameObject).onClick = OnCloseClick;

        tex = transform.GetComponent<UITexture>();

        tex.width = Screen.width;
        tex.height = Screen.height;


        // Radius in texture pixels: 46 on a 1080-high screen, scaled with height; the default of
        // 40 is replaced here.
        radius = 46 * Screen.height / 1080f;
        // Integer division truncates, so a 1366x768 screen gives a 136x76 texture.
        Texture2D texture = new Texture2D(Screen.width / 10, Screen.height / 10, TextureFormat.RGBA32, true);
        Color[] colors = new Color[texture.width * texture.height];


        for (int y = 0; y < texture.height; y++)
        {
            for (int x = 0; x < texture.width; x++)
            {
                float al = 1;
                // The hole center sits slightly left of and below the middle: for a 192x108
                // texture it is (96-3.84, 54-4.43) = (92.16, 49.57).
                float radius_pixel = Vector2.Distance(new Vector2(x, y), new Vector2(texture.width / 2f - 0.02f * texture.width, texture.height / 2f - 0.041f * texture.height));
                if (radius_pixel < radius)
                {
                    // Pixels closer than radius-thickness are fully clear, and the outer 3-pixel
                    // ring ramps alpha up: radius 46 and distance 44.5 give 1-(1.5/3) = 0.5.
                    // Everything beyond the radius stays opaque black.
                    if (radius_pixel > radius - thickness)
                    {
                        al = 1 - (radius - radius_pixel) / thickness;
                    }
                    else
                    {
                        al = 0;
                    }
                }

                // Row-major index, matching the order SetPixels expects.
                colors[y * texture.width + x] = new Color(0, 0, 0, al);
            }
        }
        texture.SetPixels(colors);
        // Apply uploads the pixels; without it the texture would not show them.
        texture.Apply();

        tex.mainTexture = texture;
    }
    #endregion

    void Start () {

	}
	
	void Update () {
	
	}
}
