// Stand-in for NGUI's NGUITools helpers the scripts call.
using UnityEngine;

public static class NGUITools
{
    /// <summary>Adds a copy of the prefab under the parent, reset to the parent's origin, on the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab, parent != null ? parent.transform : null);
        go.name = prefab.name;
        if (parent != null) go.layer = parent.layer;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        return go;
    }

    /// <summary>Adds an empty child under the parent, on the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject("GameObject");
        go.layer = parent.layer;
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>Project-added: puts an existing object (not a copy) under the parent, reset to its origin.</summary>
    public static GameObject AddChildNew(GameObject parent, GameObject go)
    {
        go.layer = parent.layer;
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        return go;
    }

    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        GameObject go = obj as GameObject;
        if (go != null) go.transform.parent = null;
        Object.Destroy(obj);
    }

    public static void DestroyChildren(this Transform t)
    {
        while (t.childCount > 0) Destroy(t.GetChild(0).gameObject);
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null) go.SetActive(state);
    }

    public static bool GetActive(Behaviour mb) { return mb != null && mb.enabled && mb.gameObject.activeInHierarchy; }
    public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

    public static T FindInParents<T>(GameObject go) where T : Component { return FindInParents<T>(go != null ? go.transform : null); }

    public static T FindInParents<T>(Transform trans) where T : Component
    {
        for (Transform t = trans; t != null; t = t.parent)
        {
            T c = t.GetComponent<T>();
            if (c != null) return c;
        }
        return null;
    }

    /// <summary>The enabled camera that sees that layer.</summary>
    public static Camera FindCameraForLayer(int layer)
    {
        foreach (Camera c in Object.FindObjectsOfType<Camera>())
            if (c.enabled && (c.cullingMask & (1 << layer)) != 0) return c;
        return null;
    }

    /// <summary>Gives a widget object a box collider the size of its widget.</summary>
    public static void AddWidgetCollider(GameObject go)
    {
        BoxCollider box = go.GetComponent<BoxCollider>();
        if (box == null) box = go.AddComponent<BoxCollider>();
        UIWidget w = go.GetComponent<UIWidget>();
        if (w == null) return;
        Vector3[] c = w.localCorners;
        box.center = (c[0] + c[2]) * 0.5f;
        box.size = new Vector3(w.width, w.height, 0f);
    }
}
