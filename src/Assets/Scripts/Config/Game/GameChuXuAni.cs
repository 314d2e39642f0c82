/*
 * Animates a UITexture with a bending line: each frame Update derives a factor that swings between
 * 1.005 and 0.995, and Render redraws a 50×50 texture with a row of dots whose heights grow or
 * shrink geometrically by that factor.
 */
using UnityEngine;
public class GameChuXuAni:MonoBehaviour
{
    int Linewidth = 4;
    Vector2Int TexSize = new Vector2Int (50, 50);
    UITexture uitex;
    Color[] colorArry;
    Texture2D t;
    float speed = 1f;
    float wave;
    int direction =1;
    float halfTime;
    void Start()
    {
        uitex = GetComponent<UITexture>();
        CreateTex();
    }
    public bool limitPosD(Vector2 pos)
    {
        return pos.x >= 0 && pos.y >= 0 && pos.x < TexSize.x && pos.y < TexSize.y;
    }
    public void CopyDotToTex(int centerx, int centery,Color color)
    {
        // Stamps a filled disc of radius Linewidth, skipping pixels off the texture; both loops
        // stop one short on the upper side.
        for (int i = centery - Linewidth; i < centery + Linewidth; i++)
        {
            for (int j = centerx - Linewidth; j < centerx + Linewidth; j++)
            {
                if (!limitPosD(new Vector2(j, i))) continue;
                Vector2 center = new Vector2(centerx, centery);
                Vector2 point = new Vector2(j, i);
                float distance = Vector2.Distance(point, center);
                if (distance <= Linewidth)
                {
                    if(colorArry[i * TexSize.x + j]!=color)colorArry[i * TexSize.x + j] = color;
                }
            }
        }
    }

    void CreateTex()
    {
        t = new Texture2D(TexSize.x,TexSize.y, TextureFormat.ARGB32, true);
        colorArry = new Color[TexSize.x * TexSize.y];
    }
    void Render(float fac)
    {
        // A fresh array clears the previous frame to transparent black.
        colorArry = new Color[TexSize.x * TexSize.y];
        Vector2 lineStart = new Vector2(0, TexSize.y / 2);
        Vector2 lineEnd = new Vector2(TexSize.x, TexSize.y / 2);
        LineTo(lineStart, lineEnd, Color.blue,fac);
        t.SetPixels(colorArry);
        t.Apply();
        uitex.mainTexture = t;
    }

    void LineTo(Vector2 st, Vector2 ed, Color color,float fac)
    {
        int length = (int)(ed - st).magnitude;
        Vector2 dirction = (ed - st).normalized;
        for (float i = 0; i < length; i += 2)
        {
            float mappingy = (st + i * dirction).y;
            // Dot height is 25 × fac^i: at fac 1.005 the last dot (i = 48) lands near 25 × 1.27 ≈
            // 32, and at 0.995 near 20.
            int changeypos = Mathf.RoundToInt(mappingy * Mathf.Pow(fac, i));
            CopyDotToTex(Mathf.RoundToInt((st + i * dirction).x), changeypos, color);
        }
    }

    void Update()
    {
        wave += Time.deltaTime *direction *speed;
        halfTime += Time.deltaTime * speed;
        // Lerp clamps wave to 0..1, so fac runs from 1.005 down to 0.995 over one second and back,
        // as direction flips every second.
        Render(1f+Mathf.Lerp(0.005f,-0.005f, wave));
        if (halfTime >= 1)
        {
            direction *= -1;
            halfTime = 0;
        }
    }

}
