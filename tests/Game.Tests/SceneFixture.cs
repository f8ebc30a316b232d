/*
 * Base fixture for scene tests. xUnit builds one instance per test, so the constructor resets the
 * engine loop and data assets, points UNITY_PERSISTENT_DATA_PATH at a new uniquely named temp
 * folder, and then registers the scenes. Dispose resets the engine again and deletes the folder.
 */
using System;
using System.IO;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    /// <summary>A fresh engine, fresh data assets and a fresh persistent-data folder for each test.</summary>
    public abstract class SceneTest : IDisposable
    {
        protected readonly string DataFolder;

        protected SceneTest()
        {
            EngineLoop.Reset();
            DataAssets.Clear();
            DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataFolder);
            Scenes.Register();
        }

        protected static void LoadGame() => SceneManager.LoadScene(Scenes.Game);

        protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>(true);

        public void Dispose()
        {
            EngineLoop.Reset();
            // A failed delete is ignored so that cleanup cannot fail the test.
            try { Directory.Delete(DataFolder, true); } catch (IOException) { }
        }
    }
}
