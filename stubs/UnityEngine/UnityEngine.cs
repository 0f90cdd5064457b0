// Stand-in for the Unity engine (the engine can't be had here): only the members this project
// calls, plus a main loop that a host drives frame by frame. It renders nothing.
namespace UnityEngine
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.ExceptionServices;
    using System.Threading;

    public static class Application
    {
        // The stand-in is a player, never the editor, so it is always playing.
        public static bool isPlaying => true;

        public static event Action quitting;

        public static void Quit()
        {
            quitting?.Invoke();
        }
    }

    /// <summary>
    /// A destroyed object compares equal to null while references to it are still held.
    /// </summary>
    public class Object
    {
        bool destroyed;

        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
        }

        static bool IsNull(Object obj) => ReferenceEquals(obj, null) || obj.destroyed;

        public static bool operator ==(Object x, Object y) => IsNull(x) ? IsNull(y) : !IsNull(y) && ReferenceEquals(x, y);

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => other is Object o && this == o;

        public override int GetHashCode() => base.GetHashCode();
    }

    public class GameObject : Object
    {
        public T AddComponent<T>() where T : Component, new()
        {
            return new T { gameObject = this };
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    /// <summary>
    /// The engine's main loop: set on the thread that plays the main thread; posted work waits
    /// for the next frame, and a Send from another thread blocks until that frame has run it.
    /// </summary>
    public sealed class MainLoop : SynchronizationContext
    {
        readonly Queue<Action> work = new Queue<Action>();

        public static MainLoop Start()
        {
            var loop = new MainLoop();
            SetSynchronizationContext(loop);
            return loop;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (work)
                work.Enqueue(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Current == this)
            {
                d(state);
                return;
            }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(s =>
                {
                    try { d(s); }
                    catch (Exception ex) { error = ExceptionDispatchInfo.Capture(ex); }
                    finally { done.Set(); }
                }, state);
                done.Wait();
            }
            error?.Throw();
        }

        /// <summary>
        /// Runs the work queued before this frame; work queued meanwhile waits for the next one.
        /// </summary>
        public void RunFrame()
        {
            int count;
            lock (work)
                count = work.Count;
            for (; count > 0; count--)
            {
                Action next;
                lock (work)
                    next = work.Dequeue();
                next();
            }
        }
    }
}
