// The Player's typed commands: what a user does at the window (click, type, press keys, move the mouse, wait) and
// what the user sees (show). Objects are named by their path from a scene root, or by the end of it when that is
// unique among the objects shown ("LoginBth" or "LoginView/LoginBth"), or by the text shown on them ("@返回",
// "@返回[2]" for the second of several):
// siblings of one name are told apart by their place among them ("Slider_Item[2]"), as show prints them;
// a click on a text goes to the clickable object under it. A path with spaces is quoted.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Player
{
    public static class Commands
    {
        public const string Help =
            "commands: click <path> [dx dy] | press <path> down|up | drag <path> dx dy [steps] | type <path> <text> |\n" +
            "          key <KeyCode> [seconds] | mouse x y [down|up] | wait <seconds> | show [path] | games | quit";

        /// <summary>Runs one command line and returns what it prints (the log goes out on its own).</summary>
        public static string Run(string line)
        {
            List<string> a = Split(line);
            if (a.Count == 0 || a[0].StartsWith("#")) return string.Empty;
            try
            {
                switch (a[0])
                {
                    case "click":
                        {
                            GameObject go = Touchable(a[1]);
                            UICamera.PointAt(go, a.Count > 3 ? new Vector2(F(a[2]), F(a[3])) : Vector2.zero);
                            UICamera.Click(go);
                            Engine.Frame();
                            return string.Empty;
                        }
                    case "press":
                        UICamera.Press(Touchable(a[1]), a[2] == "down");
                        Engine.Frame();
                        return string.Empty;
                    case "drag":
                        {
                            GameObject go = Touchable(a[1]);
                            UICamera.PointAt(go, Vector2.zero);
                            UICamera.Drag(go, new Vector2(F(a[2]), F(a[3])), a.Count > 4 ? int.Parse(a[4]) : 5);
                            Engine.Frame();
                            return string.Empty;
                        }
                    case "type":
                        {
                            GameObject go = Find(a[1]);
                            UIInput input = NGUITools.FindInParents<UIInput>(go);
                            if (input == null) return "can't type into " + a[1] + ": not an input";
                            input.value = string.Join(" ", a.Skip(2));
                            Engine.Frame();
                            return string.Empty;
                        }
                    case "key":
                        {
                            KeyCode k = (KeyCode)Enum.Parse(typeof(KeyCode), a[1], true);
                            if (a.Count > 2)
                            {
                                Input.SetKey(k, true);
                                Engine.Run(F(a[2]));
                                Input.SetKey(k, false);
                            }
                            else Input.PressKey(k);
                            Engine.Frame();
                            return string.Empty;
                        }
                    case "mouse":
                        // Unity's Input.mousePosition is read-only and Input has no SetKey or
                        // PressKey. This stub's Input can be driven this way.
                        Input.mousePosition = new Vector3(F(a[1]), F(a[2]), 0f);
                        if (a.Count > 3) Input.SetMouseButton(0, a[3] == "down");
                        Engine.Frame();
                        return string.Empty;
                    case "wait":
                        Engine.Run(F(a[1]));
                        return string.Empty;
                    case "show":
                        return Show(a.Count > 1 ? Find(a[1]) : null);
                    case "games":
                        // GameView has no entry in the program's menus: this opens it, as SceneManage opens a view
                        if (!Globe.Constans.isloged) return "games: sign in first";
                        SceneManage.instance().SetMainView(Globe.SceneType.GameView);
                        Engine.Frame();
                        return string.Empty;
                    case "quit":
                        Application.Quit();
                        return string.Empty;
                    default:
                        return "unknown command: " + a[0] + "\n" + Help;
                }
            }
            catch (ArgumentOutOfRangeException) { return "missing argument\n" + Help; }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidOperationException) { return e.Message; }
        }

        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        static List<string> Split(string line)
        {
            List<string> parts = new List<string>();
            StringBuilder cur = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line.Trim())
            {
                if (c == '"') { quoted = !quoted; any = true; continue; }
                if (c == ' ' && !quoted)
                {
                    if (any) parts.Add(cur.ToString());
                    cur.Clear();
                    any = false;
                    continue;
                }
                cur.Append(c);
                any = true;
            }
            if (any) parts.Add(cur.ToString());
            return parts;
        }

        static bool Shown(GameObject g) { return g.activeInHierarchy && !UICamera.IsClipped(g); }

        /// <summary>The object's path from its scene root; a name that several siblings share gets its place
        /// among them, 1 first: "grid/Slider_Item[2]/Slider".</summary>
        public static string PathOf(GameObject go)
        {
            string p = null;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                string seg = t.name;
                IEnumerable<Transform> siblings = t.parent != null ? t.parent.Cast<Transform>() : Engine.Roots.Select(r => r.transform);
                List<Transform> same = siblings.Where(x => x.name == t.name).ToList();
                if (same.Count > 1) seg += "[" + (same.IndexOf(t) + 1) + "]";
                p = p == null ? seg : seg + "/" + p;
            }
            return p;
        }

        static IEnumerable<GameObject> All(GameObject go)
        {
            yield return go;
            foreach (Transform c in go.transform)
                foreach (GameObject x in All(c.gameObject)) yield return x;
        }

        /// <summary>The shown object at that path, or whose path ends with it, or (@text) that shows that text.</summary>
        public static GameObject Find(string path)
        {
            List<GameObject> shown = Engine.Roots.SelectMany(All).Where(Shown).ToList();
            List<GameObject> hits;
            if (path.StartsWith("@"))
            {
                // "@text[n]": the n-th object showing that text
                int n = 0, open = path.LastIndexOf('[');
                string text = path.Substring(1);
                if (path.EndsWith("]") && open > 0 && int.TryParse(path.Substring(open + 1, path.Length - open - 2), out n))
                    text = path.Substring(1, open - 1);
                hits = shown.Where(g => g.GetComponent<UILabel>() != null && g.GetComponent<UILabel>().text == text).ToList();
                if (n > 0 && n <= hits.Count) hits = new List<GameObject> { hits[n - 1] };
            }
            else
            {
                hits = shown.Where(g => PathOf(g) == path).ToList();
                if (hits.Count == 0) hits = shown.Where(g => PathOf(g).EndsWith("/" + path)).ToList();
            }
            if (hits.Count == 0) throw new InvalidOperationException("nothing shown at " + path);
            if (hits.Count > 1) throw new InvalidOperationException(path + " is ambiguous: " + string.Join(", ", hits.Select(PathOf)));
            return hits[0];
        }

        static GameObject Touchable(string path)
        {
            GameObject go = Find(path);
            if (path.StartsWith("@"))
                while (UICamera.CannotTouch(go) != null && go.transform.parent != null) go = go.transform.parent.gameObject;
            string why = UICamera.CannotTouch(go);
            if (why != null) throw new InvalidOperationException("can't touch " + path + ": " + why);
            return go;
        }

        /// <summary>What the window shows: each shown object that holds text, a value or takes clicks.</summary>
        public static string Show(GameObject top)
        {
            StringBuilder sb = new StringBuilder();
            IEnumerable<GameObject> objs = top != null ? All(top) : Engine.Roots.SelectMany(All);
            foreach (GameObject g in objs)
            {
                if (!Shown(g)) continue;
                string what = Describe(g);
                if (what.Length > 0) sb.AppendLine(PathOf(g) + " " + what);
            }
            return sb.ToString().TrimEnd();
        }

        static string Describe(GameObject g)
        {
            List<string> parts = new List<string>();
            UILabel label = g.GetComponent<UILabel>();
            if (label != null && label.enabled && label.text.Length > 0) parts.Add("\"" + label.text.Replace("\n", "\\n") + "\"");
            UISprite sprite = g.GetComponent<UISprite>();
            if (sprite != null && sprite.spriteName.Length > 0)
                parts.Add("sprite=" + sprite.spriteName + (g.transform.localEulerAngles.z != 0f ? " rotation=" + Mathf.RoundToInt(g.transform.localEulerAngles.z) : ""));
            UIInput input = g.GetComponent<UIInput>();
            if (input != null) parts.Add("input=\"" + (input.inputType == UIInput.InputType.Password ? new string('*', input.value.Length) : input.value) + "\"");
            UISlider slider = g.GetComponent<UISlider>();
            if (slider != null) parts.Add("slider=" + slider.value.ToString("0.00", CultureInfo.InvariantCulture));
            UIPopupList popup = g.GetComponent<UIPopupList>();
            if (popup != null) parts.Add("popup=" + popup.value);
            UIToggle toggle = g.GetComponent<UIToggle>();
            if (toggle != null) parts.Add("toggle=" + (toggle.value ? "on" : "off"));
            if (UICamera.CannotTouch(g) == null) parts.Add("[clickable]");
            return string.Join(" ", parts);
        }
    }
}
