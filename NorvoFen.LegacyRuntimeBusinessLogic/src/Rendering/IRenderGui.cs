/*
 * A progress and log target for rendering that adds a page count setter and a per-page increment.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Logging;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering
{
    public interface IRenderGui : IProgressLogTarget, ILogTarget
    {
        int PageCount { set; }
        void IncPage();
    }
}
