namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering {
    using System.Windows.Forms;
    using NorvoFen.PlugInConnector;
    using NorvoFen.RuntimeBase.Code.Collections;
    using NorvoFen.RuntimeBusinessLogic.Code.Sys;
    /// <summary>
    /// A render progress interface that combines the log-target interfaces with a page counter.
    /// </summary>
    public interface IRenderGui : IProgressLogTarget, ILogTargetAdvanced, ILogTarget, ILogTargetSimple {
        // Provides information over the amount of pages to build so we can show an indication to the user.
        int PageCount { set; }

        // Increases by 1 if a new page is being built so we can show an indication to the user.
        void IncPage();

        /// <summary>
        /// The plug-in host used during rendering.
        /// </summary>
        IPlugInHost PlugInHost { get; }
    }
}
