// Part of the stand-in for Unity (not Unity's code): the frame loop, Time, Invoke and the
// synchronization context for script async code, written from Unity's documented behaviour.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine.StandIn
{
    // The host's side of the stand-in: steps frames and registers what Unity's assets would hold.
    public static class Engine
    {
        // Stand-in host call: real seconds per frame (game time advances by FrameTime × timeScale).
        public static float FrameTime { get; set; } = 0.02f;

        // Stand-in host call: runs frames on the calling thread.
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame.RunOne();
        }

        // Stand-in host call: steps ceil(seconds / FrameTime) frames.
        public static void Run(float seconds) => Step((int)Math.Ceiling(seconds / FrameTime - 1e-4));

        // Stand-in host call: a scene by name; loading it runs build, and what build makes belongs to it.
        public static void RegisterScene(string name, Action build) => Scenes.Registered[name] = build;

        // Stand-in host call: the asset Resources.LoadAsync finds under path.
        public static void RegisterResource(string path, Object asset) => Resources.Registered[path] = asset;
    }
}

namespace UnityEngine
{
    public class Time
    {
        internal static double s_Time, s_Realtime;
        internal static float s_DeltaTime, s_UnscaledDeltaTime;

        public static float time => (float)s_Time;
        // The fixed step inside FixedUpdate and the physics step, as in Unity.
        public static float deltaTime => Frame.InFixedStep ? fixedDeltaTime : s_DeltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        public static float realtimeSinceStartup => (float)s_Realtime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    internal sealed class PendingInvoke
    {
        internal readonly MonoBehaviour Owner;
        internal readonly string Method;
        internal readonly double Due;
        internal readonly int Frame;

        internal PendingInvoke(MonoBehaviour owner, string method, double due, int frame)
        {
            Owner = owner;
            Method = method;
            Due = due;
            Frame = frame;
        }
    }

    // Runs posted work (await continuations) during the frame, on the thread that steps frames, so
    // `await Task.Yield()` resumes in a later frame as under Unity's synchronization context.
    internal sealed class EngineContext : SynchronizationContext
    {
        internal static readonly EngineContext Instance = new EngineContext();
        private readonly object m_Lock = new object();
        private List<(SendOrPostCallback, object)> m_Queue = new List<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (m_Lock) m_Queue.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object state) => d(state);
        public override SynchronizationContext CreateCopy() => this;

        // Only work posted before this call runs now; what it posts waits for the next frame.
        internal void RunPending()
        {
            List<(SendOrPostCallback, object)> work;
            lock (m_Lock)
            {
                work = m_Queue;
                m_Queue = new List<(SendOrPostCallback, object)>();
            }
            foreach (var (d, state) in work)
            {
                try
                {
                    d(state);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    internal static class Frame
    {
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> Invokes = new List<PendingInvoke>();
        internal static readonly List<(Object obj, double due)> PendingDestroy = new List<(Object, double)>();
        internal static bool InFixedStep;
        internal static int FixedStepCount;
        private static double s_FixedTimeOwed;

        internal static void EnsureContext()
        {
            if (SynchronizationContext.Current != EngineContext.Instance)
                SynchronizationContext.SetSynchronizationContext(EngineContext.Instance);
        }

        // One frame: time, fixed steps (FixedUpdate, physics, WaitForFixedUpdate), Start, Update,
        // scene and resource loads, coroutines, Invoke, async continuations, LateUpdate, destruction.
        internal static void RunOne()
        {
            EnsureContext();
            Time.frameCount++;
            float real = StandIn.Engine.FrameTime;
            Time.s_UnscaledDeltaTime = real;
            Time.s_DeltaTime = real * Time.timeScale;
            Time.s_Time += Time.s_DeltaTime;
            Time.s_Realtime += real;

            s_FixedTimeOwed += Time.s_DeltaTime;
            while (Time.fixedDeltaTime > 0f && s_FixedTimeOwed >= Time.fixedDeltaTime - 1e-6)
            {
                s_FixedTimeOwed -= Time.fixedDeltaTime;
                FixedStep();
            }

            StartPending();
            SendToAll("Update");
            Scenes.Advance();
            Resources.Advance();
            foreach (var c in Coroutines.ToArray())
                if (!c.m_Done && c.ReadyAfterUpdate) c.Advance();
            RunInvokes();
            EngineContext.Instance.RunPending();
            SendToAll("LateUpdate");
            RunPendingDestroy();
        }

        private static void FixedStep()
        {
            InFixedStep = true;
            try
            {
                StartPending();
                SendToAll("FixedUpdate");
                PhysicsStep.Run(Time.fixedDeltaTime);
                FixedStepCount++;
                foreach (var c in Coroutines.ToArray())
                    if (!c.m_Done && c.ReadyAfterFixedStep) c.Advance();
            }
            finally
            {
                InFixedStep = false;
            }
        }

        // Start runs once, before the first FixedUpdate or Update the script takes part in.
        private static void StartPending()
        {
            foreach (var b in Behaviours.ToArray())
            {
                if (b.m_Started || !b.m_EnableSent || b.m_Destroyed) continue;
                b.m_Started = true;
                Messages.Send(b, "Start");
            }
        }

        private static void SendToAll(string message)
        {
            foreach (var b in Behaviours.ToArray())
                if (b.m_Started && b.m_EnableSent && !b.m_Destroyed && Messages.Find(b.GetType(), message) != null)
                    Messages.Send(b, message);
        }

        private static void RunInvokes()
        {
            foreach (var i in Invokes.ToArray())
            {
                if (Time.frameCount <= i.Frame || Time.s_Time < i.Due - 1e-5) continue;
                Invokes.Remove(i);
                if (Object.IsNull(i.Owner)) continue;
                if (Messages.Find(i.Owner.GetType(), i.Method) == null)
                    Debug.LogError($"Trying to Invoke method: {i.Owner.GetType().Name}.{i.Method} couldn't be called.");
                else
                    Messages.Send(i.Owner, i.Method);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (Object.IsNull(obj)) return;
            PendingDestroy.Add((obj, Time.s_Time + Math.Max(0f, delay)));
        }

        private static void RunPendingDestroy()
        {
            var due = PendingDestroy.FindAll(e => Time.s_Time >= e.due - 1e-5);
            PendingDestroy.RemoveAll(e => Time.s_Time >= e.due - 1e-5);
            foreach (var entry in due) Lifecycle.DestroyNow(entry.obj);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in Coroutines.ToArray())
                if (ReferenceEquals(c.m_Owner, owner)) c.Stop();
        }
    }
}
