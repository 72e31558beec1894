using System;
using System.Drawing;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Extensions
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    public static class FormExtensions
    {
        /// <summary>
        /// For running a function without declaring the type of the input argument
        /// and which is declared on a delegate in a ui-thread. In effect 'Form_[...]' 
        /// is then allowed to be a non-static function and access its object.
        /// </summary>
        /// <typeparam name="T">Type of the functions argument</typeparam>
        /// <param name="form">Form on which the function is declared</param>
        /// <param name="func">Function to run</param>
        /// <param name="arg">Argument for the function</param>
        public static void RunFuncTask<T>(this Form form, Func<T, Task> func, T arg)
        {
            // Async lambda as Action is fire-and-forget, so exceptions from func are not returned
            // to the caller.
            Action bar = async () => await func(arg);

            // Invoke blocks until the delegate starts on the UI thread, but not until func
            // completes.
            if (form.InvokeRequired)
                form.Invoke(bar);
            else
                bar();
        }

        /// <summary>
        /// For running a function without declaring the type of the input argument
        /// and which is declared on a delegate. In effect 'Form_[...]' 
        /// is then allowed to be a non-static function and access its object.
        /// </summary>
        /// <typeparam name="T">Type of the functions argument</typeparam>
        /// <param name="form">Form on which the function is declared</param>
        /// <param name="func">Function to run</param>
        /// <param name="arg">Argument for the function</param>
        public static Task RunFuncTaskAsync<T>(this Form form, Func<T, Task> func, T arg)
        {
            if (!form.InvokeRequired)
                return func(arg);

            // The returned task ends when func completes on the UI thread and carries func's
            // exceptions.
            return Task.Run(() => (Task) form.Invoke(new Func<Task>(() => func(arg))));
        }

        /// <summary>
        /// For running a function without declaring the type of the input argument
        /// and which is declared on a delegate. In effect 'Form_[...]' 
        /// is then allowed to be a non-static function and access its object.
        /// </summary>
        /// <param name="form">Form on which the function is declared</param>
        /// <param name="func">Function to run</param>
        public static Task RunFuncTaskAsync(this Form form, Func<Task> func)
        {
            if (!form.InvokeRequired)
                return func();

            // Same completion rule as the generic overload.
            return Task.Run(() => (Task)form.Invoke(new Func<Task>(() => func())));
        }

        /// <summary>
        /// Repositions the form to the center of its current screen (which should be the primary screen).
        /// </summary>
        /// <param name="form"></param>
        public static void Reposition(this Form form)
        {
            var currentScreen = Screen.FromControl(form);

            // Centers inside the working area's size only, ignoring its X and Y, so on a screen
            // whose working area does not start at 0,0 the form lands off-center. Example: 1920
            // width, 800 client width gives X 560.
            form.Location = new Point(
                (currentScreen.WorkingArea.Width - form.ClientSize.Width) / 2,
                (currentScreen.WorkingArea.Height - form.ClientSize.Height) / 2);

            // dimensions from location and clientSize are based on the outer bounds of the display, so need to correct them after the location change
            if (currentScreen.WorkingArea.Width < form.ClientSize.Width)
                form.ClientSize = new Size(currentScreen.WorkingArea.Width, form.ClientSize.Height);
            // Shrinks the form so it fits the working area, keeping the other dimension as it is.
            if (currentScreen.WorkingArea.Height < form.ClientSize.Height)
                form.ClientSize = new Size(form.ClientSize.Width, currentScreen.WorkingArea.Height);
        }
    }
}
