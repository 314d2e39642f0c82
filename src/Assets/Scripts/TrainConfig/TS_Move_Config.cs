/*
 * Runs a drag-to-slot matching task in which each draggable item's itemInfo id names its target
 * child under GuiZi_Trans. Pressing lifts the item and remembers its position, and dragging keeps
 * it under the pointer in its parent's space. Releasing tests whether the pointer is within 10
 * units of the target slot on both axes. A correct drop copies the item's image onto the slot,
 * hides the item and counts toward success, which fires once the count reaches the number of slot
 * children; the item always returns to its saved position.
 */
using UnityEngine;

public class TS_Move_Config : BaseConfig
{
    /// <summary>
    /// Local position saved on press so the item snaps back on release.
    /// </summary>
    public Vector3 oldPosition;

    public delegate void OnSuccess();
    public delegate void OnItemClick(bool correct);
    OnSuccess _success;
    OnItemClick _itemclick;
    public Transform GuiZi_Trans;


    /// <summary>
    /// Count of correct drops, reset by Init; success fires when it reaches GuiZi_Trans.childCount.
    /// </summary>
    public int successNumber;

    public override void Clear()
    {
        GuiZi_Trans = null;
    }


    public void SetInfo(Transform guizi, OnSuccess success,OnItemClick itemclick = null)
    {
        GuiZi_Trans = guizi;
        _success = success;
        // Passing null keeps the previous item callback.
        if (itemclick != null)
        {
            _itemclick = itemclick;
        }
    }

    public override void Init()
    {
        successNumber = 0;
    }

    public void SetTex(UITexture uitex , int colorIndex,int imageid)
    {
        Texture2D sourcetex = Resources.Load("texture/TS_Connect/ts_connect_" + imageid) as Texture2D;
        Texture2D tex = new Texture2D(sourcetex.width, sourcetex.height, TextureFormat.RGBA32, true);
        Color[] colorarry = sourcetex.GetPixels();
        for (int i = 0; i < colorarry.Length; i++)
        {
            // Builds a new tinted texture from the source's green channel and alpha: pixel (r,
            // 0.3, b, 0.8) becomes (0.3, 0.5, 1, 0.8) for colorIndex 1 and (1, 0.3, 0.3, 0.8)
            // otherwise.
            if (colorIndex == 1)
            {
                colorarry[i] = new Color(colorarry[i].g, 0.5f, 1, colorarry[i].a);
            }
            else
            {
                colorarry[i] = new Color(1, colorarry[i].g, colorarry[i].g, colorarry[i].a);
            }
        }

        tex.SetPixels(colorarry);
        tex.Apply();
        uitex.mainTexture = tex;
    }

    /// <summary>
    /// 开始拖动otxure数据
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="press"></param>
    public void OnPress(GameObject obj, bool press)
    {
        int _id = obj.GetComponent<itemInfo>()._id;
        int imageid = obj.GetComponent<itemInfo>()._imageid;
        if (press)
        {
            // Depth 20 keeps the dragged item drawn above the others; a wrong drop sets it to 12.
            obj.GetComponent<UITexture>().depth = 20;
            oldPosition = obj.transform.localPosition;
        }
        else
        {
            bool isCorrect = Triggle(obj);
            if (_itemclick != null)
            {
                _itemclick.Invoke(isCorrect);
            }
            if (isCorrect)
            {
                GuiZi_Trans.GetChild(_id).GetComponent<UITexture>().mainTexture = Resources.Load("texture/TS_Connect/ts_connect_" + imageid) as Texture2D;
                obj.SetActive(false);
                successNumber++;
                if (successNumber >= GuiZi_Trans.childCount && _success != null)
                {
                    _success.Invoke();
                }
            }
            else
            {
                obj.GetComponent<UITexture>().depth = 12;
            }
            obj.transform.localPosition = oldPosition;
        }
    }
    /// <summary>
    /// 拖动发生中回调
    /// </summary>
    /// <param name="go"></param>
    /// <param name="delta"></param>
    public void OnDrag(GameObject go, Vector2 delta)
    {
        Vector3 p2 = UICamera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
        Vector3 LocalPostion = go.transform.parent.InverseTransformPoint(p2);
        go.transform.localPosition = LocalPostion;
    }
    /// <summary>
    /// 判断断
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public bool Triggle(GameObject obj)
    {
        Vector3 p2 = UICamera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
        Vector3 LocalPostion = GuiZi_Trans.transform.InverseTransformPoint(p2);
        int _id = obj.GetComponent<itemInfo>()._id;
        // With the slot at (100, 50), a pointer at local (108, 45) is correct because both offsets
        // are below 10.
        if (Mathf.Abs(LocalPostion.x - GuiZi_Trans.GetChild(_id).localPosition.x) < 10
            && Mathf.Abs(LocalPostion.y - GuiZi_Trans.GetChild(_id).localPosition.y) < 10)
            return true;
        else
            return false;

    }
}
