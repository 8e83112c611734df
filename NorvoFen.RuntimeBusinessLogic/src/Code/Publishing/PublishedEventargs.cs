namespace NorvoFen.RuntimeBusinessLogic.Code.Publishing {
  using System;
  using Macros;
  using Sys;
  using Webbing;
  using Webbing.Projects;

  /// <summary>
  /// Derived EventArgs Class for the published event
  /// <see cref="WebProject.Publish(IProgressLogTarget)"/>
  /// </summary>
	public class PublishedEventArgs : EventArgs {
    /// <summary>
    /// Creates a new instance of this class.
    /// </summary>
    /// <param name="logTarget">The log target to use.</param>
    /// <param name="webProject">The web project.</param>
    /// <param name="publishAll">Shall we publish all (e.g. shared) active objects or just a few?</param>
    /// <param name="filePaths">The file paths the web project published</param>
    public PublishedEventArgs(IProgressLogTarget logTarget, WebProject webProject, bool publishAll, string[] filePaths) {
      // No argument is checked; null values are stored and handed on to handlers unchanged.
      this._logTarget=logTarget;
      this._webProject=webProject;
      this._publishAll=publishAll;
      // The array is stored without copying, so changes made by a handler to its contents are seen
      // by the publisher and by later handlers.
      this._filePaths=filePaths;
    }

    #region Cancel
    private bool _cancel;

    /// <summary>
    /// When returning set this to indicate that the file generation should be cancelled.
    /// </summary>
    public bool Cancel {
      // Writable so that a handler can ask to cancel; the publisher reads it once the handlers
      // have run.
      get { return _cancel; }
      set { _cancel=value; }
    }
    #endregion

    #region LogTarget
    private readonly IProgressLogTarget _logTarget;
    
    /// <summary>
    /// Gets the progress log target whose LogProgressEx() method shall be called for notifying the user
    /// </summary>
    public IProgressLogTarget LogTarget {
      get { return _logTarget; }
    }
    #endregion

    #region WebProject
    private readonly WebProject _webProject;

    /// <summary>
    /// Gets the web project that started the file generation
    /// </summary>
    public WebProject WebProject {
      get { return _webProject; }
    }
    #endregion

    #region PublishAll
    private readonly bool _publishAll;

    /// <summary>
    /// Shall we publish all (e.g. shared) active objects or just a few?
    /// </summary>
    public bool PublishAll {
      get { return _publishAll; }
    }
    #endregion

    #region FilePaths
    private readonly string[] _filePaths;

    /// <summary>
    /// Gets the file paths the web project published.
    /// </summary>
    public string[] FilePaths {
      get { return _filePaths; }
    }
    #endregion
  }
}
