// Stand-in for the Unity engine: UnityEngine.Object, the base of every engine object. A destroyed
// object compares equal to null, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name;
        internal bool m_Destroyed;

        /// <summary>A component's name is its GameObject's, as in Unity.</summary>
        public string name
        {
            get { return this is Component c && c.m_GameObject is object ? c.m_GameObject.name : m_Name ?? ""; }
            set
            {
                if (this is Component c && c.m_GameObject is object) c.m_GameObject.name = value;
                else m_Name = value;
            }
        }

        public int GetInstanceID()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsDead(this);
        }

        public override int GetHashCode()
        {
            return GetInstanceID();
        }

        private static bool IsDead(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool deadA = IsDead(a), deadB = IsDead(b);
            if (deadA || deadB) return deadA && deadB;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsDead(o);
        }

        /// <summary>
        /// The delay is ignored here. Unity waits for the delay and destroys the object no earlier
        /// than the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj, float delay = 0f)
        {
            if (IsDead(obj)) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) c.DestroyComponent();
            else obj.m_Destroyed = true;
        }

        public static void DestroyImmediate(Object obj)
        {
            Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object obj)
        {
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays = false) where T : Object
        {
            if (original is GameObject go) return go.CloneTree(parent) as T;
            if (original is Component c) return c.gameObject.CloneTree(parent).GetComponent(c.GetType()) as T;
            // Any other kind of object comes back as itself, not as the copy Unity would make.
            return original;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
        {
            T clone = Instantiate(original, parent);
            if (clone is GameObject go) go.transform.position = position;
            return clone;
        }

        /// <summary>
        /// Inactive objects are searched too, unlike Unity's FindObjectOfType, which skips them by
        /// default.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in GameObject.AllObjects())
            {
                if (go is T t) return t;
                foreach (Component c in go.m_Components)
                    if (c is T ct && ct) return ct;
            }
            return null;
        }
    }
}
