using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using SolsaRel.Skinning;

namespace NorvoFen.Tests.SolsaRel
{
    /// <summary>
    /// Runs test bodies on one long-lived STA thread with a message loop, after the program's skin start-up,
    /// as a program's UI thread. (Under Mono, a completion posted to an ended UI thread never arrives, so all
    /// WinForms tests share this one thread.)
    /// </summary>
    internal static class UiThread
    {
        /// <summary>
        /// The WinForms tests share one collection, so they never run side by side.
        /// </summary>
        public const string Collection = "SolsaRel WinForms";

        private static readonly List<System.Windows.Forms.Timer> timers = new List<System.Windows.Forms.Timer>();

        private static readonly Lazy<Control> loop = new Lazy<Control>(startLoop);

        private static Control startLoop()
        {
            Control marshaller = null;
            using (var ready = new ManualResetEventSlim())
            {
                var thread = new Thread(() =>
                {
                    marshaller = new Control();
                    marshaller.CreateControl();
                    ready.Set();
                    Application.Run();
                }) { IsBackground = true, Name = "WinForms test UI thread" };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                ready.Wait();
            }
            return marshaller;
        }

        public static void Run(Action body)
        {
            Exception failure = null;
            var done = new ManualResetEventSlim();
            loop.Value.BeginInvoke(() =>
            {
                // A program's UI thread is a foreground thread (the progress dialogs look at it); between tests the
                // thread is a background one, so that the test process can end.
                Thread.CurrentThread.IsBackground = false;
                try
                {
                    SkinHelper.InitializeAll();
                    body();
                }
                catch (Exception e)
                {
                    failure = e;
                }
                finally
                {
                    foreach (var timer in timers) timer.Dispose();
                    timers.Clear();
                    Thread.CurrentThread.IsBackground = true;
                    done.Set();
                }
            });
            if (!done.Wait(TimeSpan.FromSeconds(60))) throw new TimeoutException("UI thread did not finish.");
            if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
        }

        /// <summary>
        /// Calls the action once, from the message loop, after the given time, unless the test has ended.
        /// </summary>
        public static void After(int milliseconds, Action action)
        {
            var timer = new System.Windows.Forms.Timer { Interval = milliseconds };
            timers.Add(timer);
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
