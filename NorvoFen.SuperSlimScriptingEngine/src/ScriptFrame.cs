/*
 * Carries errors between engine callbacks and the run that caused them: the host error goes in,
 * the script error comes out.
 */
using System.Runtime.ExceptionServices;

namespace NorvoFen.SuperSlimScriptingEngine
{
    internal class ScriptFrame
    {
        public ExceptionDispatchInfo ScriptError { get; set; }
        public ExceptionDispatchInfo HostError { get; set; }
    }
}
