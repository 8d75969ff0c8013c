// Stand-in for Unity's Time, Application, Screen, Resolution, SystemInfo, QualitySettings, Input, Touch, KeyCode, Debug and Random (not Unity's code).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD;
        internal static double unscaledD;
        internal static bool inFixedStep;
        private static float frameDelta;
        private static float fixedDelta = 0.02f;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime
        {
            get { return fixedDelta; }
            set { fixedDelta = value; }
        }
        public static float deltaTime
        {
            get { return inFixedStep ? fixedDelta : frameDelta; }
            internal set { frameDelta = value; }
        }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            timeD = 0;
            unscaledD = 0;
            inFixedStep = false;
            frameDelta = 0f;
            fixedDelta = 0.02f;
            timeScale = 1f;
            unscaledDeltaTime = 0f;
            frameCount = 0;
        }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// This stub always gives "1.0". Unity gives the version set for the project.
        /// </summary>
        public static string version => "1.0";
        public static string buildGUID => "00000000000000000000000000000000";
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This stub gives the same fixed text on every device. Unity gives an identifier of the
        /// device.
        /// </summary>
        public static string deviceUniqueIdentifier => "stand-in-device";
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
        /// <summary>
        /// The refresh rate is fixed at 60 here. Unity reports the display's own rate.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static Touch[] touches = new Touch[0];

        public static int touchCount => touches.Length;
        public static Vector3 mousePosition { get; internal set; }
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        internal static void BeginFrame()
        {
            down.Clear();
            foreach (var k in held)
            {
                if (!heldLastFrame.Contains(k))
                {
                    down.Add(k);
                }
            }
            heldLastFrame.Clear();
            heldLastFrame.UnionWith(held);
        }

        // A release counts at once, so a press right after it is a new press.
        internal static void Release(KeyCode key)
        {
            held.Remove(key);
            heldLastFrame.Remove(key);
        }

        internal static void Reset()
        {
            held.Clear();
            heldLastFrame.Clear();
            down.Clear();
            touches = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            System.Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            System.Console.WriteLine("Error: " + message);
        }
    }

    public static class Random
    {
        private static System.Random rng = new System.Random();

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        // 0..1, both ends included.
        public static float value => rng.Next(0, 16777217) / 16777216f;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + value * (maxInclusive - minInclusive);

        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
    }
}
