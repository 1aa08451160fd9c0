// Stand-in for UnityEngine.Coroutine and the yield instructions (Unity engine): a coroutine runs at once to
// its first yield, then the frame loop resumes it after Update (null, WaitForSeconds, WaitWhile, a finished
// Coroutine or AsyncOperation) or at the end of the frame (WaitForEndOfFrame). A yielded IEnumerator runs
// nested inside the same coroutine.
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

    public sealed class WaitWhile : YieldInstruction
    {
        internal readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
    }

    public partial class AsyncOperation : YieldInstruction
    {
        private bool _allow = true;
        internal Action activate;

        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get => _allow; set => _allow = value; }

        internal AsyncOperation Done() { progress = 1f; isDone = true; return this; }
    }

    public partial class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string method;
        internal bool done;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _wait;
        private float _resumeAt;
        private int _frame;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine, method = method };
            c._stack.Push(routine);
            EngineLoop.coroutines.Add(c);
            c.Step();
            return c;
        }

        // Whether the coroutine may go on in this phase of the frame.
        internal bool Ready(bool endOfFrame)
        {
            if (done || !owner) return false;
            if (_wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || _frame == Time.frameCount) return false;
            switch (_wait)
            {
                case WaitForSeconds _: return Time.time >= _resumeAt;
                case WaitWhile w: return !w.predicate();
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal void Step()
        {
            while (!done)
            {
                var top = _stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { done = true; Debug.LogError(e); return; }
                if (!moved)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) done = true;
                    continue;
                }
                _wait = top.Current;
                _frame = Time.frameCount;
                if (_wait is IEnumerator nested) { _stack.Push(nested); continue; }
                if (_wait is WaitForSeconds w) _resumeAt = Time.time + w.seconds;
                return;
            }
        }
    }
}
