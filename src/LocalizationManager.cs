using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Localization
{
    /// <summary>
    /// The game's texts by key, shipped as data in Resources/localization.json; loaded on first use
    /// of Instance, so scripts may read them from any Awake.
    /// </summary>
    public class LocalizationManager
    {
        private const string LocalizationFile = "localization";

        private static LocalizationManager instance;

        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public static LocalizationManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LocalizationManager();
                }
                return instance;
            }
        }

        private LocalizationManager()
        {
            var asset = Resources.Load<TextAsset>(LocalizationFile);
            if (asset == null)
            {
                throw new InvalidOperationException("Missing game data Resources/" + LocalizationFile);
            }
            foreach (var item in JsonHelper.FromJson<LocalizedText>(asset.text))
            {
                texts[item.key] = item.text;
            }
        }

        /// <summary>
        /// An unknown key comes back as itself, so a missing text shows up on screen.
        /// </summary>
        public string GetLocalizedText(string key)
        {
            string text;
            return texts.TryGetValue(key, out text) ? text : key;
        }

        [Serializable]
        private class LocalizedText
        {
            public string key;
            public string text;
        }
    }
}
