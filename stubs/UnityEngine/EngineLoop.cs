// Stand-in for the Unity engine's player loop, Time and Input: the host runs frames of a fixed step and presses keys.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<Behaviour> Behaviours = new();
        static readonly List<(float time, Action action)> Scheduled = new();
        static readonly List<Object> DestroyQueue = new();
        static readonly List<InvokeEntry> Invokes = new();

        class InvokeEntry { public MonoBehaviour target; public string method; public float time; public float repeat; }

        /// <summary>Seconds of one frame.</summary>
        public static float FrameStep = 1f / 60f;
        public static bool InFrame { get; private set; }
        /// <summary>Raised each frame before Update (physics).</summary>
        public static event Action BeforeUpdate;
        /// <summary>Raised each frame after the coroutines that wait on Update (tweens).</summary>
        public static event Action AfterUpdate;
        /// <summary>Raised each frame after LateUpdate (rendering).</summary>
        public static event Action EndOfFrame;
        /// <summary>Every exception that a message, coroutine or invoke threw, as Unity logs them.</summary>
        public static readonly List<Exception> Exceptions = new();

        internal static void Register(Behaviour b) { if (!Behaviours.Contains(b)) Behaviours.Add(b); }
        internal static void Unregister(Behaviour b) => Behaviours.Remove(b);
        internal static void Schedule(float time, Action action) => Scheduled.Add((time, action));
        internal static void QueueDestroy(Object o)
        {
            if (InFrame) { if (!DestroyQueue.Contains(o)) DestroyQueue.Add(o); }
            else Object.DestroyNow(o);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat)
            => Invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + delay, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour target, string method)
            => Invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));

        /// <summary>Runs the given number of frames.</summary>
        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !Application.QuitRequested; i++) Frame();
        }
        /// <summary>Runs frames for the given number of game seconds (unscaled).</summary>
        public static void RunSeconds(float seconds) => Run(Math.Max(1, (int)Math.Ceiling(seconds / FrameStep - 1e-4)));
        /// <summary>Runs frames until the condition holds, at most maxSeconds; returns whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 60f)
        {
            int max = (int)Math.Ceiling(maxSeconds / FrameStep);
            for (int i = 0; i < max; i++)
            {
                if (condition()) return true;
                Run(1);
            }
            return condition();
        }

        static void Frame()
        {
            InFrame = true;
            Time.Advance(FrameStep);
            Input.BeginFrame();

            foreach (var b in Live()) if (b is MonoBehaviour mb && !mb.started && mb.isActiveAndEnabled)
            {
                mb.started = true;
                Messages.Call(mb, "Start");
            }
            BeforeUpdate?.Invoke();
            foreach (var b in Live()) if (b is MonoBehaviour mb && mb.started && mb.isActiveAndEnabled) Messages.Call(mb, "Update");
            RunInvokes();
            foreach (var s in Scheduled.Where(s => s.time <= Time.time).ToList()) { Scheduled.Remove(s); s.action(); }
            TickCoroutines(false);
            AfterUpdate?.Invoke();
            foreach (var b in Live()) if (b is MonoBehaviour mb && mb.started && mb.isActiveAndEnabled) Messages.Call(mb, "LateUpdate");
            EndOfFrame?.Invoke();
            TickCoroutines(true);

            foreach (var o in DestroyQueue.ToList()) Object.DestroyNow(o);
            DestroyQueue.Clear();
            Input.EndFrame();
            InFrame = false;
            SceneManagement.SceneManager.ProcessPending();
        }

        static List<Behaviour> Live() => Behaviours.Where(b => !b.destroyed).ToList();

        static void TickCoroutines(bool endOfFrame)
        {
            foreach (var b in Live())
                if (b is MonoBehaviour mb && mb.coroutines.Count > 0)
                    foreach (var co in mb.coroutines.ToList()) co.Tick(endOfFrame);
        }

        static void RunInvokes()
        {
            foreach (var inv in Invokes.Where(i => i.time <= Time.time).OrderBy(i => i.time).ToList())
            {
                if (!Invokes.Contains(inv)) continue;
                if (inv.target.destroyed) { Invokes.Remove(inv); continue; }
                if (inv.repeat > 0f) inv.time += inv.repeat; else Invokes.Remove(inv);
                if (inv.target.isActiveAndEnabled || inv.repeat <= 0f) Messages.Call(inv.target, inv.method);
            }
        }

        /// <summary>Forgets every object, invoke and timer: a fresh engine for the next test or run.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.All.ToList()) Object.DestroyNow(go);
            GameObject.All.Clear();
            Behaviours.Clear(); Scheduled.Clear(); DestroyQueue.Clear(); Invokes.Clear(); Exceptions.Clear();
            Time.Reset();
            Input.ReleaseAll();
            Application.QuitRequested = false;
            Physics.ResetState();
            DG.Tweening.DOTween.KillAll();
            SceneManagement.SceneManager.Reset();
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// In Unity this is wall-clock time since startup. Here it is the simulated unscaled time,
        /// so it moves only by FrameStep with each frame the host runs.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        internal static float levelLoadTime;

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * timeScale;
            time += deltaTime;
        }
        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = levelLoadTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> Held = new(), Down = new(), Up = new(), PendingDown = new(), PendingUp = new();
        static readonly Dictionary<string, float> Axes = new();


        /// <summary>Host: presses a key (or KeyCode.Mouse0..) from the next frame on.</summary>
        public static void Press(KeyCode key) { PendingDown.Add(key); PendingUp.Remove(key); }
        /// <summary>Host: releases a key from the next frame on.</summary>
        public static void Release(KeyCode key) { PendingUp.Add(key); PendingDown.Remove(key); }
        /// <summary>Host: sets an axis ("Mouse X", "Mouse Y", "Horizontal"...) until set again.</summary>
        public static void SetAxis(string axis, float value) => Axes[axis] = value;
        public static void ReleaseAll() { Held.Clear(); Down.Clear(); Up.Clear(); PendingDown.Clear(); PendingUp.Clear(); Axes.Clear(); }

        internal static void BeginFrame()
        {
            foreach (var k in PendingDown) if (Held.Add(k)) Down.Add(k);
            foreach (var k in PendingUp) if (Held.Remove(k)) Up.Add(k);
            PendingDown.Clear(); PendingUp.Clear();
        }
        internal static void EndFrame() { Down.Clear(); Up.Clear(); }

        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        public static float GetAxisRaw(string axis)
        {
            if (Axes.TryGetValue(axis, out var v)) return v;
            // An axis name that was never set and is neither Horizontal nor Vertical gives 0 here,
            // whereas Unity throws an ArgumentException for an axis that is not set up.
            return axis switch
            {
                "Horizontal" => (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1f : 0f),
                "Vertical" => (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1f : 0f),
                _ => 0f,
            };
        }
        /// <summary>
        /// Unity smooths GetAxis for keyboard axes using sensitivity and gravity. Here it equals
        /// GetAxisRaw, so it jumps straight to -1, 0 or 1.
        /// </summary>
        public static float GetAxis(string axis) => GetAxisRaw(axis);
    }

    /// <summary>
    /// Only some of Unity's key codes are defined, but each one keeps Unity's number. This lets
    /// Mouse0 plus a button index reach Mouse1 through Mouse6.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }
}
