namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering {
    using NorvoFen.PlugInConnector;
    using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
    using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
    using NorvoFen.RuntimeBusinessLogic.Code.Sys;
    using NorvoFen.RuntimeBase.Code.Collections;

    /// <summary>
    /// Context available while a page is rendered: the components taking part, plus the page,
    /// project, folder and template entities being processed.
    /// </summary>
    public interface IRenderEnvironment {

        /// <summary>
        /// The only member that can be set; everything else is read-only.
        /// </summary>
        IRenderPlugIn PlugIn { get; set; }

        #region component results

        /// <summary>
        /// These members expose the rendering components and settings in use for the current
        /// render.
        /// </summary>
        IRenderingPipelineExtender PipelineExtender { get; }

        RenderPage Page { get; }

        RenderEngine Engine { get; }

        RenderDispatcher Dispatcher { get; }

        ILogTarget Log { get; }

        VersioningVersion VersioningVersion { get; }

        /// <summary>
        /// When true, local hypertext references will be made absolute.
        /// </summary>
        bool MakeAllRenderedUrlsAbsolute { get; }

        #endregion

        #region Page and Site access

        /// <summary>
        /// These members give access to the entities taking part in the current render.
        /// </summary>
        WebPage WebPage  // Refers to the current webpage entity that is being rendered.
        { get; }

        WebProject WebProject  // Refers to the current webproject entity that is being rendered.
        { get; }

        WebProjectFolder ProjectFolder  // Refers to the current webproject entity folder that is being rendered.
        { get; }

        TemplateProject TemplateProject  // Refers to the current webproject template entity that is being applied while rendering.
        { get; }

        WebSettingsTemplateLink TemplateLink  // Refers to the current webproject template link entity that is being applied while rendering.
        { get; }

        #endregion
    }
}
