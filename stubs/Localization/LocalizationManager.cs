// Replacement for the Simple Localization asset's LocalizationManager (Assets.SimpleLocalization.Scripts), written from the game's calls: reads data/Localization.csv.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Assets.SimpleLocalization.Scripts
{
    /// <summary>
    /// The localization sheet: data/Localization.csv, first row "Key,English,Turkish,...", one key a row.
    /// The data folder is $GAME_DATA_PATH if set, else the first "data" folder holding Localization.csv
    /// found walking up from the program's folder.
    /// </summary>
    public static class LocalizationManager
    {
        public const string FileName = "Localization.csv";

        /// <summary>Language name, then key, then text.</summary>
        static readonly Dictionary<string, Dictionary<string, string>> Dictionary = new Dictionary<string, Dictionary<string, string>>();
        static bool _read;

        /// <summary>The current language: a column name of the sheet ("English", "Turkish"...).</summary>
        public static string Language { get; set; } = "English";

        /// <summary>Reads the sheet again from the data folder.</summary>
        public static void Read()
        {
            _read = true;
            Dictionary.Clear();
            string path = SheetPath();
            if (path == null)
            {
                Debug.LogWarning("Localization sheet not found: set GAME_DATA_PATH or add data/" + FileName);
                return;
            }
            var rows = CsvReader.Parse(File.ReadAllText(path));
            if (rows.Count == 0) return;
            var header = rows[0];
            for (int c = 1; c < header.Count; c++)
                if (!Dictionary.ContainsKey(header[c].Trim())) Dictionary[header[c].Trim()] = new Dictionary<string, string>();
            for (int r = 1; r < rows.Count; r++)
            {
                var row = rows[r];
                if (row.Count == 0 || string.IsNullOrEmpty(row[0])) continue;
                for (int c = 1; c < header.Count && c < row.Count; c++)
                    Dictionary[header[c].Trim()][row[0]] = row[c];
            }
        }

        /// <summary>The text of the key in the current language; the key itself when the sheet has no text for it.</summary>
        public static string Localize(this string localizationKey)
        {
            if (!_read) Read();
            if (localizationKey != null && Language != null
                && Dictionary.TryGetValue(Language, out var texts)
                && texts.TryGetValue(localizationKey, out var text) && !string.IsNullOrEmpty(text))
                return text;
            return localizationKey;
        }

        /// <summary>The sheet's path, or null when there is none.</summary>
        public static string SheetPath()
        {
            string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
            if (!string.IsNullOrEmpty(env))
            {
                string p = Path.Combine(env, FileName);
                return File.Exists(p) ? p : null;
            }
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string p = Path.Combine(dir.FullName, "data", FileName);
                if (File.Exists(p)) return p;
            }
            return null;
        }
    }
}
