// Stand-in for Unity's player loop internals: object registry, messages, activation, destroys (plain; not Unity's code).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Exception> errors = new List<Exception>();
        private static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        private static readonly List<MonoBehaviour> held = new List<MonoBehaviour>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static int holdDepth;

        internal static GameObject Constructing;

        internal static Component Create(GameObject go, Type type, bool add = true)
        {
            var previous = Constructing;
            Constructing = go;
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            finally
            {
                Constructing = previous;
            }
            c.owner = go;
            if (add)
            {
                go.components.Add(c);
            }
            return c;
        }

        // Messages: found by name on the class or a base class, any visibility.
        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (methods.TryGetValue(key, out var found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(flags))
                {
                    if (m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
            }
            methods[key] = found;
            return found;
        }

        internal static void Invoke(MonoBehaviour target, MethodInfo m, object[] args)
        {
            try
            {
                m.Invoke(target, args);
            }
            catch (Exception e)
            {
                Report(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e, target.GetType().Name + "." + m.Name);
            }
        }

        internal static void Report(Exception e, string where)
        {
            errors.Add(e);
            Console.Error.WriteLine("[Exception] " + where + ": " + e);
        }

        internal static void Send(MonoBehaviour mb, string message)
        {
            var m = FindMethod(mb.GetType(), message, 0);
            if (m != null)
            {
                // A message that returns IEnumerator, such as a coroutine Start, only creates the
                // iterator here and its body never runs; Unity runs such a Start as a coroutine.
                Invoke(mb, m, null);
            }
        }

        // Update / FixedUpdate to started, enabled behaviours of live objects, in creation order: those
        // that were so when the pass began (one enabled during the pass waits for the next) and still are.
        internal static void SendAll(string message)
        {
            foreach (var mb in behaviours.FindAll(b => Updatable(b, message)))
            {
                if (Updatable(mb, message))
                {
                    Send(mb, message);
                }
            }
        }

        private static bool Updatable(MonoBehaviour mb, string message)
        {
            return mb.started && !mb.destroyed && mb.enabled && FindMethod(mb.GetType(), message, 0) != null && mb.owner.Live;
        }

        internal static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (var mb in behaviours.ToArray())
                {
                    if (!mb.started && !mb.destroyed && mb.enabled && mb.owner.Live)
                    {
                        mb.started = true;
                        any = true;
                        Send(mb, "Start");
                    }
                }
                if (!any)
                {
                    return;
                }
            }
        }

        // Awake (once) and OnEnable when a behaviour stands on a live object; held back inside Deferred.
        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed)
            {
                return;
            }
            if (holdDepth > 0)
            {
                if (!mb.queued)
                {
                    mb.queued = true;
                    held.Add(mb);
                }
                return;
            }
            if (!mb.owner.Live)
            {
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                behaviours.Add(mb);
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.onEnableSent && !mb.destroyed && mb.owner.Live)
            {
                mb.onEnableSent = true;
                Send(mb, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (mb.onEnableSent)
            {
                mb.onEnableSent = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void Deferred(Action build)
        {
            holdDepth++;
            try
            {
                build();
            }
            finally
            {
                holdDepth--;
            }
            if (holdDepth == 0)
            {
                while (held.Count > 0)
                {
                    var list = held.ToArray();
                    held.Clear();
                    foreach (var mb in list)
                    {
                        mb.queued = false;
                    }
                    foreach (var mb in list)
                    {
                        Wake(mb);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is MonoBehaviour mb && !mb.destroyed && mb.owner != null)
            {
                if (mb.enabled)
                {
                    if (mb.awoken)
                    {
                        Wake(mb);
                    }
                }
                else
                {
                    Disable(mb);
                }
            }
        }

        internal static void LiveChanged(GameObject go, bool wasLive)
        {
            bool live = go.Live;
            if (live && !wasLive)
            {
                foreach (var o in Subtree(go, false))
                {
                    foreach (var c in o.components.ToArray())
                    {
                        Wake(c);
                    }
                }
            }
            else if (!live && wasLive)
            {
                foreach (var o in Subtree(go, true))
                {
                    foreach (var c in o.components.ToArray())
                    {
                        if (c is MonoBehaviour mb)
                        {
                            Coroutine.Stop(mb, r => true);
                            Disable(mb);
                        }
                    }
                }
            }
        }

        // The object and its descendants, parents first; inactive branches only when asked.
        internal static List<GameObject> Subtree(GameObject go, bool includeInactive)
        {
            var list = new List<GameObject>();
            AddSubtree(go, includeInactive, list);
            return list;
        }

        private static void AddSubtree(GameObject go, bool includeInactive, List<GameObject> list)
        {
            list.Add(go);
            foreach (var c in go.transform.children.ToArray())
            {
                if (includeInactive || c.owner.activeFlag)
                {
                    AddSubtree(c.owner, includeInactive, list);
                }
            }
        }

        internal static IEnumerable<T> Find<T>() where T : class
        {
            foreach (var go in objects.ToArray())
            {
                if (!go.Live)
                {
                    continue;
                }
                if (go is T g)
                {
                    yield return g;
                }
                foreach (var c in go.components.ToArray())
                {
                    if (c is T t && !c.destroyed)
                    {
                        yield return t;
                    }
                }
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (Object.Alive(obj))
            {
                destroys.Add(new KeyValuePair<Object, double>(obj, Time.timeD + delay));
            }
        }

        internal static void RunDestroys()
        {
            var due = new List<Object>();
            for (int i = 0; i < destroys.Count; i++)
            {
                if (destroys[i].Value <= Time.timeD + 1e-9)
                {
                    due.Add(destroys[i].Key);
                    destroys.RemoveAt(i);
                    i--;
                }
            }
            foreach (var o in due)
            {
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                var tree = Subtree(go, true);
                foreach (var o in tree)
                {
                    // A renderer seen when it is destroyed leaves the view.
                    if (o.GetComponent<Renderer>() is Renderer r && r.isVisible)
                    {
                        r.isVisible = false;
                        o.SendMessage("OnBecameInvisible", null);
                    }
                    foreach (var c in o.components.ToArray())
                    {
                        if (c is MonoBehaviour mb)
                        {
                            Coroutine.Stop(mb, r => true);
                            Disable(mb);
                        }
                    }
                }
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
                // No OnDestroy message is sent here to any behaviour in the tree, while Unity
                // calls OnDestroy on each destroyed behaviour whose Awake has run.
                foreach (var o in tree)
                {
                    o.destroyed = true;
                    foreach (var c in o.components)
                    {
                        c.destroyed = true;
                        if (c is MonoBehaviour mb)
                        {
                            behaviours.Remove(mb);
                        }
                    }
                    objects.Remove(o);
                }
            }
            else if (obj is Component c)
            {
                // Destroying a Transform does nothing here; Unity also refuses it, but logs an
                // error saying so.
                if (c is Transform)
                {
                    return;
                }
                // As with whole objects, OnDestroy is not sent here, unlike Unity.
                if (c is MonoBehaviour mb)
                {
                    Coroutine.Stop(mb, r => true);
                    Disable(mb);
                    behaviours.Remove(mb);
                }
                c.destroyed = true;
                c.owner.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        internal static void DestroySceneObjects()
        {
            foreach (var go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parentTransform == null && !go.prefabRoot)
                {
                    DestroyNow(go);
                }
            }
        }

        internal static void ResetAll()
        {
            foreach (var go in objects)
            {
                go.destroyed = true;
                foreach (var c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            behaviours.Clear();
            destroys.Clear();
            held.Clear();
            errors.Clear();
            holdDepth = 0;
            Coroutine.StopEverything();
        }
    }
}
