// Stands in for the engine's coroutine and Invoke scheduler: coroutines resume on the frames the host runs
// (null or a number: next frame; WaitForSeconds: game time; nested IEnumerator / Coroutine / AsyncOperation /
// CustomYieldInstruction: until done); Invoke/InvokeRepeating call a method by name at game time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs coroutines and Invoke calls only when the host calls RunCoroutines and RunInvokes. Both
    /// are kept in static lists shared by every behaviour, and Clear empties them. When a coroutine
    /// body throws, the coroutine ends and the exception is logged, as in Unity; unlike Unity, the
    /// exception is also added to EngineHost.Exceptions.
    /// </summary>
    internal static class Scheduler
    {
        static readonly List<Coroutine> running = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();

        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string name;
            public MethodInfo method;
            public double due;
            public float rate;   // < 0: once
            public bool cancelled;
        }

        // ---- coroutines ----

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner.destroyed) return null;
            if (owner.gameObjectCore.isTemplate || !owner.gameObjectCore.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine, methodName = methodName };
            co.stack.Push(routine);
            running.Add(co);
            Step(co);
            return co;
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        static void Step(Coroutine co)
        {
            co.waitOn = null; co.endOfFrame = false;
            co.resumeTime = double.NaN; co.resumeRealtime = double.NaN;
            while (!co.done)
            {
                if (co.stack.Count == 0) { Finish(co); return; }
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    EngineHost.Exceptions.Add(e);
                    Finish(co);
                    return;
                }
                if (co.done) return;   // stopped from inside
                if (!moved) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                co.resumeFrame = Time.frameCount + 1;
                switch (y)
                {
                    case WaitForSeconds w: co.resumeTime = Time.timeAsDouble + w.seconds; break;
                    case WaitForEndOfFrame _: co.endOfFrame = true; co.resumeFrame = Time.frameCount; break;
                    case Coroutine other: if (!other.done) co.waitOn = other; break;
                    case AsyncOperation op: if (!op.isDone) co.waitOn = op; break;
                    case CustomYieldInstruction cy: if (cy.keepWaiting) co.waitOn = cy; break;
                }
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            co.stack.Clear();
            running.Remove(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.done) return false;
            if (co.endOfFrame != endOfFrame) return false;
            if (Time.frameCount < co.resumeFrame) return false;
            if (!double.IsNaN(co.resumeTime) && Time.timeAsDouble < co.resumeTime) return false;
            switch (co.waitOn)
            {
                case null: return true;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
            }
            return true;
        }

        internal static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in running.ToArray())
            {
                if (!Ready(co, endOfFrame)) continue;
                if (Object.IsDead(co.owner)) { Finish(co); continue; }
                Step(co);
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return;
            foreach (var co in running.ToArray())
                if (co.owner == owner && ReferenceEquals(co.root, routine)) Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in running.ToArray())
                if (ReferenceEquals(co.owner, owner)) Finish(co);
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string name, float delay, float rate)
        {
            if (owner.destroyed) return;
            var m = Messages.Find(owner.GetType(), name, 0);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            if (rate >= 0f && rate <= 0f) rate = 0.0001f;
            invokes.Add(new InvokeEntry { owner = owner, name = name, method = m, due = Time.timeAsDouble + Math.Max(0f, delay), rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            foreach (var e in invokes)
                if (ReferenceEquals(e.owner, owner) && (name == null || e.name == name)) e.cancelled = true;
            invokes.RemoveAll(e => e.cancelled);
        }

        // Each due call runs once this frame; a repeating one is then due again 'rate' seconds after its last due time.
        internal static void RunInvokes()
        {
            double now = Time.timeAsDouble;
            foreach (var e in invokes.ToArray())
            {
                if (e.cancelled || e.due > now) continue;
                if (Object.IsDead(e.owner)) { e.cancelled = true; continue; }
                if (e.rate < 0f) e.cancelled = true;
                else e.due += e.rate;
                Messages.Invoke(e.owner, e.method, null);
            }
            invokes.RemoveAll(e => e.cancelled);
        }

        internal static void Clear()
        {
            running.Clear();
            invokes.Clear();
        }
    }
}
