/*
 * Sleeps the calling thread while letting a Cancelable interrupt a long wait: waits of a second or
 * more are cut into one-second slices, with a cancellation check after each slice.
 */
using System;
using System.Threading;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers
{
    public static class CancelExtensions
    {
        public static void SleepIntelligent(this Cancelable cancelable, TimeSpan sleep)
        {
            SleepIntelligent(cancelable, (int)sleep.TotalMilliseconds);
        }

        private static void SleepIntelligent(this Cancelable cancelable, int sleepMS)
        {
            if (sleepMS <= 0)
                return;

            // With a null cancelable, or a wait under 1000 ms, it sleeps once without any check.
            // Example: 2500 ms gives two 1000 ms slices, each followed by a check, then 500 ms and
            // a final check.
            if (cancelable == null || sleepMS < 1000)
            {
                Thread.Sleep(sleepMS);
            }
            else
            {
                var rem = sleepMS % 1000;
                var quot = sleepMS / 1000;
                for (var ct = 0; ct < quot; ct++)
                {
                    Thread.Sleep(1000);
                    CancelHelper.CheckThrowCancel(cancelable);
                }
                Thread.Sleep(rem);
                CancelHelper.CheckThrowCancel(cancelable);
            }
        }
    }
}
