using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using SolsaRel.Skinning;

namespace NorvoFen.Tests.SolsaRel
{
    /// <summary>
    /// Runs a test body on its own STA thread after the program's skin start-up, as a UI thread.
    /// </summary>
    internal static class UiThread
    {
        /// <summary>
        /// The WinForms tests share one collection, so they never run side by side.
        /// </summary>
        public const string Collection = "SolsaRel WinForms";

        public static void Run(Action body)
        {
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    SkinHelper.InitializeAll();
                    body();
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            if (!thread.Join(TimeSpan.FromSeconds(60))) throw new TimeoutException("UI thread did not finish.");
            if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
        }

        /// <summary>
        /// Calls the action once, from the message loop, after the given time.
        /// </summary>
        public static void After(int milliseconds, Action action)
        {
            var timer = new System.Windows.Forms.Timer { Interval = milliseconds };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                timer.Dispose();
                action();
            };
            timer.Start();
        }
    }
}
