/*
 * Event data that carries the stop mark to edit, plus a Handled flag a handler can set to report
 * that it processed the edit.
 */
using System;

using SolsaRel.Specialized.Gradient.GradientSelection.Configuration;

namespace SolsaRel.Specialized.Gradient.GradientSelection.Frontend
{
    public class DoEditStopMarkEventArgs : EventArgs
    {
        public GradientStopMark StopMark { get; private set; }

        public bool Handled { get; set; }

        public DoEditStopMarkEventArgs(GradientStopMark stopMark)
        {
            StopMark = stopMark;
        }
    }
}
