// Stand-in for the Unity engine's scene loading (UnityEngine.SceneManagement): the host registers a builder for each scene.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int handle;
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return GameObject.All.Where(g => !g.destroyed && g.transform.parent == null && g.sceneHandle == h).ToArray();
        }
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> Builders = new();
        static Scene _active;
        static int _nextHandle;
        static (int index, AsyncOperation op)? _pending;

        internal static bool Building { get; private set; }
        internal static int CurrentHandle => _active.handle;

        /// <summary>Host: registers the builder of the scene at this build index.</summary>
        public static void Register(int buildIndex, string name, Action build)
        {
            while (Builders.Count <= buildIndex) Builders.Add((null, null));
            Builders[buildIndex] = (name, build);
        }

        public static Scene GetActiveScene() => _active;

        public static void LoadScene(string sceneName) => LoadScene(IndexOf(sceneName));
        public static void LoadScene(int sceneBuildIndex)
        {
            // Unlike Unity, a call made outside a frame builds the scene at once. Inside a frame,
            // the load is held as pending, much as Unity loads the scene in the next frame.
            if (EngineLoop.InFrame) _pending = (sceneBuildIndex, null);
            else Load(sceneBuildIndex);
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(IndexOf(sceneName));
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            _pending = (sceneBuildIndex, op);
            if (!EngineLoop.InFrame) ProcessPending();
            return op;
        }

        static int IndexOf(string name)
        {
            int i = Builders.FindIndex(b => b.name == name);
            if (i < 0) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            return i;
        }

        internal static void ProcessPending()
        {
            if (_pending == null) return;
            var (index, op) = _pending.Value;
            if (op != null && !op.allowSceneActivation) return;
            _pending = null;
            Load(index);
            op?.Finish();
        }

        static void Load(int index)
        {
            if (index < 0 || index >= Builders.Count || Builders[index].build == null)
                throw new ArgumentException("Scene with build index " + index + " couldn't be loaded");
            foreach (var go in GameObject.All.ToList())
                if (go.transform.parent == null) Object.DestroyNow(go);
            _active = new Scene { handle = ++_nextHandle, name = Builders[index].name, buildIndex = index };
            Time.levelLoadTime = Time.time;
            Building = true;
            try { Builders[index].build(); }
            finally { Building = false; }
            foreach (var go in _active.GetRootGameObjects()) if (go.activeSelf) go.ActivateTree();
        }

        internal static void Reset()
        {
            _pending = null;
            _active = default;
        }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's AsyncOperation, this one has no progress or priority. isDone turns true only
    /// after the scene has been built.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        internal void Finish() { isDone = true; completed?.Invoke(this); }
    }
}
