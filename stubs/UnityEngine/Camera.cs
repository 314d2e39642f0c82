// Stand-in for Unity's Camera, colliders and ray casts against box colliders. An orthographic camera maps its pixels to world units around its
// position (orthographicSize = half its height in world units). Render does not rebuild Unity's renderer: it
// fills the target with the background colour and lets each shown IPaint component on the camera's layers paint
// itself, lowest PaintOrder first.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>Not a Unity type: what Camera.Render draws (Unity renders meshes; here a component paints itself).</summary>
    public interface IPaint
    {
        int PaintOrder { get; }
        void Paint(Camera cam, RenderTexture target);
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 1f;
        public int cullingMask = -1;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = Color.black;
        public bool allowHDR;
        public bool allowMSAA;
        public RenderTexture targetTexture;
        public float aspect;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        int PixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        int PixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        float Scale { get { return orthographicSize * 2f / PixelHeight; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - PixelWidth * 0.5f) * Scale, c.y + (p.y - PixelHeight * 0.5f) * Scale, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / Scale + PixelWidth * 0.5f, (p.y - c.y) / Scale + PixelHeight * 0.5f, p.z - c.z);
        }

        /// <summary>The ray from a screen point into the scene, along the camera's view (orthographic).</summary>
        public Ray ScreenPointToRay(Vector3 p)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.rotation * new Vector3(0, 0, 1));
        }

        public void Render()
        {
            if (targetTexture == null) return;
            targetTexture.Fill(backgroundColor);
            List<IPaint> list = new List<IPaint>();
            foreach (Component c in Engine.FindAll<Component>())
                if (c is IPaint && (cullingMask & (1 << c.gameObject.layer)) != 0) list.Add((IPaint)c);
            list.Sort((a, b) => a.PaintOrder.CompareTo(b.PaintOrder));
            foreach (IPaint p in list) p.Paint(this, targetTexture);
        }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public static class Physics
    {
        /// <summary>The nearest enabled box collider of an active object that the ray passes through (boxes are taken
        /// unrotated, as the UI's are).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            float best = float.MaxValue;
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled || !box.gameObject.activeInHierarchy) continue;
                Vector3 c = box.transform.TransformPoint(box.center), half = Vector3.Scale(box.size, box.transform.lossyScale) / 2f;
                float along = ray.direction.z != 0f ? (c.z - ray.origin.z) / ray.direction.z : 0f;
                Vector3 p = ray.origin + ray.direction * along;
                if (along < 0f || along >= best || Mathf.Abs(p.x - c.x) > Mathf.Abs(half.x) || Mathf.Abs(p.y - c.y) > Mathf.Abs(half.y)) continue;
                best = along;
                hit.point = p;
                hit.collider = box;
            }
            return hit.collider != null;
        }
    }
}
