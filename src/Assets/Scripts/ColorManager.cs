/*
 * Builds a row of clickable colour swatches and a close button under this object in Awake, then
 * hides it. Show stores a callback and reopens the panel; a swatch click hides it again and hands
 * that swatch's colour to the callback. The static _instance is set in the constructor.
 */
using UnityEngine;

/// <summary>
/// 选色框：显示一排色块，点中的颜色回调给调用者
/// </summary>
public class ColorManager : MonoBehaviour
{
    public static ColorManager _instance;

    public delegate void ChangeColor(Color color);

    //可选的颜色
    public static readonly Color[] Colors = new Color[]
    {
        Color.black, Color.white, Color.red, Color.green, Color.blue,
        new Color(1f, 1f, 0f), new Color(0f, 1f, 1f), new Color(1f, 0f, 1f),
        new Color(0.5f, 0.5f, 0.5f), new Color(1f, 0.5f, 0f),
    };

    /// <summary>
    /// Only one callback is kept, so each Show replaces the last; the close button hides without
    /// calling it.
    /// </summary>
    private ChangeColor _onchange;

    public ColorManager()
    {
        _instance = this;
    }

    void Awake()
    {
        for (int i = 0; i < Colors.Length; i++)
        {
            GameObject item = NGUITools.AddChild(gameObject);
            item.name = "Color" + i;
            UISprite sp = item.AddComponent<UISprite>();
            sp.SetDimensions(80, 80);
            sp.color = Colors[i];
            // Centres the row on x = 0: with 10 colours the offsets run from -4.5 to 4.5, times
            // 100, so -450 to 450.
            item.transform.localPosition = new Vector3((i - (Colors.Length - 1) / 2f) * 100f, 0f, 0f);
            NGUITools.AddWidgetCollider(item);
            UIEventListener.Get(item).onClick = OnClickColor;
        }
        GameObject close = NGUITools.AddChild(gameObject);
        close.name = "CloseBtn";
        close.AddComponent<UISprite>().SetDimensions(60, 60);
        // With 10 colours this is x = 540, 90 right of the last swatch centre and 60 up.
        close.transform.localPosition = new Vector3(Colors.Length * 50f + 40f, 60f, 0f);
        NGUITools.AddWidgetCollider(close);
        UIEventListener.Get(close).onClick = delegate { NGUITools.SetActive(gameObject, false); };
        NGUITools.SetActive(gameObject, false);
    }

    /// <summary>
    /// 打开选色框，选中颜色后调用 onchange
    /// </summary>
    public void Show(ChangeColor onchange)
    {
        _onchange = onchange;
        NGUITools.SetActive(gameObject, true);
    }

    void OnClickColor(GameObject obj)
    {
        NGUITools.SetActive(gameObject, false);
        // The colour is read back from the clicked sprite, so it is whatever Awake assigned from
        // Colors.
        if (_onchange != null)
            _onchange(obj.GetComponent<UISprite>().color);
    }
}
