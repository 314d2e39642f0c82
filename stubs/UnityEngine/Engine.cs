// Stand-in for the Unity player loop. Not a Unity type: this is how the Player (stubs/Player) and the tests drive
// the stand-in. It keeps the scene's root objects and runs frames as Unity does: Awake/OnEnable when a component is
// added to (or its object becomes) active, Start before the first Update, Update, coroutines, LateUpdate,
// end-of-frame coroutines, then destruction at the end of the frame. Time is simulated: each frame advances
// Time.time by the fixed Time.deltaTime. An exception thrown from a script is logged and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static string sceneToLoad;

        /// <summary>Builds the root objects of a scene by name; the Player sets it. Returns false for an unknown scene.</summary>
        public static Func<string, bool> SceneBuilder;

        /// <summary>Set by Application.Quit; the Player stops running frames.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Empties the scene and resets time, input and the log: a fresh start for a test or a run.</summary>
        public static void Reset()
        {
            foreach (GameObject go in roots.ToArray()) DestroyNow(go);
            roots.Clear();
            kept.Clear();
            toDestroy.Clear();
            coroutines.Clear();
            sceneToLoad = null;
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Debug.Reset();
        }

        public static IEnumerable<GameObject> Roots { get { return roots.ToArray(); } }

        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }
        internal static int RootIndex(GameObject go) { return roots.IndexOf(go); }

        /// <summary>Takes a freshly built object tree out of the scene: a prefab asset, never awoken or updated.</summary>
        public static void MakeAsset(GameObject go)
        {
            roots.Remove(go);
            go.m_IsAsset = true;
        }

        internal static void KeepOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            kept.Add(go);
        }

        internal static void RequestScene(string name) { sceneToLoad = name; }

        // ---------------------------------------------------------------- lifecycle

        static void Walk(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform c in go.transform.m_Children.ToArray()) Walk(c.gameObject, list);
        }

        internal static void ActiveChanged(GameObject go, bool before)
        {
            List<GameObject> tree = new List<GameObject>();
            Walk(go, tree);
            bool now = go.activeInHierarchy;
            if (now == before) return;
            foreach (GameObject g in tree)
            {
                if (!ActiveBelow(g, go) || (now && !g.activeInHierarchy)) continue;
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c.m_Destroyed || g.activeInHierarchy != now) continue;
                    if (now) Activate(c);
                    else if (c is Behaviour && ((Behaviour)c).enabled && c.m_Awoken) Message(c, "OnDisable");
                }
                if (!now) coroutines.RemoveAll(r => r.owner != null && r.owner.gameObject == g);
            }
        }

        /// <summary>Whether g and its parents up to (not counting) top are active themselves.</summary>
        static bool ActiveBelow(GameObject g, GameObject top)
        {
            for (GameObject x = g; x != top; x = x.transform.m_Parent.gameObject)
                if (!x.m_Active) return false;
            return true;
        }

        internal static void Activate(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Message(c, "Awake");
            }
            if (!c.m_Destroyed && c is Behaviour && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy) Message(c, "OnEnable");
        }

        internal static MethodInfo FindMessage(Type type, string name, object arg)
        {
            string key = type.FullName + "." + name;
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
                methods[key] = m;
            }
            return m;
        }

        internal static void Message(Component c, string name)
        {
            if (!(c is MonoBehaviour)) return;
            MethodInfo m = FindMessage(c.GetType(), name, null);
            if (m == null || m.GetParameters().Length != 0) return;
            object r = Call(c, m, null);
            IEnumerator routine = r as IEnumerator;
            if (routine != null) StartCoroutine((MonoBehaviour)c, routine);
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static void Run(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---------------------------------------------------------------- frames

        static List<MonoBehaviour> Behaviours()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject r in roots.ToArray()) Walk(r, all);
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject g in all)
                if (g.activeInHierarchy)
                    foreach (Component c in g.m_Components)
                        if (c is MonoBehaviour && !c.m_Destroyed) list.Add((MonoBehaviour)c);
            return list;
        }

        static bool Live(MonoBehaviour b) { return !b.m_Destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            List<MonoBehaviour> list = Behaviours();
            foreach (MonoBehaviour b in list)
                if (!b.m_Started && Live(b)) { b.m_Started = true; Message(b, "Start"); }
            foreach (MonoBehaviour b in list)
                if (b.m_Started && Live(b)) { Message(b, "FixedUpdate"); Message(b, "Update"); }
            StepCoroutines(false);
            foreach (MonoBehaviour b in list)
                if (b.m_Started && Live(b)) Message(b, "LateUpdate");
            StepCoroutines(true);
            foreach (Object o in toDestroy.ToArray()) DestroyNow(o);
            toDestroy.Clear();
            if (sceneToLoad != null) LoadScene();
            Input.EndFrame();
            Time.Advance();
        }

        /// <summary>Runs frames for that many simulated seconds (or until the program quits).</summary>
        public static void Run(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end - 1e-4f && !QuitRequested) Frame();
        }

        static void LoadScene()
        {
            string name = sceneToLoad;
            sceneToLoad = null;
            foreach (GameObject go in roots.ToArray())
                if (!kept.Contains(go)) DestroyNow(go);
            if (SceneBuilder == null || !SceneBuilder(name))
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner };
            if (routine == null) { co.done = true; return co; }
            co.stack.Push(routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            Advance(co);
            if (!co.done) coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines) if (c.owner == owner) c.done = true;
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.waiting;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= co.resumeAt - 1e-4f;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
            return true;
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.owner.m_Destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (Ready(co, endOfFrame)) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0 && !co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!more) { co.stack.Pop(); co.waiting = null; continue; }
                object y = top.Current;
                if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
                co.waiting = y;
                if (y is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
                if (y is Coroutine && ((Coroutine)y).done) continue;
                return;
            }
            co.done = true;
        }

        // ---------------------------------------------------------------- destroy, clone, find

        internal static void Destroy(Object obj)
        {
            if (Object.Alive(obj) && !toDestroy.Contains(obj)) toDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy)
                {
                    go.m_Active = false;
                    ActiveChanged(go, true);
                }
                List<GameObject> tree = new List<GameObject>();
                Walk(go, tree);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (c.m_Awoken) Message(c, "OnDestroy");
                        c.m_Destroyed = true;
                    }
                    g.m_Destroyed = true;
                }
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                roots.Remove(go);
                kept.Remove(go);
                coroutines.RemoveAll(r => r.owner.m_Destroyed);
                return;
            }
            Component comp = obj as Component;
            // Destroying a Transform here destroys its whole GameObject at once. Unity refuses to
            // destroy a Transform and logs an error instead.
            if (comp is Transform) { DestroyNow(comp.gameObject); return; }
            if (comp != null)
            {
                if (comp is Behaviour && ((Behaviour)comp).enabled && comp.gameObject.activeInHierarchy && comp.m_Awoken) Message(comp, "OnDisable");
                if (comp.m_Awoken) Message(comp, "OnDestroy");
                comp.m_Destroyed = true;
                comp.gameObject.m_Components.Remove(comp);
                coroutines.RemoveAll(r => r.owner == comp);
                return;
            }
            obj.m_Destroyed = true;
        }

        internal static List<T> FindAll<T>() where T : Object
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject r in roots.ToArray()) Walk(r, all);
            List<T> list = new List<T>();
            foreach (GameObject g in all)
            {
                if (!g.activeInHierarchy) continue;
                if (g is T) list.Add((T)(Object)g);
                foreach (Component c in g.m_Components)
                    if (c is T && !c.m_Destroyed) list.Add((T)(Object)c);
            }
            return list;
        }

        internal static Object Clone(Object original, Transform parent, bool worldStays)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject copy = CopyTree(src, map);
            foreach (KeyValuePair<object, object> p in map.ToArray())
                if (p.Key is Component && !(p.Key is Transform)) CopyFields(p.Key, p.Value, map);
            copy.name = src.name + "(Clone)";
            RemoveRoot(copy);
            if (parent != null)
            {
                copy.transform.m_Parent = parent;
                parent.m_Children.Add(copy.transform);
            }
            else AddRoot(copy);
            if (copy.activeInHierarchy)
            {
                List<GameObject> tree = new List<GameObject>();
                Walk(copy, tree);
                foreach (GameObject g in tree)
                    if (g.activeInHierarchy)
                        foreach (Component c in g.m_Components.ToArray()) if (!c.m_Destroyed) Activate(c);
            }
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.name);
            RemoveRoot(go);
            go.m_IsAsset = false;
            go.m_Active = src.m_Active;
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_GameObject = go;
                go.m_Components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.m_Children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cc.transform);
            }
            return go;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (; t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (f.FieldType.IsArray && f.FieldType.GetArrayRank() > 1) continue; // Unity does not serialize these
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
                }
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (t.IsArray)
            {
                Array a = (Array)v, b = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) b.SetValue(CopyValue(a.GetValue(i), map), i);
                return b;
            }
            if (v is IList && t.IsGenericType)
            {
                IList b = (IList)Activator.CreateInstance(t);
                foreach (object o in (IList)v) b.Add(CopyValue(o, map));
                return b;
            }
            // Every struct is copied by value here, even without [Serializable]. Unity serializes
            // only [Serializable] structs and its built-in ones, so a clone in Unity keeps the
            // default value of any other struct field.
            if (t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false))
            {
                object n = t.IsValueType ? v : Activator.CreateInstance(t, true);
                if (!t.IsValueType) CopyFields(v, n, map);
                return n;
            }
            // Any other value, such as a Dictionary or a class without [Serializable], is handed
            // on as the same reference, so the clone and the original share it. Unity does not
            // serialize such fields, so the clone gets whatever value its own constructor or field
            // initializer gives.
            return v;
        }
    }
}
