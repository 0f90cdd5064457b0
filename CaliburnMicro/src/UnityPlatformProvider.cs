namespace Caliburn.Micro
{
    using System;
    using System.Threading.Tasks;
    using System.Threading;

    /// <summary>
    /// Provides platform specific functionalty using UI / Application specific threading.
    /// </summary>
    public class UnityPlatformProvider : DefaultPlatformProvider
    {
        private readonly SynchronizationContext synchronizationContext;

        private static Thread mainThread;

        /// <summary>
        /// Must be constructed on the main thread: it captures the current context and marks this
        /// thread as the main thread for all instances.
        /// </summary>
        private UnityPlatformProvider(SynchronizationContext synchronizationContext)
        {
            this.synchronizationContext = synchronizationContext ?? throw new ArgumentNullException(nameof(synchronizationContext));
            mainThread = Thread.CurrentThread;
        }

        public UnityPlatformProvider() : this(SynchronizationContext.Current)
        {
        }

        /// <summary>
        /// Determines whether the framework is in design-time mode.
        /// </summary>
        public override bool InDesignMode
        {
            get
            {
                // Design mode is the editor while not playing, in any build.
                return !UnityEngine.Application.isPlaying;
            }
        }

        /// <summary>
        /// Begins invoking the specified operation on the UI/application thread.
        /// </summary>
        /// <param name="action">The operation.</param>
        public override void BeginOnUIThread(System.Action action)
        {
            synchronizationContext.Post(s => action(), null);
        }

        public Task OnUIThreadAsync(System.Action action)
        {
            var completionSource = new TaskCompletionSource<bool>();
            // Errors surface through the returned task instead of the posting thread.
            synchronizationContext.Post(s =>
            {
                try
                {
                    UnitySafeInvoke(action);

                    completionSource.SetResult(true);
                }
                catch (TaskCanceledException)
                {
                    completionSource.SetCanceled();
                }
                catch (Exception ex)
                {
                    completionSource.SetException(ex);
                }
            }, null);

            return completionSource.Task;
        }

        /// <summary>
        /// Starts the work on the main thread, skipping a destroyed target as UnitySafeInvoke does;
        /// the returned task ends when the work's task ends and carries its error or cancellation.
        /// </summary>
        public override Task OnUIThreadAsync(Func<Task> action)
        {
            var completionSource = new TaskCompletionSource<bool>();
            synchronizationContext.Post(async s =>
            {
                try
                {
                    if (action.Target == null || !IsUnityDestroyed(action.Target))
                        await action();

                    completionSource.SetResult(true);
                }
                catch (OperationCanceledException)
                {
                    completionSource.SetCanceled();
                }
                catch (Exception ex)
                {
                    completionSource.SetException(ex);
                }
            }, null);

            return completionSource.Task;
        }

        /// <summary>
        /// Invokes on the UI thread.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        public override void OnUIThread(System.Action action)
        {
            // Direct calls on the main thread skip the destroyed-target check.
            if (CheckAccess())
            {
                action();
            }
            else
            {
                // Blocks the caller until the action has run on the main thread.
                synchronizationContext.Send(s => UnitySafeInvoke(action), null);
            }
        }

        private bool CheckAccess()
        {
            return SynchronizationContext.Current == synchronizationContext;
        }

        private static void UnitySafeInvoke(System.Action action)
        {
            var target = action.Target;

            // Static lambdas have no target and always run.
            if (target != null && IsUnityDestroyed(target))
            {
                return;
            }

            action();
        }

        public static bool IsUnityDestroyed(object obj)
        {
            // Engine objects compare equal to null once destroyed, even while the reference is
            // still held.
            if (obj is UnityEngine.Object o)
            {
                if (o == null)
                    return true;

                if (obj is UnityEngine.Component c)
                {
                    // Off the main thread only the overloaded null check is used; gameObject is
                    // read on the main thread only.
                    if (mainThread == null || mainThread != Thread.CurrentThread)
                        return c == null;

                    if (c == null)
                        return true;

                    return c.gameObject == null;
                }
            }

            return false;
        }
    }
}
