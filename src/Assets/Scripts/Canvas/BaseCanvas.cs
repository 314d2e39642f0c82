/*
 * Base for training canvases: subclasses fill Container and track what they draw in Graph_list,
 * and DestoryItem tears all of it down. Init and SetCanvas are empty hooks for subclasses.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 训练画布基类：Container 是绘制区域，Graph_list 记录画在其中的物体
/// </summary>
public class BaseCanvas : MonoBehaviour
{
    public Transform Container;
    public List<GameObject> Graph_list = new List<GameObject>();

    public BaseCanvas()
    {
    }

    public virtual void Init()
    {
    }

    public virtual void SetCanvas(int index)
    {
    }

    /// <summary>
    /// 销毁画出的所有物体并清空列表
    /// </summary>
    public virtual void DestoryItem()
    {
        for (int i = 0; i < Graph_list.Count; i++)
        {
            // Destroy is deferred to the end of the frame, while the list is cleared at once.
            Destroy(Graph_list[i]);
        }
        Graph_list.Clear();
    }
}
