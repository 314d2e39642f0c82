/*
 * Stores an item id and an image id. Equel reports true when they match, e.g. id 4 with image id
 * 4.
 */
using UnityEngine;

public class itemInfo : MonoBehaviour
{
    public int _id;             //物品id
    public int _imageid;        //图片id；
    public bool isShow = false;

    public void SetInfo(int id, int imageid)
    {
        this._id = id;
        this._imageid = imageid;
    }

    public bool Equel()
    {
        return _id == _imageid;
    }
}
