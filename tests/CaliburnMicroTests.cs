/*
 * Tests for the Unity start-up path, the container's interface mappings, main-thread marshalling
 * and UIObservable. Each marshalling test installs a MainLoop on the test thread and gives work to
 * a worker thread. It then pumps frames until the worker finishes, because a Send from the worker
 * only returns once a frame has run it. Logging configurers record their hook calls in a shared
 * list, so the order of calls across several configurers can be checked.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// IoC, PlatformProvider and the engine's Application are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Caliburn.Micro.Tests
{
    public interface IGreeter { }
    public class Greeter : IGreeter { }
    public class LoudGreeter : IGreeter { }

    public class GameBootstrapper : UnityBootstrapperBase { }

    /// <summary>
    /// Each hook appends "name hook" to a list shared between configurers, which lets the order of
    /// calls across configurers be asserted.
    /// </summary>
    public class LoggingConfigurer : ContainerConfigurerBase
    {
        readonly string name;
        readonly List<string> log;

        public LoggingConfigurer(string name, List<string> log)
        {
            this.name = name;
            this.log = log;
        }

        public override void Configure(SimpleContainer container) => log.Add(name + " configure");

        public override void Start(SimpleContainer container) => log.Add(name + " start");

        public override void Quitting(SimpleContainer container) => log.Add(name + " quitting");
    }

    public class GreeterConfigurer : LoggingConfigurer
    {
        public GreeterConfigurer(string name, List<string> log) : base(name, log) { }

        /// <summary>
        /// The registrations come before the logging call, so the Greeter mappings already exist
        /// when this configurer's entry is logged.
        /// </summary>
        public override void Configure(SimpleContainer container)
        {
            container.Singleton<Greeter>();
            container.Interface<IGreeter, Greeter>();
            base.Configure(container);
        }
    }

    public class Counter : Component
    {
        public int Runs;

        public void Run() => Runs++;

        /// <summary>
        /// RunAsync completes synchronously, so a finished task alone cannot tell whether Run was
        /// called; the Runs count has to be checked as well.
        /// </summary>
        public Task RunAsync()
        {
            Run();
            return Task.CompletedTask;
        }
    }

    public class StartUpTests
    {
        [Fact]
        public void InitializeRunsEveryConfigureBeforeAnyStartAndQuitRunsQuitting()
        {
            // The context must exist before Initialize, which installs a UnityPlatformProvider
            // that needs one.
            MainLoop.Start();
            var log = new List<string>();
            var bootstrapper = new GameBootstrapper();
            bootstrapper.AddConfigurer(new LoggingConfigurer("a", log));
            bootstrapper.AddConfigurer(new GreeterConfigurer("b", log));

            bootstrapper.Initialize();

            // Every Configure runs, in the order the configurers were added, before any Start
            // runs.
            Assert.Equal(new[] { "a configure", "b configure", "a start", "b start" }, log);
            Assert.IsType<UnityPlatformProvider>(PlatformProvider.Current);
            Assert.Same(IoC.Get<Greeter>(), IoC.Get<IGreeter>());
            Assert.Single(IoC.GetAllInstances(typeof(IGreeter)));

            Application.Quit();

            // The first four entries come from Initialize, so GetRange(4, 2) picks out exactly the
            // two quitting calls that Quit triggers.
            Assert.Equal(new[] { "a quitting", "b quitting" }, log.GetRange(4, 2));
        }
    }

    public class InterfaceRegistrationTests
    {
        [Fact]
        public void InterfaceGivesTheImplementationsOwnSingleton()
        {
            var container = new SimpleContainer();
            container.Singleton<Greeter>();
            container.Interface<IGreeter, Greeter>();

            Assert.Same(container.GetInstance<Greeter>(), container.GetInstance<IGreeter>());
            Assert.Same(container.GetInstance<IGreeter>(), container.GetInstance<IGreeter>());
        }

        [Fact]
        public void KeyedMappingStandsApartFromTheDefaultAndKeepsPerRequestLifetime()
        {
            var container = new SimpleContainer();
            container.Singleton<Greeter>();
            container.PerRequest<LoudGreeter>();
            container.Interface<IGreeter, Greeter>();
            // The keyed mapping leaves the unkeyed IGreeter on Greeter, and LoudGreeter keeps its
            // per-request lifetime, so two lookups under "loud" give different objects.
            container.RegisterInterface(typeof(IGreeter), "loud", typeof(LoudGreeter));

            Assert.IsType<Greeter>(container.GetInstance<IGreeter>());
            var loud = container.GetInstance<IGreeter>("loud");
            Assert.IsType<LoudGreeter>(loud);
            Assert.NotSame(loud, container.GetInstance<IGreeter>("loud"));
        }
    }

    public class MainThreadTests
    {
        MainLoop loop;
        Thread mainThread;

        // Started in each test, since xunit puts its own context on the thread around the test.
        void StartEngine()
        {
            loop = MainLoop.Start();
            mainThread = Thread.CurrentThread;
            // These tests skip the bootstrapper, so the provider is set directly while the loop is
            // this thread's context.
            PlatformProvider.Current = new UnityPlatformProvider();
        }

        void OnWorker(Action work)
        {
            var worker = Task.Run(work);
            // Without these frames, a Send from the worker would wait forever for the main thread.
            while (!worker.IsCompleted)
                loop.RunFrame();
            worker.GetAwaiter().GetResult();
        }

        class Model : PropertyChangedBase { }

        [Fact]
        public void WorkFromAnyThreadRunsOnTheMainThread()
        {
            StartEngine();
            Thread ranOn = null, notifiedOn = null, begunOn = null, ranAtOnce = null;
            var model = new Model();
            model.PropertyChanged += (s, e) => notifiedOn = Thread.CurrentThread;

            // OnUIThread blocks the worker until a frame has run it, while BeginOnUIThread only
            // queues work, which can still be waiting when the worker ends.
            OnWorker(() =>
            {
                Execute.OnUIThread(() => ranOn = Thread.CurrentThread);
                model.NotifyOfPropertyChange("Name");
                Execute.BeginOnUIThread(() => begunOn = Thread.CurrentThread);
            });
            // Called on the main thread itself, so the test expects it to run without waiting for
            // a frame.
            Execute.OnUIThread(() => ranAtOnce = Thread.CurrentThread);
            var task = Execute.OnUIThreadAsync(() => Task.CompletedTask);
            // This frame runs the queued BeginOnUIThread work and the async delegate, and only
            // then can the task complete.
            loop.RunFrame();

            Assert.Same(mainThread, ranOn);
            Assert.Same(mainThread, notifiedOn);
            Assert.Same(mainThread, begunOn);
            Assert.Same(mainThread, ranAtOnce);
            Assert.Equal(TaskStatus.RanToCompletion, task.Status);
            Assert.False(Execute.InDesignMode);
        }

        [Fact]
        public void OnUIThreadAsyncReportsErrorsAndCancellationThroughItsTask()
        {
            StartEngine();
            var failed = Execute.OnUIThreadAsync(() => throw new InvalidOperationException("boom"));
            var canceled = Execute.OnUIThreadAsync(() => Task.FromCanceled(new CancellationToken(true)));
            loop.RunFrame();

            // A delegate that throws faults the task instead of throwing on the frame, and a
            // canceled inner task cancels the outer one.
            Assert.IsType<InvalidOperationException>(failed.Exception.InnerException);
            Assert.True(canceled.IsCanceled);
        }

        [Fact]
        public void WorkOfADestroyedComponentOrOfOneOnADestroyedGameObjectIsSkipped()
        {
            StartEngine();
            var destroyed = new GameObject().AddComponent<Counter>();
            var orphan = new GameObject().AddComponent<Counter>();
            var alive = new GameObject().AddComponent<Counter>();
            // Destroying the GameObject rather than the component covers the case where the
            // component itself stays alive but its owner does not.
            UnityEngine.Object.Destroy(destroyed);
            UnityEngine.Object.Destroy(orphan.gameObject);

            OnWorker(() =>
            {
                Execute.OnUIThread(destroyed.Run);
                Execute.OnUIThread(orphan.Run);
                Execute.OnUIThread(alive.Run);
            });
            // Skipped work still completes its task normally instead of faulting or canceling it.
            var skipped = Execute.OnUIThreadAsync(orphan.RunAsync);
            loop.RunFrame();

            Assert.Equal(0, destroyed.Runs);
            Assert.Equal(0, orphan.Runs);
            Assert.Equal(1, alive.Runs);
            Assert.Equal(TaskStatus.RanToCompletion, skipped.Status);
        }

        [Fact]
        public void ProviderNeedsASynchronizationContext()
        {
            Exception error = null;
            // A fresh thread has no SynchronizationContext, and Record.Exception catches the
            // constructor's exception on that thread so it can be checked once the thread has
            // joined.
            var thread = new Thread(() => error = Record.Exception(() => new UnityPlatformProvider()));
            thread.Start();
            thread.Join();

            Assert.IsType<ArgumentNullException>(error);
        }
    }

    public class UIObservableTests
    {
        [Fact]
        public void SettingValueNotifiesThenRunsChangeActionAndTracksDirtiness()
        {
            var seen = new List<string>();
            var value = new UIObservable<int>(v => seen.Add("action " + v));
            value.PropertyChanged += (s, e) => seen.Add("changed " + e.PropertyName);

            value.Value = 5;
            // Setting 5 establishes the baseline, so the value is not dirty; setting 7 then
            // differs from 5 and makes it dirty.
            Assert.False(value.IsDirty);
            value.Value = 7;
            Assert.True(value.IsDirty);
            // The implicit conversion reads the current value, 7, before ResetDirtyFlag makes 7
            // the new baseline.
            int current = value;
            value.ResetDirtyFlag();

            // On each set, PropertyChanged fires before the change action runs.
            Assert.Equal(new[] { "changed Value", "action 5", "changed Value", "action 7" }, seen);
            Assert.Equal(7, current);
            Assert.False(value.IsDirty);
        }

        [Fact]
        public void AConstructorsValueIsTheBaselineNotTheFirstSet()
        {
            var value = new UIObservable<int>(3);
            value.Value = 4;
            Assert.True(value.IsDirty);
            // Returning to the constructor's value, 3, clears the dirty flag again; for strings,
            // setting null differs from "a" and counts as dirty.
            value.Value = 3;
            Assert.False(value.IsDirty);

            var text = new UIObservable<string>("a");
            text.Value = null;
            Assert.True(text.IsDirty);
        }

        [Fact]
        public void AfterCleanupSettingValueStillRunsChangeActionButNotifiesNoOldHandler()
        {
            var seen = new List<string>();
            var value = new UIObservable<int>(v => seen.Add("action " + v));
            value.PropertyChanged += (s, e) => seen.Add("changed");
            // Cleanup drops the PropertyChanged handlers but keeps the change action, so only
            // "action 5" is recorded.
            value.Cleanup();

            value.Value = 5;

            Assert.Equal(new[] { "action 5" }, seen);
        }
    }
}
