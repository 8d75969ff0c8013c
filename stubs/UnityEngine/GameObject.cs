// Stand-in for Unity's GameObject (components, activation, tags, searches, SendMessage; not Unity's code).
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        internal bool prefabRoot;

        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when the tag is not defined in its
        /// tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept here; Unity accepts only layers 0 to 31 and logs an error for other
        /// values.
        /// </summary>
        public int layer { get; set; }

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            Engine.objects.Add(this);
            Engine.Create(this, rectTransform ? typeof(RectTransform) : typeof(Transform));
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => activeFlag;

        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parentTransform)
                {
                    if (!t.owner.activeFlag)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        internal bool InPrefab
        {
            get
            {
                for (var t = transform; t != null; t = t.parentTransform)
                {
                    if (t.owner.prefabRoot)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        // Gets messages: alive, active in the hierarchy and not part of a prefab template.
        internal bool Live
        {
            get
            {
                if (destroyed)
                {
                    return false;
                }
                for (var t = transform; t != null; t = t.parentTransform)
                {
                    if (!t.owner.activeFlag || t.owner.prefabRoot)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeFlag == value)
            {
                return;
            }
            bool was = Live;
            activeFlag = value;
            Engine.LiveChanged(this, was);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(System.Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform))
                {
                    ((Transform)components[0]).ReplaceWithRect();
                }
                return transform;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!r.m_Type0.IsAbstract && GetComponent(r.m_Type0) == null)
                {
                    AddComponent(r.m_Type0);
                }
            }
            var c = Engine.Create(this, type);
            Engine.Wake(c);
            return c;
        }

        internal Component GetComponent(System.Type type)
        {
            foreach (var c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                Collect(this, includeInactive, list);
            }
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            foreach (var c in go.components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            foreach (var child in go.transform.children)
            {
                if (includeInactive || child.owner.activeFlag)
                {
                    Collect(child.owner, includeInactive, list);
                }
            }
        }

        public T GetComponentInParent<T>()
        {
            if (!activeInHierarchy)
            {
                return default;
            }
            for (var t = transform; t != null; t = t.parentTransform)
            {
                var c = t.owner.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default;
        }

        /// <summary>
        /// Compares only each object's own name; Unity also reads a name containing '/' as a path
        /// down the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var go in Engine.objects)
            {
                if (go.name == name && !go.destroyed && go.activeInHierarchy && !go.InPrefab)
                {
                    return go;
                }
            }
            return null;
        }

        // Calls the method on every MonoBehaviour of this object that has it (any visibility, base classes too).
        public void SendMessage(string methodName, object value)
        {
            if (destroyed || !activeInHierarchy)
            {
                return;
            }
            foreach (var c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    MethodInfo m = Engine.FindMethod(c.GetType(), methodName, 1) ?? Engine.FindMethod(c.GetType(), methodName, 0);
                    // When no component has the method, the call does nothing; Unity by default
                    // requires a receiver and logs an error in that case.
                    if (m != null)
                    {
                        Engine.Invoke(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
                    }
                }
            }
        }
    }
}
