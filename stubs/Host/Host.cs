// Stand-in for the Unity player itself: the host API that runs frames, builds scenes and feeds input (not Unity's code).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Host
    {
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<int, Pointer> pointers = new Dictionary<int, Pointer>();
        private static double fixedAccumulator;
        private static string pendingScene;
        private static AsyncOperation pendingOperation;

        internal static event Action Resetting;
        internal static event Action FrameUpdate;

        private sealed class Pointer
        {
            public GameObject press;
            public bool dragging;
            public PointerEventData data;
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        // Destroys the scene objects (not prefabs), then builds the scene inside Deferred.
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                throw new ArgumentException("No scene registered as '" + name + "'");
            }
            Engine.DestroySceneObjects();
            pointers.Clear();
            Deferred(build);
        }

        internal static AsyncOperation QueueSceneLoad(string name)
        {
            pendingScene = name;
            pendingOperation = new AsyncOperation();
            return pendingOperation;
        }

        // Runs build with Awake/OnEnable held back, then sends them in creation order.
        public static void Deferred(Action build)
        {
            Engine.Deferred(build);
        }

        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name);
            go.prefabRoot = true;
            return go;
        }

        public static GameObject CreateUI(string name, Transform parent)
        {
            var go = new GameObject(name, true);
            go.transform.SetParent(parent, false);
            return go;
        }

        public static IEnumerable<GameObject> SceneObjects
        {
            get
            {
                foreach (var go in Engine.objects.ToArray())
                {
                    if (!go.destroyed && !go.InPrefab)
                    {
                        yield return go;
                    }
                }
            }
        }

        // Components on active scene objects, enabled or not.
        internal static IEnumerable<T> ActiveComponents<T>() where T : class
        {
            foreach (var c in Engine.Find<T>())
            {
                if (!(c is GameObject))
                {
                    yield return c;
                }
            }
        }

        public static void RegisterShader(string name)
        {
            if (!Shader.registered.ContainsKey(name))
            {
                Shader.registered[name] = new Shader { name = name };
            }
        }

        public static void SetScreenSize(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static void Reset()
        {
            Engine.ResetAll();
            scenes.Clear();
            pointers.Clear();
            Shader.registered.Clear();
            pendingScene = null;
            pendingOperation = null;
            fixedAccumulator = 0;
            Time.Reset();
            Application.targetFrameRate = -1;
            Input.Reset();
            PlayerPrefs.Reload();
            SetScreenSize(1920, 1080);
            Resetting?.Invoke();
        }

        /// <summary>
        /// Each frame lasts exactly 1/targetFrameRate seconds, or 1/30 s when no rate is set,
        /// instead of the measured frame time Unity reports; at a rate of 60 every frame is about
        /// 0.0167 s, whatever the wall clock did.
        /// </summary>
        private static float FrameSeconds => Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 30f;

        public static void Frame()
        {
            // What the host's input destroyed between frames goes first, as Unity's event system runs in Update.
            Engine.RunDestroys();
            float dt = FrameSeconds;
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.timeD += Time.deltaTime;
            Time.unscaledD += dt;
            Input.BeginFrame();
            Engine.RunStarts();
            float step = Time.fixedDeltaTime;
            if (Time.timeScale > 0f && step > 0f)
            {
                fixedAccumulator += Time.deltaTime;
                int steps = 0;
                // At most ten fixed steps run in one frame, and the leftover time is then cut to
                // one step, whereas Unity bounds catch-up with Time.maximumDeltaTime.
                while (fixedAccumulator >= step - 1e-7 && steps < 10)
                {
                    fixedAccumulator -= step;
                    steps++;
                    Time.inFixedStep = true;
                    try
                    {
                        Engine.SendAll("FixedUpdate");
                        PhysicsWorld.FixedStep(step);
                        Coroutine.Resume(Phase.Fixed);
                    }
                    finally
                    {
                        Time.inFixedStep = false;
                    }
                    step = Time.fixedDeltaTime;
                }
                fixedAccumulator = Math.Min(fixedAccumulator, step);
            }
            Engine.SendAll("Update");
            Coroutine.Resume(Phase.Update);
            FrameUpdate?.Invoke();
            PhysicsWorld.FrameEnd();
            Coroutine.Resume(Phase.EndOfFrame);
            Engine.RunDestroys();
            if (pendingScene != null)
            {
                string name = pendingScene;
                var op = pendingOperation;
                pendingScene = null;
                pendingOperation = null;
                if (scenes.ContainsKey(name))
                {
                    // The queued scene loads at the end of the frame it was asked for in, and
                    // isDone turns true at once, while Unity's asynchronous load completes over
                    // later frames.
                    LoadScene(name);
                    op.isDone = true;
                }
                else
                {
                    Debug.LogError("Scene '" + name + "' couldn't be loaded: the host registered no such scene");
                }
            }
        }

        public static void Run(float seconds)
        {
            double elapsed = 0;
            while (elapsed < seconds - 1e-6)
            {
                elapsed += FrameSeconds;
                Frame();
            }
        }

        public static void SetKey(KeyCode key, bool held)
        {
            if (held)
            {
                Input.held.Add(key);
            }
            else
            {
                Input.Release(key);
            }
        }

        public static void SetTouches(params Vector2[] screenPositions)
        {
            var touches = new Touch[screenPositions?.Length ?? 0];
            for (int i = 0; i < touches.Length; i++)
            {
                touches[i] = new Touch { fingerId = i, position = screenPositions[i] };
            }
            Input.touches = touches;
        }

        // Touches with their own finger ids, as after an earlier finger lifted.
        public static void SetFingers(params Touch[] touches)
        {
            Input.touches = touches;
        }

        public static void SetMouse(Vector2 position)
        {
            Input.mousePosition = position;
        }

        public static void PointerDown(GameObject target, Vector2 pos, int pointerId = 0)
        {
            var p = new Pointer { press = target, data = new PointerEventData { pointerId = pointerId, position = pos, pressPosition = pos } };
            pointers[pointerId] = p;
            Execute<IPointerDownHandler>(target, h => h.OnPointerDown(p.data));
        }

        // The first drag after a down sends OnBeginDrag, then OnDrag.
        public static void Drag(GameObject target, Vector2 pos, int pointerId = 0)
        {
            var p = Move(target, pos, pointerId);
            // The first Drag call begins the drag whatever the distance moved, whereas Unity waits
            // until the pointer has passed EventSystem.pixelDragThreshold.
            if (!p.dragging)
            {
                p.dragging = true;
                Execute<IBeginDragHandler>(p.press, h => h.OnBeginDrag(p.data));
            }
            Execute<IDragHandler>(p.press, h => h.OnDrag(p.data));
        }

        // OnEndDrag if dragging, OnPointerUp, then OnPointerClick when the up is on the pressed object.
        public static void PointerUp(GameObject target, Vector2 pos, int pointerId = 0)
        {
            var p = Move(target, pos, pointerId);
            pointers.Remove(pointerId);
            // OnEndDrag goes out before OnPointerUp and OnPointerClick here, while Unity's input
            // module sends up, click and drop first and end-drag last; no OnDrop is sent here.
            if (p.dragging)
            {
                Execute<IEndDragHandler>(p.press, h => h.OnEndDrag(p.data));
            }
            Execute<IPointerUpHandler>(p.press, h => h.OnPointerUp(p.data));
            var clicked = Handler<IPointerClickHandler>(target);
            if (clicked != null && clicked == Handler<IPointerClickHandler>(p.press))
            {
                Execute<IPointerClickHandler>(clicked, h => h.OnPointerClick(p.data));
            }
        }

        // A pointer down and up at the object's position (pointer id -1, the mouse, so fingers keep their state).
        public static void Click(GameObject target)
        {
            Vector2 pos = target.transform.position;
            PointerDown(target, pos, -1);
            PointerUp(target, pos, -1);
        }

        private static Pointer Move(GameObject target, Vector2 pos, int pointerId)
        {
            if (!pointers.TryGetValue(pointerId, out var p))
            {
                p = new Pointer { press = target, data = new PointerEventData { pointerId = pointerId, position = pos, pressPosition = pos } };
                pointers[pointerId] = p;
            }
            p.data.delta = pos - p.data.position;
            p.data.position = pos;
            return p;
        }

        private static bool Handles<T>(Component c) where T : class
        {
            return c is T && !c.destroyed && (!(c is Behaviour b) || b.enabled);
        }

        // The first object from target upward with an enabled component that handles T.
        private static GameObject Handler<T>(GameObject target) where T : class
        {
            if (!Object.Alive(target) || !target.activeInHierarchy)
            {
                return null;
            }
            for (var t = target.transform; t != null; t = t.parentTransform)
            {
                foreach (var c in t.owner.components)
                {
                    if (Handles<T>(c))
                    {
                        return t.owner;
                    }
                }
            }
            return null;
        }

        private static void Execute<T>(GameObject target, Action<T> call) where T : class
        {
            var handler = Handler<T>(target);
            if (handler == null)
            {
                return;
            }
            foreach (var c in handler.components.ToArray())
            {
                if (Handles<T>(c))
                {
                    try
                    {
                        call(c as T);
                    }
                    catch (Exception e)
                    {
                        Engine.Report(e, c.GetType().Name + " " + typeof(T).Name);
                    }
                }
            }
        }
    }
}
