using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// The typed commands, one a line: wait S · click NAME · touch NAME X Y · move X Y · release ·
/// slide NAME V · key NAME [S] · controls joypad|sticks · autorun on|off · material SHADER|dispose ·
/// state · # comment. Output goes to Console.Out. Each input (click, touch, move, release, slide,
/// key) is followed by one frame, as no two inputs share a frame.
/// </summary>
public static class Commands
{
    private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    // The finger of touch/move/release: the object it went down on and where it is.
    private static GameObject touched;
    private static Vector2 fingerPosition;

    // The post-processing stack's part: the one MaterialFactory of `material`.
    private static MaterialFactory materials = new MaterialFactory();

    /// <summary>Forgets the finger and the materials (a new start).</summary>
    public static void Reset()
    {
        touched = null;
        fingerPosition = Vector2.zero;
        materials = new MaterialFactory();
    }

    /// <summary>Runs every line of the reader; with echo each command is printed first.</summary>
    public static void RunAll(TextReader reader, bool echo)
    {
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            if (echo && line.Trim().Length > 0)
            {
                Console.WriteLine("> " + line.Trim());
            }
            Run(line);
        }
    }

    /// <summary>Runs one command line; false (with a message) when it cannot be run.</summary>
    public static bool Run(string line)
    {
        var words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return true;
        }
        try
        {
            switch (words[0].ToLowerInvariant())
            {
                case "wait":
                    Need(words, 2);
                    Host.Run(Number(words[1]));
                    return true;
                case "click":
                    Need(words, 2);
                    return Click(words[1]);
                case "touch":
                    Need(words, 4);
                    return Touch(words[1], new Vector2(Number(words[2]), Number(words[3])));
                case "move":
                    Need(words, 3);
                    return Move(new Vector2(Number(words[1]), Number(words[2])));
                case "release":
                    return Release();
                case "slide":
                    Need(words, 3);
                    return Slide(words[1], Number(words[2]));
                case "key":
                    Need(words, 2);
                    return Key(words[1], words.Length > 2 ? Number(words[2]) : 0f);
                case "controls":
                    Need(words, 2);
                    Sticks(Switch(words[1], "sticks", "joypad"));
                    return true;
                case "autorun":
                    Need(words, 2);
                    GameScene.Waves.Autorun = Switch(words[1], "on", "off");
                    return true;
                case "material":
                    Need(words, 2);
                    return Material(line.Trim().Substring(words[0].Length).Trim());
                case "state":
                    Console.Write(State());
                    return true;
                default:
                    return Fail("unknown command '" + words[0] + "' (wait, click, touch, move, release, slide, key, controls, autorun, material, state, #)");
            }
        }
        catch (FormatException e)
        {
            return Fail(e.Message);
        }
    }

    /// <summary>The named scene object, active ones first; null when there is none.</summary>
    public static GameObject Find(string name)
    {
        GameObject inactive = null;
        foreach (var go in Host.SceneObjects)
        {
            if (go.name == name)
            {
                if (go.activeInHierarchy)
                {
                    return go;
                }
                inactive = inactive ?? go;
            }
        }
        return inactive;
    }

    public static bool Click(string name)
    {
        var go = Target(name);
        if (go == null)
        {
            return false;
        }
        Host.Click(go);
        Host.Frame();
        return true;
    }

    /// <summary>A finger goes down on the object at the screen point and stays there.</summary>
    public static bool Touch(string name, Vector2 position)
    {
        var go = Target(name);
        if (go == null)
        {
            return false;
        }
        if (touched != null)
        {
            Release();
        }
        touched = go;
        fingerPosition = position;
        Host.SetTouches(position);
        Host.PointerDown(go, position);
        Host.Frame();
        return true;
    }

    /// <summary>The finger drags to the screen point.</summary>
    public static bool Move(Vector2 position)
    {
        if (touched == null)
        {
            return Fail("move: no finger is down (touch first)");
        }
        fingerPosition = position;
        Host.SetTouches(position);
        Host.Drag(touched, position);
        Host.Frame();
        return true;
    }

    /// <summary>The finger lifts where it is.</summary>
    public static bool Release()
    {
        if (touched == null)
        {
            return Fail("release: no finger is down");
        }
        var go = touched;
        touched = null;
        Host.SetTouches();
        Host.PointerUp(go, fingerPosition);
        Host.Frame();
        return true;
    }

    public static bool Slide(string name, float value)
    {
        var go = Target(name);
        if (go == null)
        {
            return false;
        }
        var slider = go.GetComponent<Slider>();
        if (slider == null)
        {
            return Fail("slide: " + name + " has no Slider");
        }
        slider.value = value;
        Host.Frame();
        return true;
    }

    /// <summary>Holds the key for one frame, or for the given seconds.</summary>
    public static bool Key(string name, float seconds)
    {
        if (!Enum.TryParse(name, true, out KeyCode key) || !Enum.IsDefined(typeof(KeyCode), key))
        {
            return Fail("key: unknown key '" + name + "' (Escape, UpArrow, DownArrow, LeftArrow, RightArrow, Space...)");
        }
        Host.SetKey(key, true);
        if (seconds > 0)
        {
            Host.Run(seconds);
        }
        else
        {
            Host.Frame();
        }
        Host.SetKey(key, false);
        return true;
    }

    /// <summary>
    /// The DoubleSword with its move and double sticks, or the Joypad (the default): the
    /// DoubleJoystickController's state is static, so only one of them may stand in the scene.
    /// </summary>
    public static void Sticks(bool sticks)
    {
        Find("Joypad").SetActive(!sticks);
        foreach (var name in new[] { "DoubleSword", "MoveStick", "DoubleStick" })
        {
            Find(name).SetActive(sticks);
        }
    }

    /// <summary>
    /// Prints the material the example's MaterialFactory gives for the shader name (the same one
    /// again for a name already asked), or disposes the factory, which destroys its materials.
    /// </summary>
    public static bool Material(string shader)
    {
        if (shader == "dispose")
        {
            materials.Dispose();
            Host.Frame();
            Console.WriteLine("materials disposed");
            return true;
        }
        try
        {
            var material = materials.Get(shader);
            Console.WriteLine("material " + material.name + " #" + material.GetHashCode());
            return true;
        }
        catch (ArgumentException e)
        {
            return Fail(e.Message);
        }
    }

    /// <summary>What `state` prints.</summary>
    public static string State()
    {
        var text = new StringBuilder();
        var gm = GameScene.Manager;
        if (gm == null)
        {
            return "state: the game scene is not loaded\n";
        }
        var waves = GameScene.Waves;
        text.AppendLine("window " + gm.GetCurrentWindow()
            + " | state " + MainGameManager.State
            + " | timeScale " + F(Time.timeScale)
            + " | wave " + waves.CurrentWave
            + " | arena " + waves.InfiniteMode
            + " | revived " + waves.Revived);

        var health = GameScene.PlayerHealth;
        var handle = GameScene.Player.Handle;
        text.AppendLine("player health " + F(health.CurrentHealth) + "/" + F(health.MaxHealth)
            + " | pos " + (handle != null && handle.gameObject.activeInHierarchy ? P(handle.transform.position) : "hidden")
            + " | combo " + GameScene.Combo.AdditionalBladeDamage()
            + " | immortal " + GameScene.PlayerHead.Immortal
            + " | stunned " + GameScene.PlayerStun.IsStunned);

        var enemies = waves.Enemies.Where(e => e != null).ToList();
        text.AppendLine("enemies " + enemies.Count);
        foreach (var enemy in enemies)
        {
            var enemyHealth = enemy.GetComponent<SwordHealth>();
            bool alive = enemy.Handle != null && enemy.Blade != null;
            var emotions = alive ? enemy.Blade.GetComponentInChildren<EmotionsController>() : null;
            var face = emotions != null ? emotions.GetComponent<SpriteRenderer>().sprite : null;
            text.AppendLine("  " + enemy.name
                + " | health " + F(enemyHealth.CurrentHealth) + "/" + F(enemyHealth.MaxHealth)
                + " | pos " + (alive ? P(enemy.Handle.transform.position) : "dead")
                + " | face " + (face != null ? face.name : "-"));
        }

        var screens = GameScene.Screens.Where(s => s != null && s.activeInHierarchy).Select(s => s.name);
        text.AppendLine("screens " + string.Join(" ", screens));

        var texts = UnityEngine.Object.FindObjectsOfType<Text>().Select(t => t.name + " \"" + t.text + "\"");
        var dots = waves.Dots.Concat(new[] { waves.BossDot }).Where(d => d.gameObject.activeInHierarchy && d.sprite != null);
        text.AppendLine("texts " + string.Join(" | ", texts) + " | dots " + string.Join(" ", dots.Select(d => d.sprite.name)));
        var bouncer = Find("Bouncer").transform;
        text.AppendLine("props box " + Whole("BreakableBox", "BoxPiece") + " | hay " + Whole("HayStack", "HayHalf")
            + " | bouncer x " + F(bouncer.position.x) + (bouncer.localScale.x > 0 ? " right" : " left")
            + " | crate " + Where("SpawnedCrate(Clone)") + " | bird " + Where("RespawnedBird(Clone)"));
        text.AppendLine("wheel _MotionAmount " + F(Find("Wheel").GetComponent<SpriteRenderer>().material.GetFloat("_MotionAmount")));
        return text.ToString();
    }

    /// <summary>"whole" while the prop stands, else how many of its pieces are left.</summary>
    private static string Whole(string prop, string piece)
    {
        return Find(prop) != null ? "whole" : Host.SceneObjects.Count(g => g.name.StartsWith(piece)) + " pieces";
    }

    /// <summary>Where the named object is, or "none".</summary>
    private static string Where(string name)
    {
        var go = Find(name);
        return go != null ? P(go.transform.position) : "none";
    }

    private static GameObject Target(string name)
    {
        var go = Find(name);
        if (go == null)
        {
            Fail("no object named '" + name + "'");
            return null;
        }
        if (!go.activeInHierarchy)
        {
            Fail(name + " is not active");
            return null;
        }
        return go;
    }

    private static void Need(string[] words, int count)
    {
        if (words.Length < count)
        {
            throw new FormatException(words[0] + ": missing arguments");
        }
    }

    /// <summary>True for the first word, false for the second.</summary>
    private static bool Switch(string word, string on, string off)
    {
        if (word != on && word != off)
        {
            throw new FormatException(on + " or " + off + ", not '" + word + "'");
        }
        return word == on;
    }

    private static float Number(string word)
    {
        float value;
        if (!float.TryParse(word, NumberStyles.Float, Invariant, out value))
        {
            throw new FormatException("not a number: '" + word + "'");
        }
        return value;
    }

    private static bool Fail(string message)
    {
        Console.WriteLine("! " + message);
        return false;
    }

    private static string F(float value)
    {
        return value.ToString("0.##", Invariant);
    }

    private static string P(Vector3 position)
    {
        return "(" + position.x.ToString("0.00", Invariant) + ", " + position.y.ToString("0.00", Invariant) + ")";
    }
}
