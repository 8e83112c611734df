/*
 * Kills a process and all its descendants on Windows. KillProcessTree starts
 * killProcessAndChildren at the root's id. That method asks WMI for every Win32_Process whose
 * ParentProcessID matches, recurses into each child first, and only then kills the process itself,
 * so the deepest processes die before their parents. Errors are logged or swallowed rather than
 * thrown, and entry and exit are traced for each id.
 */
using System;
using System.Diagnostics;
using System.Management;

namespace NorvoFen.Printing.MainConsole.Shared
{
    public static class ProcessUtilities
    {
        #region public members

        public static void KillProcessTree(this Process root)
        {
            killProcessAndChildren(root.Id);
        }

        #endregion

        #region private members

        private static void killProcessAndChildren(int pid) {

            Trace.TraceInformation($"Entering {nameof(killProcessAndChildren)} with PID {pid}.");

            try {

                // An id of 0 or less ends this branch. toInt32 yields 0 for any WMI value it
                // cannot read, so such entries are skipped.
                if(pid <= 0) {
                    return;
                }

                try {
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher
                        ("Select * From Win32_Process Where ParentProcessID=" + pid);
                    foreach (ManagementBaseObject mo in searcher.Get())
                    {
                        killProcessAndChildren(toInt32(mo["ProcessID"]));
                    }

                    try {
                        Trace.TraceInformation($"About to kill process {pid}.");
                        Process proc = Process.GetProcessById(pid);
                        // A process that has already exited makes GetProcessById or Kill throw.
                        // That is ignored so the remaining siblings are still handled.
                        proc.Kill();
                    }
                    catch (Exception) {
                        // Process already exited or cannot be killed.
                    }
                }
                catch (Exception ex) {
                    // eat it because ya know process could be in unstable state and then we get exception here
                    Trace.TraceWarning($"Fehler beim Beenden des Prozesses: {ex}");
                }
            } finally {
                Trace.TraceInformation($"Leaving {nameof(killProcessAndChildren)} with PID {pid}.");
            }
        }

        /// <summary>
        /// Turns a WMI property into an int. It returns 0 for null, DBNull, unparsable text or any
        /// type not listed.
        /// </summary>
        private  static int toInt32(object o){
            if(o == null || o == DBNull.Value){
                return 0;
            }

            if(o is int){
                var r = (int)o;
                return r;
            }

            if(o is long)
            {
                var r = (long)o;
                return (int)r;
            }

            if(o is uint)
            {
                var r = (uint)o;
                return (int)r;
            }

            if(o is byte)
            {
                var r = (byte)o;
                return r;
            }

            var os = o as string;

            if(os != null)
            {
                int r;
                if (!int.TryParse(os, out r))
                {
                    return 0;
                }

                return r;
            }

            return 0;
        }

        #endregion

    }
}
