/*
 * Carries one publishing request to event handlers: the progress log target, the web project,
 * whether everything is published and which file paths are meant. These values are fixed when the
 * object is built; only Cancel can be changed, so a handler can set it for the code that raised
 * the event to read afterwards.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Publishing
{
    using System.Diagnostics.CodeAnalysis;
    using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
    using NorvoFen.RuntimeBusinessLogic.Code.Sys;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
    using System;

    public class PublishingEventArgs : EventArgs
    {
        #region constructors
        #region PublishingEventArgs(logTarget, webProject, publishAll, filePaths)

      [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
      public PublishingEventArgs(IProgressLogTarget logTarget, WebProject webProject, bool publishAll, string[] filePaths)
        {
            _logTarget = logTarget;
            _webProject = webProject;
            _publishAll = publishAll;
            _filePaths = filePaths;
        }

		#endregion
		#endregion
		/*---------------------------------------------------------------------------------------*/
		#region Cancel

		public bool Cancel
		{
			// Auto-property that starts as false until a handler sets it.
			get;
			set;
		}

		#endregion
        #region LogTarget

        public IProgressLogTarget LogTarget
        {
            get { return _logTarget; }
        }

        #endregion

        #region WebProject

        public WebProject WebProject
        {
            get { return _webProject; }
        }

        #endregion

        #region PublishAll

        public bool PublishAll
        {
            get { return _publishAll; }
        }

        #endregion

        #region FilePaths

        public string[] FilePaths
        {
            // Returns the same array that was passed to the constructor, so changes to its
            // elements are seen by every holder of these args.
            get { return _filePaths; }
        }

        #endregion
        
        #region fields
        
        private readonly IProgressLogTarget _logTarget;
        private readonly WebProject _webProject;
        private readonly bool _publishAll;
        private readonly string[] _filePaths;
        
        #endregion
    }
}
