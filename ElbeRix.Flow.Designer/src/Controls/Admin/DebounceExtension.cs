/*
 * Wraps an action so that rapid calls collapse into one run with the last argument. Each call
 * cancels the pending delay and starts a new one, and only a delay that ran to completion invokes
 * the action. Example: calls at 0 ms and 300 ms with the default 500 give one run at about 800 ms
 * with the second argument.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Controls.Admin
{
    public static class DebounceExtension
    {
        public static Action<T> Debounce<T>(this Action<T> func, int milliseconds = 500)
        {
            // All calls through the returned wrapper share this captured token; separate wrappers
            // debounce independently.
            CancellationTokenSource token = null;

            return arg =>
            {
                token?.Cancel();
                token = new CancellationTokenSource();

                Task.Delay(milliseconds, token.Token).ContinueWith(task =>
                {
                    // A cancelled delay still runs its continuation, but IsCanceled makes it skip
                    // the action. The action runs on a thread-pool thread, not the caller's
                    // thread.
                    if (task.IsCompleted && !task.IsCanceled)
                        func(arg);
                }, TaskScheduler.Default);
            };
        }

        public static Action Debounce(this Action func, int milliseconds = 500)
        {
            CancellationTokenSource token = null;

            return () =>
            {
                token?.Cancel();
                token = new CancellationTokenSource();
                Task.Delay(milliseconds, token.Token).ContinueWith(task =>
                {
                    if (task.IsCompleted && !task.IsCanceled)
                        func();
                }, TaskScheduler.Default);
            };
        }
    }
}
