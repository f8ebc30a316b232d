// Stand-in for the Unity engine's coroutines: yield null, WaitForSeconds, WaitUntil, WaitForEndOfFrame, nested routines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour _owner;
        readonly Stack<IEnumerator> _stack = new();
        internal bool Done { get; private set; }
        object _wait;
        float _until;
        bool _endOfFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }

        internal void Stop()
        {
            Done = true;
            _owner.coroutines.Remove(this);
        }

        // Called by the frame loop; endOfFrame tells which phase is running.
        internal void Tick(bool endOfFrame)
        {
            if (Done || endOfFrame != _endOfFrame) return;
            if (!Ready()) return;
            Step(null);
        }

        bool Ready()
        {
            switch (_wait)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= _until;
                case Coroutine c: return c.Done;
                case AsyncOperation a: return a.isDone;
                default: return true;
            }
        }

        internal void Step(object unused)
        {
            while (!Done)
            {
                var top = _stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { EngineLoop.Exceptions.Add(e); Debug.LogException(e); Stop(); return; }
                if (Done) return;
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var y = top.Current;
                _endOfFrame = y is WaitForEndOfFrame;
                _wait = y;
                switch (y)
                {
                    case WaitForSeconds w: _until = Time.time + w.seconds; break;
                    case IEnumerator nested: _stack.Push(nested); _wait = null; continue;
                }
                return;
            }
        }
    }
}
