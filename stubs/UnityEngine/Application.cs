// Stand-in for the Unity engine's application state (UnityEngine.Application): paths, quitting, language and log events.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        // Save folder: UNITY_PERSISTENT_DATA_PATH if set, otherwise a folder under the system temp dir; created when read.
        public static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                string path = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "unity-persistent") : env;
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool isPlaying { get; set; } = true;

        // Quit() only raises the flag (and the quitting event, once); the frame loop reads the flag.
        public static bool QuitRequested { get; set; }
        public static event Action quitting;
        public static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            quitting?.Invoke();
        }

        public static string LastOpenedURL { get; private set; }
        public static void OpenURL(string url)
        {
            LastOpenedURL = url;
            Console.Out.WriteLine("Application.OpenURL: " + url);
        }

        // UNITY_SYSTEM_LANGUAGE (an enum name) wins; otherwise taken from the current UI culture, English when unknown.
        static SystemLanguage? _systemLanguage;
        public static SystemLanguage systemLanguage
        {
            get
            {
                if (_systemLanguage.HasValue) return _systemLanguage.Value;
                string env = Environment.GetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE");
                if (!string.IsNullOrEmpty(env) && Enum.TryParse(env, true, out SystemLanguage fromEnv)) return fromEnv;
                return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName switch
                {
                    "tr" => SystemLanguage.Turkish, "de" => SystemLanguage.German, "zh" => SystemLanguage.Chinese,
                    "fr" => SystemLanguage.French, "ru" => SystemLanguage.Russian, "ja" => SystemLanguage.Japanese,
                    "ko" => SystemLanguage.Korean, "es" => SystemLanguage.Spanish, "it" => SystemLanguage.Italian,
                    "pt" => SystemLanguage.Portuguese, "pl" => SystemLanguage.Polish, "nl" => SystemLanguage.Dutch,
                    _ => SystemLanguage.English,
                };
            }
            set => _systemLanguage = value;
        }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }
}
