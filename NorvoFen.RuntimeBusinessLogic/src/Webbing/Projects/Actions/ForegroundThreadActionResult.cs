/*
 * Carries the outcome of an action: a Continue flag, which starts out true, and a Tag holding any
 * extra object.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Actions
{
    public class ForegroundThreadActionResult
    {
        public ForegroundThreadActionResult()
        {
            Continue = true;
        }

        public Boolean Continue { get; set; }
        public Object Tag { get; set; }
    }
}
