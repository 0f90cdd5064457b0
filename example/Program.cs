// Plays the host's part: the engine's main thread and a game that starts the library.
using System;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using UnityEngine;

// MainLoop.Start makes the loop the current thread's SynchronizationContext, so it has to come
// before Initialize: the platform provider that Initialize installs throws without a context, as
// the tests show.
var loop = MainLoop.Start();
var mainThread = Thread.CurrentThread;

var bootstrapper = new GameBootstrapper();
bootstrapper.AddConfigurer(new GameConfigurer());
bootstrapper.Initialize();

var score = new UIObservable<string>(v => Console.WriteLine($"  ChangeAction({v}) on main thread: {Thread.CurrentThread == mainThread}"));
score.PropertyChanged += (s, e) => Console.WriteLine($"  PropertyChanged({e.PropertyName}) on main thread: {Thread.CurrentThread == mainThread}");
foreach (var value in args)
{
    Console.WriteLine($"set {value} from a worker thread");
    // The worker's OnUIThread call blocks until a frame runs it, so this thread keeps pumping
    // frames until the worker finishes, and GetResult rethrows anything the worker threw.
    var worker = Task.Run(() => Execute.OnUIThread(() => score.Value = value));
    while (!worker.IsCompleted)
        loop.RunFrame();
    worker.GetAwaiter().GetResult();
    // The first value set is the baseline, so with the arguments 5 and 7 this prints False and
    // then True.
    Console.WriteLine($"  IsDirty: {score.IsDirty}");
}

Application.Quit();

public interface IScoreboard { }

public class Scoreboard : IScoreboard { }

public class GameBootstrapper : UnityBootstrapperBase { }

public class GameConfigurer : ContainerConfigurerBase
{
    public override void Configure(SimpleContainer container)
    {
        container.Singleton<Scoreboard>();
        // Registering the singleton first lets IScoreboard resolve to that same Scoreboard
        // instance.
        container.Interface<IScoreboard, Scoreboard>();
        Console.WriteLine("configure: IScoreboard maps to Scoreboard");
    }

    public override void Start(SimpleContainer container)
    {
        // Start runs only after every configurer's Configure, so IoC can already resolve the
        // mapping here.
        Console.WriteLine($"start: IoC gives {IoC.Get<IScoreboard>().GetType().Name} for IScoreboard");
    }

    public override void Quitting(SimpleContainer container)
    {
        Console.WriteLine("quitting: the configurer's Quitting ran");
    }
}
