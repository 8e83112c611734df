namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers
{
    using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

    /// <summary>
    /// Base class for managers performing file operations on a web project.
    /// </summary>
    public class WebFileOperationManagerBase : WebManagerBase
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the WebFileOperationManagerBase class
        /// </summary>
        /// <param name="webProject">The web project to work on</param>
        public WebFileOperationManagerBase(WebProject webProject)
            : base(webProject)
        {
        }

        #endregion
    }
}
