// Stand-in for the Unity engine (not Unity's code): the player loop that the host drives — life cycle
// messages, coroutines, fixed-step frames, the SynchronizationContext for async handlers, scene loading.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int waitFrame;
        internal float waitTime;
        internal Coroutine waitFor;
    }

    /// <summary>Runs posted continuations during the frames, as Unity's context does; a frame waits for
    /// the async void handlers in flight (file reads and writes) so that runs repeat.</summary>
    public sealed class FrameContext : SynchronizationContext
    {
        readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> queue = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();
        readonly SemaphoreSlim signal = new SemaphoreSlim(0);
        int pending;

        public override void Post(SendOrPostCallback d, object state) { queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state)); signal.Release(); }
        /// <summary>
        /// Runs the callback on the calling thread; Unity's context does so only on the main thread
        /// and otherwise blocks until the main thread has run it.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state) { d(state); }
        public override void OperationStarted() { Interlocked.Increment(ref pending); }
        public override void OperationCompleted() { Interlocked.Decrement(ref pending); signal.Release(); }
        public override SynchronizationContext CreateCopy() { return this; }

        internal void Drain()
        {
            while (true)
            {
                while (queue.TryDequeue(out var item))
                {
                    try { item.Key(item.Value); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                // While async void handlers are still in flight, each wait lasts up to 5 s for a
                // post or a completion, so one frame can block; Unity's context never holds a
                // frame for them.
                if (Volatile.Read(ref pending) <= 0 || !signal.Wait(5000)) return;
            }
        }
    }

    public static class Runtime
    {
        public const float FrameTime = 1f / 30f;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<MonoBehaviour> updatable = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> messages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        internal static int hold;
        static bool building;
        static FrameContext context = new FrameContext();

        public static int frameCount { get; private set; }
        public static bool quitRequested { get; internal set; }
        public static string activeScene { get; private set; }
        public static readonly List<string> errors = new List<string>();
        public static IReadOnlyList<GameObject> Roots { get { return roots; } }

        public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }

        /// <summary>Destroys every object, DontDestroyOnLoad ones too, and starts the clock again.</summary>
        public static void Reset()
        {
            foreach (var go in roots.ToArray()) DestroyNow(go);
            roots.Clear(); destroyQueue.Clear(); updatable.Clear(); coroutines.Clear(); errors.Clear();
            frameCount = 0; Time.time = 0; quitRequested = false; hold = 0; building = false;
            Input.Reset();
            context = new FrameContext();
            SynchronizationContext.SetSynchronizationContext(context);
        }

        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out var builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded");
                return;
            }
            // The old scene is destroyed and the new one built at once, within this call; Unity's
            // LoadScene finishes loading in the next frame.
            foreach (var go in roots.ToArray())
                if (!go.dontDestroy) DestroyNow(go);
            activeScene = name;
            Build(builder);
        }

        /// <summary>Awake and OnEnable wait until the builder has made the whole scene.</summary>
        public static void Build(Action builder)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            building = true;
            try { builder(); }
            finally { building = false; }
            foreach (var go in roots.ToArray()) RefreshActive(go);
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !quitRequested; i++) Frame();
        }

        public static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            foreach (var b in updatable.ToArray())
            {
                if (b.started || !b.live || b.destroyed) continue;
                b.started = true;
                if (Send(b, "Start") is IEnumerator routine) StartCoroutine(b, routine);
            }
            foreach (var b in updatable.ToArray())
                if (b.started && b.live && !b.destroyed) Send(b, "Update");
            context.Drain();
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed) { co.done = true; continue; }
                if (frameCount < co.waitFrame || Time.time < co.waitTime - 0.0001f) continue;
                if (co.waitFor != null && !co.waitFor.done) continue;
                Step(co);
            }
            coroutines.RemoveAll(c => c.done);
            while (destroyQueue.Count > 0)
            {
                var list = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            Input.EndFrame();
            frameCount++;
            // Time.time follows the frame count in fixed 1/30 s steps, for example 0.5 after 15
            // frames, not the real elapsed time as in Unity.
            Time.time = frameCount * FrameTime;
        }

        // ---- life cycle

        static MethodInfo Message(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            if (!messages.TryGetValue(key, out var m))
            {
                for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = m;
            }
            return m;
        }

        static object Send(MonoBehaviour b, string name)
        {
            var m = Message(b.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Register(Component c)
        {
            // Only Start and Update are ever sent by the loop; a script with only LateUpdate or
            // FixedUpdate is never registered, unlike Unity, which calls those too.
            if (c is MonoBehaviour b && (Message(b.GetType(), "Start") != null || Message(b.GetType(), "Update") != null))
                updatable.Add(b);
        }

        /// <summary>Brings every script under go in line with its state: Awake once when first active in
        /// the hierarchy, OnEnable/OnDisable on every change; an inactive object's coroutines stop.</summary>
        internal static void RefreshActive(GameObject go)
        {
            if (building || hold > 0 || go.destroyed) return;
            var list = new List<MonoBehaviour>();
            Collect(go.transform, list);
            foreach (var b in list)
            {
                if (b.destroyed) continue;
                if (!b.awoken && b.gameObject.activeInHierarchy)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
                bool live = b.awoken && !b.destroyed && b.isActiveAndEnabled;
                if (live != b.live)
                {
                    b.live = live;
                    Send(b, live ? "OnEnable" : "OnDisable");
                }
                if (!b.gameObject.activeInHierarchy) StopCoroutines(b);
            }
        }

        static void Collect(Transform t, List<MonoBehaviour> list)
        {
            foreach (var c in t.gameObject.components)
                if (c is MonoBehaviour b) list.Add(b);
            foreach (var child in t.children.ToArray()) Collect(child, list);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                Transform t = go.transform;
                DestroyTree(go);
                if (t.m_Parent != null) t.m_Parent.children.Remove(t);
                else roots.Remove(go);
            }
            else if (o is Component c && !(c is Transform))
            {
                Kill(c);
                c.gameObject.components.Remove(c);
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToArray()) Kill(c);
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            go.destroyed = true;
        }

        static void Kill(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.live) { b.live = false; Send(b, "OnDisable"); }
                if (b.awoken) Send(b, "OnDestroy");
                StopCoroutines(b);
                updatable.Remove(b);
            }
            c.destroyed = true;
        }

        // ---- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext()) { co.done = true; return; }
            }
            catch (Exception e) { co.done = true; Debug.LogException(e); return; }
            if (co.done) return;
            co.waitFrame = frameCount + 1;
            co.waitTime = 0;
            co.waitFor = null;
            object y = co.routine.Current;
            if (y is WaitForSeconds w) co.waitTime = Time.time + w.m_Seconds;
            else if (y is Coroutine c) co.waitFor = c;
            else if (y is IEnumerator e) co.waitFor = StartCoroutine(co.owner, e);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines)
                if (co.owner == (object)owner) co.done = true;
        }
    }
}
