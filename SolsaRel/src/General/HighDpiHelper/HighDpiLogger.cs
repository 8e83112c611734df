using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace SolsaRel.General.HighDpiHelper
{
    /// <summary>
    /// Traces DPI changes of windows, to follow scaling problems on high-DPI screens.
    /// </summary>
    public static class HighDpiLogger
    {
        public static void LogOnDpiChangedAfterParent(Control control, EventArgs e)
        {
            Trace.TraceInformation("DPI changed after parent: {0} '{1}', {2}, font {3}.",
                control.GetType().Name, control.Name, control.Size, control.Font);
        }
    }
}
