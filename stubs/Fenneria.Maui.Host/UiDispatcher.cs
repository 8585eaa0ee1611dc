// Stand-in for the MAUI platform's UI-thread dispatcher.
using Microsoft.Maui.Dispatching;
using BlazorDispatcher = Microsoft.AspNetCore.Components.Dispatcher;

namespace Fenneria.Maui.Host;

/// <summary>MAUI's IDispatcher on top of Blazor's, so MainThread, bindings and components share one "UI thread" as on a device.</summary>
public sealed class UiDispatcher(BlazorDispatcher blazor) : IDispatcher, IDispatcherProvider
{
    public BlazorDispatcher Blazor { get; } = blazor;
    public bool IsDispatchRequired => !Blazor.CheckAccess();
    public bool Dispatch(Action action) { _ = Blazor.InvokeAsync(action); return true; }
    public bool DispatchDelayed(TimeSpan delay, Action action) { _ = Task.Delay(delay).ContinueWith(_ => Dispatch(action)); return true; }
    public IDispatcherTimer CreateTimer() => new UiTimer(this);
    /// <summary>
    /// Returns this on every thread, unlike MAUI, which gives null on a thread that has no
    /// dispatcher.
    /// </summary>
    public IDispatcher? GetForCurrentThread() => this;
}

sealed class UiTimer(IDispatcher ui) : IDispatcherTimer
{
    private Timer? _timer;
    public TimeSpan Interval { get; set; }
    public bool IsRepeating { get; set; } = true;
    public bool IsRunning => _timer is not null;
    public event EventHandler? Tick;
    public void Start()
    {
        Stop();
        _timer = new Timer(_ => ui.Dispatch(() => { if (!IsRepeating) Stop(); Tick?.Invoke(this, EventArgs.Empty); }),
            null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
    }
    public void Stop() { _timer?.Dispose(); _timer = null; }
}
