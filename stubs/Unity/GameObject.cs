// Stand-in for the Unity engine: GameObject with its components, activity and tree cloning.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Objects form trees through Transform children, with roots kept in a static list so lookups
    /// and cloning walk every object; unlike Unity, calls such as GetComponent on a destroyed
    /// GameObject return null or false rather than throwing MissingReferenceException.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        private bool m_ActiveSelf = true;
        private static readonly List<GameObject> s_Roots = new List<GameObject>();

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Contains(typeof(RectTransform));
            Transform t = rect ? new RectTransform() : new Transform();
            Attach(t);
            s_Roots.Add(this);
            foreach (Type type in components)
                if (type != typeof(RectTransform) && type != typeof(Transform)) AddComponent(type);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => !m_Destroyed && m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when the tag is not defined in the
        /// project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (GameObject root in s_Roots.ToArray())
                foreach (GameObject go in root.SelfAndDescendants())
                    yield return go;
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in transform.m_Children.ToArray())
                foreach (GameObject go in child.gameObject.SelfAndDescendants())
                    yield return go;
        }

        internal void SetRoot(bool isRoot)
        {
            s_Roots.Remove(this);
            if (isRoot && !m_Destroyed) s_Roots.Add(this);
        }

        private void Attach(Component c)
        {
            c.m_GameObject = this;
            c.name = name;
            m_Components.Add(c);
            if (c is Transform t) transform = t;
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            if (before != activeInHierarchy) Engine.ActivityChanged(this, !before);
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            Component c = AddComponentUnregistered(type);
            if (c is Behaviour b) Engine.Register(b);
            return c;
        }

        internal Component AddComponentUnregistered(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            if (m_Destroyed) return null;
            return m_Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_Destroyed);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            return m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return SelfAndDescendants().Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        /// <summary>
        /// Inactive objects are searched too, whereas Unity's GetComponentInParent without
        /// includeInactive skips inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        /// <summary>
        /// Only a plain name is matched here; Unity's Find also takes a slash-separated path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return AllObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }

        internal void DestroyTree()
        {
            foreach (GameObject go in SelfAndDescendants().Reverse().ToList())
            {
                foreach (Component c in go.m_Components.ToArray()) c.DestroyComponent();
                go.m_Destroyed = true;
            }
            if (transform.parent != null) transform.parent.m_Children.Remove(transform);
            s_Roots.Remove(this);
        }

        internal GameObject CloneTree(Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneShallow(map);
            clone.transform.SetParent(parent, false);
            foreach (var pair in map)
                if (pair.Value is Component c) Serialization.CopyFields((Component)pair.Key, c, map);
            foreach (var pair in map)
                if (pair.Value is Behaviour b) Engine.Register(b);
            return clone;
        }

        private GameObject CloneShallow(Dictionary<Object, Object> map)
        {
            var clone = new GameObject(name, transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            clone.m_ActiveSelf = m_ActiveSelf;
            map[this] = clone;
            transform.CopyTo(clone.transform);
            map[transform] = clone.transform;
            foreach (Component c in m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in transform.m_Children)
                child.gameObject.CloneShallow(map).transform.SetParent(clone.transform, false);
            return clone;
        }
    }
}
