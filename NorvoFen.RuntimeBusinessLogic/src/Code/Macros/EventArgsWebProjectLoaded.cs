namespace NorvoFen.RuntimeBusinessLogic.Code.Macros {
	using AppHost;
	using Webbing.Projects;

  /// <summary>
  /// Helper class so that macros can be informed about the web project loading event
  /// </summary>
  public class EventArgsWebProjectLoading : EventArgsBase {
    #region creation & disposion
    /// <summary>
    /// Creates a new instance of this class.
    /// </summary>
    /// <param name="webProject">The web project that raised the event.</param>
    public EventArgsWebProjectLoading(WebProject webProject) {
      // Stored without a null check. The Loaded, Closing and Closed classes below all reuse this
      // field through their constructors.
      this._webProject=webProject;
    }
    #endregion

    #region WebProject
    private readonly WebProject _webProject;

    /// <summary>
    /// Gets a reference to WebProject that is currently loaded.
    /// </summary>
    public WebProject WebProject {
      get { return _webProject; }
    }
    #endregion
  }


  /// <summary>
  /// Helper class so that macros can be informed about the web project loaded event
  /// </summary>
  public class EventArgsWebProjectLoaded : EventArgsWebProjectLoading {
    /// <summary>
    /// Creates a new instance of this class.
    /// </summary>
    /// <param name="webProject">The web project that raised the event.</param>
    public EventArgsWebProjectLoaded(WebProject webProject) : base(webProject) { }
	}

  /// <summary>
  /// Helper class so that macros can be informed about the web project closing event
  /// </summary>
  public class EventArgsWebProjectClosing : EventArgsWebProjectLoading {
    /// <summary>
    /// Creates a new instance of this class.
    /// </summary>
    /// <param name="webProject">The web project that raises the event.</param>
    public EventArgsWebProjectClosing(WebProject webProject):base(webProject) { }
	}

  /// <summary>
  /// Helper class so that macros can be informed about the web project closed event
  /// </summary>
  public class EventArgsWebProjectClosed : EventArgsWebProjectClosing {
    /// <summary>
    /// Creates a new instance of this class.
    /// </summary>
    /// <param name="webProject">The web project that raises the event.</param>
    public EventArgsWebProjectClosed(WebProject webProject) : base(webProject) { }
	}
}
