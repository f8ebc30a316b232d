// The start: the host's part of the engine. Registers the scenes, loads the game scene, runs its frames.
using System;
using System.Globalization;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 5f;
            Scenes.Register();
            Scenes.LoadGame();
            EngineLoop.RunSeconds(seconds);
            Debug.Log($"Ran {Time.frameCount} frames ({Time.unscaledTime:F1} s).");
            return 0;
        }
    }
}
