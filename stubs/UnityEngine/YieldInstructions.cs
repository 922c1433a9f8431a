// Stands in for the engine's yield instructions: Coroutine, WaitForSeconds, WaitForEndOfFrame,
// CustomYieldInstruction and AsyncOperation.
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// AsyncOperation here has no progress, priority or allowSceneActivation, unlike Unity's. It
    /// completes only through Complete, which sets isDone and raises completed once.
    /// </summary>
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal bool done;
        // what the top routine waits for
        internal int resumeFrame;
        internal double resumeTime = double.NaN;
        internal double resumeRealtime = double.NaN;
        internal object waitOn;
        internal bool endOfFrame;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool isDoneCore;
        public bool isDone { get { return isDoneCore; } }
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            if (isDoneCore) return;
            isDoneCore = true;
            completed?.Invoke(this);
        }
    }
}
