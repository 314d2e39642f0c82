// Stand-in for Unity's prefab assets: builds a prefab from its layout file, src/Assets/Prefabs/<Pool>/<Name>.txt
// (a prefab of the Resources folder, for Resources.Load: src/Assets/Resources/<path>.txt).
//
// Format, one object a line, children indented two spaces under their parent; the first line is the root:
//
//     # a comment
//     Name : Component field=value field=value Component ...
//       Child Name! : UILabel text="two words" fontSize=20
//
// - The object's name runs up to " : " (names may hold spaces); a name ending in "!" is an inactive object.
// - After " : " come the components to add, by class name (a namespace may be given: RalneNex.X); each is
//   followed by the values of its fields or properties: numbers, true/false, enum member names, text (quoted when
//   it holds spaces), vectors and colours as comma lists ("1,0.5,0" / "r,g,b,a"), or a reference to an object
//   of the same prefab by its path from the root: @path/to/object (the GameObject), @path/to/object:Type
//   (that component), @ alone (the root); a Material field names its material asset.
// - A bare key=value right after the " : " (before any component) sets the Transform: localPosition=x,y,z.
// The prefab is kept out of the scene: it is never awoken or updated, only copied by Instantiate.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace PathologicalGames
{
    public static class PrefabLoader
    {
        public static string Folder { get { return Path.Combine(Application.dataPath, "Prefabs"); } }

        public static GameObject Load(string pool, string name)
        {
            string file = Path.Combine(Folder, pool, name + ".txt");
            if (!File.Exists(file)) throw new KeyNotFoundException("PoolManager: no prefab '" + name + "' in pool '" + pool + "' (" + file + ")");
            return Build(File.ReadAllLines(file), file);
        }

        /// <summary>A prefab of Unity's Resources folder, for Resources.Load: built from its layout file
        /// src/Assets/Resources/<path>.txt, or null when there is none.</summary>
        public static GameObject LoadResource(string path)
        {
            string file = Path.Combine(Application.dataPath, "Resources", path + ".txt");
            return File.Exists(file) ? Build(File.ReadAllLines(file), file) : null;
        }

        class Pending { public object target; public string key, value; }

        static GameObject Build(string[] lines, string file)
        {
            List<Transform> stack = new List<Transform>();
            List<Pending> values = new List<Pending>();
            GameObject root = null;
            for (int n = 0; n < lines.Length; n++)
            {
                string raw = lines[n];
                if (raw.Trim().Length == 0 || raw.TrimStart().StartsWith("#")) continue;
                int indent = (raw.Length - raw.TrimStart(' ').Length) / 2;
                string line = raw.Trim();
                int colon = line.IndexOf(" : ", StringComparison.Ordinal);
                string objName = colon >= 0 ? line.Substring(0, colon) : line;
                bool inactive = objName.EndsWith("!");
                if (inactive) objName = objName.Substring(0, objName.Length - 1);

                GameObject go = new GameObject(objName);
                if (root == null)
                {
                    root = go;
                    Engine.MakeAsset(go);
                }
                else
                {
                    if (indent < 1 || indent > stack.Count) throw new FormatException(file + ":" + (n + 1) + ": bad indentation");
                    go.transform.SetParent(stack[indent - 1], false);
                }
                if (stack.Count > indent) stack.RemoveRange(indent, stack.Count - indent);
                stack.Add(go.transform);
                if (inactive) go.SetActive(false);

                object target = go.transform;
                if (colon < 0) continue;
                foreach (string tok in Tokens(line.Substring(colon + 3)))
                {
                    int eq = tok.IndexOf('=');
                    if (eq > 0) { values.Add(new Pending { target = target, key = tok.Substring(0, eq), value = Unquote(tok.Substring(eq + 1)) }); continue; }
                    Type t = FindType(tok);
                    if (t == null) throw new FormatException(file + ":" + (n + 1) + ": no component class '" + tok + "'");
                    target = go.GetComponent(t) ?? go.AddComponent(t);
                }
            }
            // values last, so that references may point at any object of the prefab
            foreach (Pending p in values) Set(p.target, p.key, p.value, root, file);
            return root;
        }

        static IEnumerable<string> Tokens(string s)
        {
            int i = 0;
            while (i < s.Length)
            {
                while (i < s.Length && s[i] == ' ') i++;
                int start = i;
                bool quoted = false;
                while (i < s.Length && (quoted || s[i] != ' '))
                {
                    if (s[i] == '"') quoted = !quoted;
                    i++;
                }
                if (i > start) yield return s.Substring(start, i - start);
            }
        }

        static string Unquote(string v)
        {
            return v.Length >= 2 && v[0] == '"' && v[v.Length - 1] == '"' ? v.Substring(1, v.Length - 2).Replace("\\n", "\n") : v;
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public static Type FindType(string name)
        {
            Type t;
            if (types.TryGetValue(name, out t)) return t;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
                t = all.FirstOrDefault(x => (x.FullName == name || x.Name == name) && typeof(Component).IsAssignableFrom(x));
                if (t != null) break;
            }
            types[name] = t;
            return t;
        }

        static void Set(object target, string key, string value, GameObject root, string file)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(key, flags | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, Parse(f.FieldType, value, root)); return; }
                PropertyInfo p = t.GetProperty(key, flags | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite) { p.SetValue(target, Parse(p.PropertyType, value, root)); return; }
            }
            throw new FormatException(file + ": " + target.GetType().Name + " has no field '" + key + "'");
        }

        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        static object Parse(Type type, string v, GameObject root)
        {
            if (v.StartsWith("@"))
            {
                string path = v.Substring(1);
                string comp = null;
                int c = path.IndexOf(':');
                if (c >= 0) { comp = path.Substring(c + 1); path = path.Substring(0, c); }
                Transform t = path.Length == 0 ? root.transform : root.transform.Find(path);
                if (t == null) throw new FormatException("no object '" + path + "' in prefab " + root.name);
                if (comp != null) return t.gameObject.GetComponent(FindType(comp));
                if (type == typeof(Transform)) return t;
                if (typeof(Component).IsAssignableFrom(type)) return t.gameObject.GetComponent(type);
                return t.gameObject;
            }
            if (type == typeof(string)) return v;
            if (type == typeof(int)) return int.Parse(v, CultureInfo.InvariantCulture);
            if (type == typeof(float)) return F(v);
            if (type == typeof(bool)) return bool.Parse(v);
            if (type.IsEnum) return Enum.Parse(type, v);
            if (type == typeof(Material)) return new Material { name = v };
            float[] n = v.Split(',').Select(F).ToArray();
            if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
            if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0f);
            if (type == typeof(Vector4)) return new Vector4(n[0], n[1], n[2], n[3]);
            if (type == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
            throw new FormatException("can't read a " + type.Name + " from '" + v + "'");
        }
    }
}
