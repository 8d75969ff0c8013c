// Stand-in for Unity's Object.Instantiate: copies a whole object tree, re-pointing references inside it (not Unity's code).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly object NoCopy = new object();
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, bool> plainCache = new Dictionary<Type, bool>();
        private static readonly HashSet<Type> engineTypes = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform)
        };

        internal static Object Instantiate(Object original, Transform parent, bool worldPose, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original is GameObject g ? g : (original as Component)?.gameObject;
            if (source == null)
            {
                return original.ShallowCopy();
            }
            var map = new Dictionary<Object, Object>();
            var sources = Engine.Subtree(source, true);
            var created = new List<Component>();
            foreach (var s in sources)
            {
                var copy = new GameObject(s.name, s.transform is RectTransform)
                {
                    activeFlag = s.activeFlag,
                    tag = s.tag,
                    layer = s.layer,
                    hideFlags = s.hideFlags
                };
                map[s] = copy;
                map[s.transform] = copy.transform;
                for (int i = 1; i < s.components.Count; i++)
                {
                    var c = Engine.Create(copy, s.components[i].GetType());
                    map[s.components[i]] = c;
                    created.Add(c);
                }
            }
            var root = (GameObject)map[source];
            root.name = source.name + "(Clone)";
            foreach (var s in sources)
            {
                var t = ((GameObject)map[s]).transform;
                if (s != source)
                {
                    t.parentTransform = (Transform)map[s.transform.parentTransform];
                    t.parentTransform.children.Add(t);
                }
                foreach (var c in s.components)
                {
                    CopyFields(c, map[c], map);
                }
            }
            var rt = root.transform;
            var st = source.transform;
            if (parent != null)
            {
                rt.parentTransform = parent;
                parent.children.Add(rt);
            }
            if (position.HasValue)
            {
                rt.position = position.Value;
                rt.rotation = rotation.Value;
            }
            else if (worldPose || parent == null)
            {
                rt.position = st.position;
                rt.rotation = st.rotation;
            }
            if (!root.InPrefab)
            {
                foreach (var c in created)
                {
                    if (c.owner.Live)
                    {
                        Engine.Wake(c);
                    }
                }
            }
            return map[original];
        }

        private static void CopyFields(Component from, Object to, Dictionary<Object, Object> map)
        {
            if (from is Transform ft)
            {
                var tt = (Transform)to;
                tt.localRot = ft.localRot;
                tt.localScl = ft.localScl;
                tt.localPos = ft.localPos;
            }
            if (from is Behaviour fb)
            {
                ((Behaviour)to).EnabledFlag = fb.EnabledFlag;
            }
            // Every instance field is copied here, private and [NonSerialized] ones included,
            // unlike Unity's Instantiate, which copies only the fields its serializer keeps and
            // leaves the rest at their defaults.
            foreach (var f in Fields(from.GetType()))
            {
                var v = Copy(f.GetValue(from), map, 0);
                if (v != NoCopy)
                {
                    f.SetValue(to, v);
                }
            }
        }

        // Instance fields of every class from the type down to the engine's own classes (excluded), all visibilities.
        private static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var found))
            {
                return found;
            }
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && !engineTypes.Contains(t); t = t.BaseType)
            {
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            }
            return fieldCache[type] = list.ToArray();
        }

        // References into the copied tree are re-pointed; arrays, lists, [Serializable] classes and structs are copied;
        // other reference types (dictionaries, delegates...) keep the copy's own fresh value, as Unity does not serialize them.
        private static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null)
            {
                return null;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out var m) ? m : o;
            }
            var t = v.GetType();
            // Structs are kept whether or not their type carries [Serializable]; Unity's
            // Instantiate copies a custom struct field only when its type is [Serializable] and
            // otherwise leaves it at its default.
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal || IsPlain(t))
            {
                return v;
            }
            if (depth > 10)
            {
                return NoCopy;
            }
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                var a = (Array)v;
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    var e = Copy(a.GetValue(i), map, depth + 1);
                    r.SetValue(e == NoCopy ? null : e, i);
                }
                return r;
            }
            // Lists and arrays nested inside one another are copied here too, whereas Unity's
            // serializer leaves out a list of lists.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v)
                {
                    var e = Copy(item, map, depth + 1);
                    r.Add(e == NoCopy ? null : e);
                }
                return r;
            }
            if (t.IsValueType || IsSerializableClass(t))
            {
                object r = t.IsValueType || t.GetConstructor(Type.EmptyTypes) == null ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t);
                foreach (var f in Fields(t))
                {
                    var e = Copy(f.GetValue(v), map, depth + 1);
                    if (e != NoCopy)
                    {
                        f.SetValue(r, e);
                    }
                }
                return r;
            }
            return NoCopy;
        }

        private static bool IsSerializableClass(Type t)
        {
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
                && !(t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal);
        }

        // A struct made only of numbers, enums and other such structs: a boxed value is already a copy.
        private static bool IsPlain(Type t)
        {
            if (!t.IsValueType || t.IsPrimitive || t.IsEnum)
            {
                return t.IsPrimitive || t.IsEnum;
            }
            if (plainCache.TryGetValue(t, out var plain))
            {
                return plain;
            }
            plainCache[t] = false;
            plain = true;
            foreach (var f in Fields(t))
            {
                if (!IsPlain(f.FieldType))
                {
                    plain = false;
                }
            }
            return plainCache[t] = plain;
        }
    }
}
