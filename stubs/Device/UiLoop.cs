// Stand-in for the phone's UI thread: one thread with a message pump, its SynchronizationContext and
// the MAUI dispatcher over it.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace FenroRo.Device;

public sealed class UiLoop : SynchronizationContext
{
    readonly BlockingCollection<(SendOrPostCallback cb, object? state)> _queue = new();
    public Thread? Thread { get; private set; }

    public override void Post(SendOrPostCallback d, object? state) => _queue.Add((d, state));
    public override void Send(SendOrPostCallback d, object? state)
    {
        if (System.Threading.Thread.CurrentThread == Thread) { d(state); return; }
        using var done = new ManualResetEventSlim();
        Post(s => { try { d(s); } finally { done.Set(); } }, state);
        done.Wait();
    }
    public override SynchronizationContext CreateCopy() => this;

    /// Runs main on the calling thread, pumping posted work until it completes.
    public void Run(Func<Task> main)
    {
        Thread = System.Threading.Thread.CurrentThread;
        SetSynchronizationContext(this);
        var task = main();
        task.ContinueWith(_ => _queue.Add((_ => { }, null)), TaskScheduler.Default);
        while (!task.IsCompleted)
            if (_queue.TryTake(out var item, 50)) Invoke(item);
        Drain();
        task.GetAwaiter().GetResult();
    }

    /// Runs everything queued now.
    public void Drain() { while (_queue.TryTake(out var item)) Invoke(item); }

    static void Invoke((SendOrPostCallback cb, object? state) item)
    {
        try { item.cb(item.state); }
        catch (Exception e) { Console.Error.WriteLine($"[phone] unhandled: {e.GetType().Name}: {e.Message}"); }
    }
}

public sealed class UiDispatcher(UiLoop loop) : IDispatcher
{
    public bool IsDispatchRequired => Thread.CurrentThread != loop.Thread;
    public bool Dispatch(Action action) { loop.Post(_ => action(), null); return true; }
    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        _ = Task.Delay(delay).ContinueWith(_ => loop.Post(_ => action(), null), TaskScheduler.Default);
        return true;
    }
    public IDispatcherTimer CreateTimer() => new UiDispatcherTimer(this);
}

public sealed class UiDispatcherTimer(UiDispatcher dispatcher) : IDispatcherTimer
{
    Timer? _timer;
    public TimeSpan Interval { get; set; }
    public bool IsRepeating { get; set; } = true;
    public bool IsRunning => _timer != null;
    public event EventHandler? Tick;
    public void Start()
    {
        Stop();
        _timer = new Timer(_ => dispatcher.Dispatch(() =>
        {
            if (_timer == null) return;
            Tick?.Invoke(this, EventArgs.Empty);
            if (!IsRepeating) Stop();
        }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
    }
    public void Stop() { _timer?.Dispose(); _timer = null; }
}

/// The same UI dispatcher for every thread, so bindings changed on pool threads reach the UI loop.
public sealed class UiDispatcherProvider(IDispatcher dispatcher) : IDispatcherProvider
{
    /// <summary>
    /// Unlike MAUI, where a thread without a dispatcher gets null, this stub gives every thread the
    /// same dispatcher.
    /// </summary>
    public IDispatcher? GetForCurrentThread() => dispatcher;
}
