namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering {
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
    using NorvoFen.RuntimeBusinessLogic.Code.Sys;
    using NorvoFen.RuntimeBase.Code.Collections;

    /// <summary>
    /// Hooks around a build. They receive the log target, the project, whether all pages are built
    /// and the page IDs; the before hook returns a bool.
    /// </summary>
    public interface IRenderEvents {

        bool OnBuilding(IProgressLogTarget logTarget, WebProject webProject, bool buildAll, IntCollection pageIDs);

        void OnBuilt(IProgressLogTarget logTarget, WebProject webProject, bool buildAll, IntCollection pageIDs);
    }
}
