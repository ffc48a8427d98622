// Stands in for the host editor: its thread and timer helpers.
using System;
using System.Threading;
using System.Windows.Threading;

namespace DalviTra
{
    public static class DispatcherHelper
    {
        static Dispatcher uiDispatcher;

        /// <summary>Starts the action on a background thread; the caller is the UI thread.</summary>
        public static Thread ThreadStart(Action action)
        {
            uiDispatcher = uiDispatcher ?? Dispatcher.FromThread(Thread.CurrentThread);
            var thread = new Thread(() => action()) { IsBackground = true };
            thread.Start();
            return thread;
        }

        /// <summary>Runs the action on the UI thread, or at once where there is none.</summary>
        public static void BeginInvoke(Action action)
        {
            var dispatcher = uiDispatcher ?? Dispatcher.FromThread(Thread.CurrentThread);
            if (dispatcher == null)
            {
                action();
                return;
            }
            dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }
    }

    public static class TimerHelper
    {
        /// <summary>Runs the action once, after the delay, on the calling (UI) thread.</summary>
        public static void Deley(int milliseconds, Action action)
        {
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(milliseconds) };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                action();
            };
            timer.Start();
        }
    }
}
