// Stand-in for the platform's UI thread: one thread runs posted work in order (the app's awaits
// come back here), and a dispatcher and timers that post to it.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace MauiHost;

public class MainLoop : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    private readonly BlockingCollection<Action> _work = new();
    private readonly int _threadId = Environment.CurrentManagedThreadId;

    /// <summary>Unhandled exceptions of posted work (a platform would crash or log them).</summary>
    public event Action<Exception>? Error;

    public override void Post(SendOrPostCallback d, object? state) => _work.Add(() => d(state));

    public override void Send(SendOrPostCallback d, object? state)
    {
        if (!IsDispatchRequired) d(state);
        else { using var done = new ManualResetEventSlim(); Post(_ => { try { d(state); } finally { done.Set(); } }, null); done.Wait(); }
    }

    /// <summary>Runs posted work until none has come for the given time.</summary>
    public void RunUntilQuiet(TimeSpan quiet)
    {
        while (_work.TryTake(out var action, quiet)) Run(action);
    }

    /// <summary>Runs posted work for the given time.</summary>
    public void RunFor(TimeSpan time)
    {
        var end = DateTime.UtcNow + time;
        for (var left = time; left > TimeSpan.Zero; left = end - DateTime.UtcNow)
            if (_work.TryTake(out var action, left)) Run(action);
    }

    private void Run(Action action)
    {
        try { action(); }
        catch (Exception ex) { Error?.Invoke(ex); }
    }

    public bool IsDispatchRequired => Environment.CurrentManagedThreadId != _threadId;

    public bool Dispatch(Action action) { _work.Add(action); return true; }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        _ = Task.Delay(delay).ContinueWith(_ => _work.Add(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new LoopTimer(this);

    public IDispatcher? GetForCurrentThread() => this;

    private class LoopTimer(MainLoop loop) : IDispatcherTimer
    {
        private Timer? _timer;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer != null;
        public event EventHandler? Tick;

        public void Start()
        {
            Stop();
            _timer = new Timer(_ => loop.Dispatch(() =>
            {
                if (!IsRunning) return;
                if (!IsRepeating) Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
