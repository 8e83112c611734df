/*
 * Macro plug-in contract. It receives its log target, processor and GUI updater through write-only
 * setters, and it also takes render and publish events.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Macros {
    using NorvoFen.RuntimeBusinessLogic.Code.Publishing;
    using NorvoFen.RuntimeBusinessLogic.Code.Rendering;
    using NorvoFen.RuntimeBusinessLogic.Code.Sys;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

    public interface IMacroPlugIn : IRenderEvents, IPublishEvents {
        IProgressLogTarget LogTarget { set; }
        IProcessor Processor { set; }
        void OnProcess();
        IGuiUpdater GuiUpdater { set; }
        void RunMacroScript(MacroScript macro);
        void ResetEngine();
        /// <summary>
        /// Returns a bool before a preview of the given path, which OnPreviewed then follows.
        /// </summary>
        bool OnPreviewing(WebProject webProject, string path);
        void OnPreviewed(WebProject webProject, string path);
    }
}
