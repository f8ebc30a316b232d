// The host's asset loading: the game's data assets (ScriptableObjects) filled from data/*.json, loaded once like Unity's assets.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Example
{
    public static class DataAssets
    {
        static readonly Dictionary<string, ScriptableObject> Loaded = new();

        /// <summary>The data/ folder: GAME_DATA_PATH, else the first data/ found above the program.</summary>
        public static string DataPath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (!string.IsNullOrEmpty(env)) return env;
                for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                {
                    var candidate = Path.Combine(dir.FullName, "data");
                    if (File.Exists(Path.Combine(candidate, "GameData.json"))) return candidate;
                }
                throw new DirectoryNotFoundException("data/ not found");
            }
        }

        /// <summary>The asset data/name.json as T, the same object on every call until Clear.</summary>
        public static T Load<T>(string name) where T : ScriptableObject
        {
            if (Loaded.TryGetValue(name, out var so)) return (T)so;
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(DataPath, name + ".json")), asset);
            Loaded[name] = asset;
            return asset;
        }

        /// <summary>Forgets the loaded assets, as a new start of the program does.</summary>
        public static void Clear() => Loaded.Clear();
    }
}
