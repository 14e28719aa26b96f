using System;
using System.Windows.Threading;

namespace Welvidor.WPFAPI.Utils;

public class DispatcherTimeout : DispatcherTimer
{
    /// <summary>
    /// Protected, so instances come only from Timeout, which hooks the tick handler and starts the
    /// timer.
    /// </summary>
    protected DispatcherTimeout(DispatcherPriority priority)
        : base(priority)
    {
    }

    public Action<DispatcherTimeout> Callback { get; set; }

    /// <summary>
    /// Runs the specified action after a certain period of time has passed.
    /// The returned value is the timer spawned for performing the action.
    /// </summary>
    /// <param name="priority">Specifies DispatcherPriority that the delayed call will be scheduled with.</param>
    public static DispatcherTimeout Timeout(DispatcherPriority priority, TimeSpan duration, Action<DispatcherTimeout> callback)
    {
        var result = new DispatcherTimeout(priority)
        {
            Interval = duration,
            Callback = callback
        };
        result.Tick += result.HandleTick;
        result.Start();

        return result;
    }

    private void HandleTick(object sender, EventArgs e)
    {
        // Stopping and unhooking before the callback makes the timer fire only once; a null
        // Callback just lets it lapse.
        Stop();
        Tick -= HandleTick;

        Callback?.Invoke(this);
    }
}
