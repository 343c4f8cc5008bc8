// Stands in for Unity's player loop: the frame entry the host calls (Step), main-thread work queue,
// Start/Update, coroutines, Invoke, tweens, end of frame, deferred Destroy; plus Time, Input,
// Coroutine and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        static readonly object gate = new object();
        static List<Action> posted = new List<Action>();
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static int pending;
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();

        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float at, repeat;
            public bool cancelled;
        }

        public static bool QuitRequested { get; set; }
        public static int PendingRequests => Volatile.Read(ref pending);
        public static bool Busy { get { lock (gate) return pending > 0 || posted.Count > 0; } }

        public static void Post(Action work) { lock (gate) posted.Add(work); }
        public static void PressKey(KeyCode key) { lock (gate) pressed.Add(key); }

        internal static void RequestStarted() => Interlocked.Increment(ref pending);
        // Called off the main thread when a request ends: its completion runs at the next Step.
        internal static void RequestEnded(Action completion)
        {
            lock (gate) { pending--; posted.Add(completion); }
        }

        internal static void Run(Action work)
        {
            try { work(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            List<Action> work;
            lock (gate)
            {
                work = posted;
                posted = new List<Action>();
                Input.down = pressed;
                pressed = new HashSet<KeyCode>();
            }
            foreach (Action a in work) Run(a);

            var behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.scene.ToArray())
                if (go.live)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour b && b.enabled && b.awoken) behaviours.Add(b);
            foreach (MonoBehaviour b in behaviours)
                if (!b.started && b.isActiveAndEnabled) { b.started = true; b.Call("Start"); }
            foreach (MonoBehaviour b in behaviours)
                if (b.started && b.isActiveAndEnabled) b.Call("Update");

            TickRoutines(false);
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.cancelled || i.owner == null) { i.cancelled = true; continue; }
                if (Time.time < i.at) continue;
                if (i.repeat > 0) i.at += i.repeat; else i.cancelled = true;
                i.owner.Call(i.method);
            }
            invokes.RemoveAll(i => i.cancelled);
            DG.Tweening.DOTween.Tick(deltaTime);
            TickRoutines(true);

            Object[] doomed = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (Object o in doomed)
            {
                if (o is GameObject go) go.DestroyNow();
                else if (o is Component c && !c.destroyed)
                {
                    if (c is MonoBehaviour b) { b.Deactivate(); if (b.awoken) b.Call("OnDestroy"); }
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                }
            }
        }

        static void TickRoutines(bool endOfFrame)
        {
            foreach (Coroutine c in routines.ToArray())
                if (!c.done && c.Ready(endOfFrame)) c.Advance();
            routines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(GameObject go)
        {
            foreach (Coroutine c in routines) if (c.owner.gameObject == go) c.done = true;
        }

        // Destroys every scene object and clears all queues and time, for a new scene in the same process.
        public static void Reset()
        {
            foreach (GameObject go in GameObject.scene.ToArray())
                if (go.transform.parent is null) go.DestroyNow();
            GameObject.scene.Clear();
            lock (gate) { posted.Clear(); pressed.Clear(); }
            Input.down = new HashSet<KeyCode>();
            destroyQueue.Clear();
            routines.Clear();
            invokes.Clear();
            DG.Tweening.DOTween.Clear();
            Time.time = Time.deltaTime = 0;
            Time.frameCount = 0;
            QuitRequested = false;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Set only by Step from the value the host passes, with no time scale and no cap, unlike
        /// Unity's frame timing.
        /// </summary>
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// Only None and Escape are defined here, with Unity's values, while Unity's KeyCode lists
    /// every key.
    /// </summary>
    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        /// <summary>
        /// Keys come only from PressKey calls made before the current Step, and each reads as down
        /// for that one frame, whereas Unity reads them from the real keyboard.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static LocationService location { get; } = new LocationService();
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude, longitude;
    }

    // The device has no GPS here: the user never enabled it.
    public class LocationService
    {
        public bool isEnabledByUser => false;
        public LocationServiceStatus status { get; private set; }
        public LocationInfo lastData => default;
        public void Start() => status = LocationServiceStatus.Failed;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    // A running coroutine: a stack of iterators (nested IEnumerators) and what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal float until;
        internal bool done;

        internal bool Ready(bool endOfFrame)
        {
            if (owner == null) { done = true; return false; }
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= frame) return false;
            switch (wait)
            {
                case WaitForSeconds _: return Time.time >= until;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                case WWW w: return w.isDone;
                default: return true;
            }
        }

        internal void Advance()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (!more)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator inner) { stack.Push(inner); continue; }
                wait = top.Current;
                frame = Time.frameCount;
                if (wait is WaitForSeconds w) until = Time.time + w.seconds;
                return;
            }
        }
    }
}
