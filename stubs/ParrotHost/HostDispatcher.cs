// Stand-in for the Windows UI thread's dispatcher: everything runs on the host's one thread, and
// timers and dispatched work run when the host steps.
namespace ParrotHost;

public sealed class HostDispatcherProvider(HostDispatcher dispatcher) : IDispatcherProvider
{
    public IDispatcher GetForCurrentThread() => dispatcher;
}

public sealed class HostDispatcher : IDispatcher
{
    readonly List<HostDispatcherTimer> _timers = new();
    readonly List<Action> _queued = new();

    public bool IsDispatchRequired => false;

    public bool Dispatch(Action action)
    {
        _queued.Add(action);
        return true;
    }

    /// <summary>
    /// Ignores the delay, unlike MAUI: the action runs at the next Step.
    /// </summary>
    public bool DispatchDelayed(TimeSpan delay, Action action) => Dispatch(action);

    public IDispatcherTimer CreateTimer()
    {
        var timer = new HostDispatcherTimer();
        _timers.Add(timer);
        return timer;
    }

    public void Step()
    {
        var queued = _queued.ToArray();
        _queued.Clear();
        foreach (var action in queued) action();
        foreach (var timer in _timers.ToArray()) timer.Fire();
    }
}

public sealed class HostDispatcherTimer : IDispatcherTimer
{
    public TimeSpan Interval { get; set; }
    public bool IsRepeating { get; set; } = true;
    public bool IsRunning { get; private set; }
    public event EventHandler Tick;

    public void Start() => IsRunning = true;
    public void Stop() => IsRunning = false;

    /// <summary>
    /// Fires on each Step regardless of Interval, unlike MAUI's timers.
    /// </summary>
    internal void Fire()
    {
        if (!IsRunning) return;
        IsRunning = IsRepeating;
        Tick?.Invoke(this, EventArgs.Empty);
    }
}
