// Stands in for Unity's prefabs and Resources.Load: a prefab is a layout text file
// (Resources/<path>.txt, one line per GameObject), a texture is Resources/<path>.png.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// Only a .txt layout or a .png texture in the Resources folder beside the executable is
        /// found here, so any other kind of asset gives null, whereas Unity's Resources.Load
        /// returns any asset kind stored in a Resources folder.
        /// </summary>
        public static Object Load(string path)
        {
            lock (loaded)
            {
                if (loaded.TryGetValue(path, out Object o)) return o;
                string file = Path.Combine(Root, path);
                string name = Path.GetFileName(path);
                if (File.Exists(file + ".txt"))
                    o = LayoutLoader.FromText(name, File.ReadAllText(file + ".txt"));
                else if (File.Exists(file + ".png"))
                {
                    var texture = new Texture2D(2, 2) { name = name };
                    texture.LoadImage(File.ReadAllBytes(file + ".png"));
                    o = texture;
                }
                return o == null ? null : loaded[path] = o;
            }
        }
    }

    public static class LayoutLoader
    {
        // Parses a layout and builds it as a prefab asset (no Awake, not in the scene).
        public static GameObject FromText(string name, string text) => new Layout(name, text).Build(name, true);
    }

    internal sealed class Layout
    {
        sealed class Line
        {
            public string path;
            public bool inactive;
            public List<(string type, List<(string field, string value)> fields)> components = new List<(string, List<(string, string)>)>();
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        readonly string source;
        readonly List<Line> lines = new List<Line>();

        public Layout(string source, string text)
        {
            this.source = source;
            foreach (string raw in text.Split('\n'))
            {
                string s = raw.Trim();
                if (s.Length == 0) continue;
                var line = new Line();
                int i;
                if (s[0] == '"')
                {
                    i = s.IndexOf('"', 1);
                    line.path = s.Substring(1, i - 1);
                    i++;
                }
                else
                {
                    i = s.IndexOf(' ');
                    if (i < 0) i = s.Length;
                    line.path = s.Substring(0, i);
                }
                string rest = s.Substring(i).Trim();
                if (rest == "-" || rest.StartsWith("- "))
                {
                    line.inactive = true;
                    rest = rest.Substring(1).Trim();
                }
                for (int p = 0; p < rest.Length;)
                {
                    if (rest[p] == ' ') { p++; continue; }
                    int end = p;
                    while (end < rest.Length && rest[end] != ' ' && rest[end] != '(') end++;
                    var fields = new List<(string, string)>();
                    string type = rest.Substring(p, end - p);
                    if (end < rest.Length && rest[end] == '(')
                    {
                        int close = rest.IndexOf(')', end);
                        foreach (string pair in rest.Substring(end + 1, close - end - 1).Split(','))
                        {
                            int eq = pair.IndexOf('=');
                            fields.Add((pair.Substring(0, eq).Trim(), pair.Substring(eq + 1).Trim()));
                        }
                        end = close + 1;
                    }
                    line.components.Add((type, fields));
                    p = end;
                }
                lines.Add(line);
            }
            if (lines.Count == 0 || lines[0].path != ".") throw new FormatException("layout " + source + ": first line must be the root '.'");
        }

        public GameObject Build(string rootName, bool asset)
        {
            var objects = new Dictionary<string, GameObject>();
            var made = new List<Component>();
            foreach (Line line in lines)
            {
                int slash = line.path.LastIndexOf('/');
                var go = new GameObject(line.path == "." ? rootName : line.path.Substring(slash + 1), true) { active = !line.inactive };
                if (line.path != ".")
                {
                    string parent = slash < 0 ? "." : line.path.Substring(0, slash);
                    if (!objects.TryGetValue(parent, out GameObject p)) throw new FormatException("layout " + source + ": no parent for " + line.path);
                    go.transform.parentT = p.transform;
                    p.transform.children.Add(go.transform);
                }
                objects[line.path] = go;
                foreach (var (type, _) in line.components)
                    made.Add(type == "RectTransform" || type == "Transform" ? go.transform : go.AddComponent(Resolve(type)));
            }
            int n = 0;
            foreach (Line line in lines)
                foreach (var (_, fields) in line.components)
                {
                    Component c = made[n++];
                    foreach (var (field, value) in fields) Set(c, field, value, objects);
                }
            GameObject root = objects["."];
            root.layout = this;
            if (!asset)
                foreach (GameObject go in objects.Values) { go.asset = false; GameObject.scene.Add(go); }
            return root;
        }

        Type Resolve(string name)
        {
            lock (types)
            {
                if (types.TryGetValue(name, out Type t)) return t;
                Assembly engine = typeof(GameObject).Assembly;
                t = engine.GetType("UnityEngine." + name) ?? engine.GetType("UnityEngine.UI." + name);
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    t ??= a.GetType(name);
                if (t == null || !typeof(Component).IsAssignableFrom(t)) throw new FormatException("layout " + source + ": unknown component " + name);
                return types[name] = t;
            }
        }

        void Set(Component c, string field, string value, Dictionary<string, GameObject> objects)
        {
            for (Type t = c.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                FieldInfo f = t.GetField(field, flags);
                if (f != null) { f.SetValue(c, Convert(value, f.FieldType, objects)); return; }
                PropertyInfo p = t.GetProperty(field, flags);
                if (p != null && p.CanWrite) { p.SetValue(c, Convert(value, p.PropertyType, objects)); return; }
            }
            throw new FormatException("layout " + source + ": " + c.GetType().Name + " has no field " + field);
        }

        object Convert(string v, Type type, Dictionary<string, GameObject> objects)
        {
            var inv = CultureInfo.InvariantCulture;
            if (type == typeof(string)) return v;
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object o = objects.TryGetValue(v, out GameObject go) ? go : Resources.Load(v);
                if (o is GameObject g && type != typeof(GameObject) && type != typeof(Object))
                    o = g.GetComponent(type);
                if (o == null) throw new FormatException("layout " + source + ": no " + type.Name + " for " + v);
                return o;
            }
            if (type == typeof(int)) return int.Parse(v, inv);
            if (type == typeof(float)) return float.Parse(v, inv);
            if (type == typeof(bool)) return bool.Parse(v);
            if (type.IsEnum) return Enum.Parse(type, v);
            if (type == typeof(Vector2))
            {
                string[] xy = v.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                return new Vector2(float.Parse(xy[0], inv), float.Parse(xy[1], inv));
            }
            if (type == typeof(List<Dropdown.OptionData>)) return v.Split('|').Select(s => new Dropdown.OptionData(s)).ToList();
            throw new FormatException("layout " + source + ": cannot set a " + type.Name + " from " + v);
        }
    }
}
