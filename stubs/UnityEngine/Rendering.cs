// Stand-in for Unity's Renderer, SpriteRenderer, Sprite, Material, Shader, ParticleSystem, Animator, AudioSource and AudioClip (placeholders that keep their values; not Unity's code).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Placeholders that only store what is set on them, with no drawing, animation or sound behind
    /// them.
    /// </summary>
    public class Renderer : Component
    {
        private Material material_;

        public bool enabled { get; set; } = true;
        public bool isVisible { get; internal set; }

        public Material material
        {
            get { return material_ ?? (material_ = new Material(null)); }
            set { material_ = value; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class Sprite : Object
    {
        public static Sprite Placeholder(string name)
        {
            return new Sprite { name = name };
        }
    }

    public sealed class AudioClip : Object
    {
        public static AudioClip Placeholder(string name)
        {
            return new AudioClip { name = name };
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader?.name ?? "Material";
        }

        public Shader shader { get; set; }

        public void SetFloat(int nameID, float value) => floats[nameID] = value;
        public float GetFloat(string name) => floats.TryGetValue(Shader.PropertyToID(name), out var v) ? v : 0f;
    }

    public sealed class Shader : Object
    {
        internal static readonly Dictionary<string, Shader> registered = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        // Only names the host registered (Host.RegisterShader).
        public static Shader Find(string name)
        {
            return name != null && registered.TryGetValue(name, out var s) ? s : null;
        }

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out var id))
            {
                id = ids.Count + 1;
                ids[name] = id;
            }
            return id;
        }
    }

    public sealed class ParticleSystem : Component
    {
        private float duration = 5f;

        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule(this);

        /// <summary>
        /// Only flips isPlaying and emits nothing, unlike Unity's ParticleSystem, which starts
        /// emitting.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration
            {
                get { return system.duration; }
                set { system.duration = value; }
            }
        }
    }

    public class Animator : Behaviour
    {
        // The host reads the last trigger set.
        public string LastTrigger { get; private set; }

        /// <summary>
        /// Only records the name, unlike Unity, where the trigger drives the state machine.
        /// </summary>
        public void SetTrigger(string name) => LastTrigger = name;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public void Play()
        {
            // Only prints a console line, unlike Unity, which plays the clip.
            System.Console.WriteLine("[Audio] Play " + (clip != null ? clip.name : "(no clip)") + " on " + name);
        }
    }
}
