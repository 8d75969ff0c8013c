// Stand-in for UnityEngine.Audio.AudioMixer (prints and keeps exposed parameter values; not Unity's code).
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            System.Console.WriteLine("[AudioMixer] SetFloat " + name + " " + value.ToString(CultureInfo.InvariantCulture));
            return true;
        }
    }
}
