// Stand-in for the Unity engine's serialization and asset loading. Resources.Load of a prefab path
// builds the GameObject tree from the view file that ships with the client at that path under
// Resources.AssetRoot: its first line names the root component, then one line per entry,
// "Name Type", in order; lines indented under an entry belong to it. An entry's object is put in the
// parent's ReferenceMap list when the parent component has one, else in the parent's field of that
// name, and a GameObject entry with no such field is a plain child. Lines under a GameObject or
// Transform entry are its children in the tree and belong to that entry's own parent when it is a
// collector, else they are plain children. "name=value" pairs after the type set the entry's
// properties (a Vector2 as "x,y"), "+Type" adds a further component to the entry's (or the root's)
// object, "@Name" places the entry's object under the object of that name built before it (the entry
// stays where its line puts it in the ReferenceMap), "inactive" builds it inactive, "plain" keeps
// it out of every list and field, and "hides=Name" gives a button the prefab's listener that hides the
// object of that name built before it. Art is blank: a sprite, texture or atlas path gives an empty object
// named after the path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    /// <summary>A prefab's onClick listener that hides an object of the view (the "hides=Name" token).</summary>
    internal class HideOnClick : MonoBehaviour
    {
        public GameObject m_Target;

        private void Awake() => GetComponent<UI.Button>().onClick.AddListener(() => m_Target.SetActive(false));
    }

    internal static class Serialization
    {
        private static readonly HashSet<Type> s_EngineBases = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform)
        };

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && !s_EngineBases.Contains(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        /// <summary>Copies the fields that Unity would serialize, pointing references inside the tree at their clones.</summary>
        internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                object value = f.GetValue(from);
                Type ft = f.FieldType;
                if (ft.IsPrimitive || ft.IsEnum || ft == typeof(string) || ft.IsValueType) f.SetValue(to, value);
                else if (value is Object o) f.SetValue(to, Remap(o, map));
                else if (value is Array array && typeof(Object).IsAssignableFrom(ft.GetElementType()))
                {
                    Array copy = Array.CreateInstance(ft.GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(Remap((Object)array.GetValue(i), map), i);
                    f.SetValue(to, copy);
                }
                else if (value is IList list && ft.IsGenericType && typeof(Object).IsAssignableFrom(ft.GetGenericArguments()[0]))
                {
                    var copy = (IList)Activator.CreateInstance(ft);
                    foreach (Object item in list) copy.Add(Remap(item, map));
                    f.SetValue(to, copy);
                }
            }
        }

        private static Object Remap(Object o, Dictionary<Object, Object> map)
        {
            return !ReferenceEquals(o, null) && map.TryGetValue(o, out Object clone) ? clone : o;
        }

        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        internal static Type FindType(string name)
        {
            lock (s_Types)
            {
                if (s_Types.TryGetValue(name, out Type found)) return found;
                var candidates = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                    .Where(t => (t.FullName == name || t.Name == name) && (typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject)))
                    .OrderBy(t => t.FullName == name ? 0 : 1).ToList();
                if (candidates.Count == 0) throw new InvalidOperationException("view: no component type " + name);
                return s_Types[name] = candidates[0];
            }
        }

        internal static GameObject BuildView(string file)
        {
            string[] lines = File.ReadAllLines(file).Where(l => l.Trim().Length > 0 && !l.TrimStart().StartsWith("#")).ToArray();
            var root = new GameObject(Path.GetFileNameWithoutExtension(file), typeof(RectTransform));
            string[] head = lines[0].Trim().Split(' ');
            Component rootComponent = Attach(root, FindType(head[0]));
            foreach (string extra in head.Skip(1)) Attach(root, FindType(extra.Substring(1)));
            var parents = new Stack<(int indent, object owner, GameObject go)>();
            parents.Push((-1, rootComponent, root));
            for (int i = 1; i < lines.Length; i++)
            {
                int indent = lines[i].Length - lines[i].TrimStart().Length;
                string[] parts = lines[i].Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                while (parents.Peek().indent >= indent) parents.Pop();
                var parent = parents.Peek();
                var go = new GameObject(parts[0], typeof(RectTransform));
                go.transform.SetParent(parent.go.transform, false);
                Type type = FindType(parts[1]);
                Object entry;
                if (type == typeof(GameObject)) entry = go;
                else if (typeof(Transform).IsAssignableFrom(type)) entry = go.transform;
                else entry = Attach(go, type);
                if (!parts.Contains("plain")) Assign(parent.owner, parts[0], entry);
                for (int k = 2; k < parts.Length; k++)
                {
                    if (parts[k][0] == '+') Attach(go, FindType(parts[k].Substring(1)));
                    else if (parts[k][0] == '@') go.transform.SetParent(root.SelfAndDescendants().Last(g => g.name == parts[k].Substring(1)).transform, false);
                    else if (parts[k] == "inactive") go.SetActive(false);
                    else if (parts[k] == "plain") continue;
                    else if (parts[k].StartsWith("hides=")) ((HideOnClick)Attach(go, typeof(HideOnClick))).m_Target = root.SelfAndDescendants().Last(g => g.name == parts[k].Substring(6));
                    else SetValue(entry, parts[k], root);
                }
                bool collects = parent.owner != null && Fields(parent.owner.GetType()).Any(f => f.Name == "ReferenceMap");
                parents.Push((indent, entry is GameObject || entry is Transform ? (collects ? parent.owner : null) : entry, go));
            }
            root.SetRoot(false);
            return root;
        }

        /// <summary>
        /// Sets a "name=value" property of an entry (or of a component beside it), as the prefab's serialized
        /// values would; a component property takes the component of the object of that name built before
        /// it, or of a plain child of the root made for it (e.g. "group=BattleGroup").
        /// </summary>
        private static void SetValue(Object entry, string assignment, GameObject root)
        {
            string[] kv = assignment.Split('=');
            PropertyInfo prop = entry.GetType().GetProperty(kv[0]);
            GameObject go = entry as GameObject ?? (entry as Component)?.gameObject;
            if (prop == null) entry = go.GetComponents<Component>().FirstOrDefault(o => (prop = o.GetType().GetProperty(kv[0])) != null);
            if (prop == null) throw new InvalidOperationException("view: no property " + kv[0]);
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            string[] xy = kv[1].Split(',');
            if (typeof(Component).IsAssignableFrom(prop.PropertyType))
            {
                GameObject named = root.SelfAndDescendants().FirstOrDefault(g => g.name == kv[1] && g.GetComponent(prop.PropertyType) != null);
                if (named == null)
                {
                    named = new GameObject(kv[1]);
                    named.transform.SetParent(root.transform, false);
                    Attach(named, prop.PropertyType);
                }
                prop.SetValue(entry, named.GetComponent(prop.PropertyType));
            }
            else
                prop.SetValue(entry, prop.PropertyType == typeof(Vector2) ? new Vector2(float.Parse(xy[0], culture), float.Parse(xy[1], culture)) : Convert.ChangeType(kv[1], prop.PropertyType, culture));
        }

        private static Component Attach(GameObject go, Type type)
        {
            return go.AddComponentUnregistered(type);
        }

        private static void Assign(object owner, string name, Object entry)
        {
            if (owner == null) return;
            FieldInfo map = Fields(owner.GetType()).FirstOrDefault(f => f.Name == "ReferenceMap");
            if (map != null)
            {
                var current = (Object[])map.GetValue(owner) ?? new Object[0];
                map.SetValue(owner, current.Concat(new[] { entry }).ToArray());
                return;
            }
            FieldInfo field = Fields(owner.GetType()).FirstOrDefault(f => f.Name == name || f.Name == "m_" + name);
            if (field != null)
            {
                if (field.FieldType == typeof(GameObject) && entry is Component c) entry = c.gameObject;
                field.SetValue(owner, entry);
                return;
            }
            PropertyInfo prop = owner.GetType().GetProperty(name);
            if (prop == null && entry is GameObject) return;
            if (prop == null || !prop.CanWrite) throw new InvalidOperationException("view: " + owner.GetType().Name + " has no field " + name);
            prop.SetValue(owner, entry);
        }
    }

    public static class Resources
    {
        /// <summary>The folder that holds the client's "assets/..." files (002_part).</summary>
        public static string AssetRoot { get; set; }

        private static readonly Dictionary<string, Object> s_Blank = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object) && path.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase))
            {
                string file = Path.Combine(AssetRoot ?? "", path.ToLowerInvariant());
                return File.Exists(file) ? Serialization.BuildView(file) : null;
            }
            lock (s_Blank)
            {
                string key = type.Name + ":" + path;
                if (!s_Blank.TryGetValue(key, out Object blank))
                {
                    blank = (Object)Activator.CreateInstance(type, true);
                    blank.name = path;
                    s_Blank[key] = blank;
                }
                return blank;
            }
        }

        public static void UnloadUnusedAssets()
        {
        }
    }
}
