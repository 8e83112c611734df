namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Macros
{
	using NorvoFen.RuntimeBase.Code.Collections;
	using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
	using NorvoFen.RuntimeBusinessLogic.Code.Sys;
	using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

	/// <summary>
	/// The base class for all macro renderers
	/// </summary>
	public abstract class RenderMacrosBase : IRenderEnvironment
	{
		/// <summary>
		/// The render dispatcher which has invoked this render macros
		/// </summary>
		private readonly RenderDispatcher _dispatcher;

		/// <summary>
		/// The rendering context containing dynamic render information
		/// </summary>
		private readonly RenderingContext _context;

		/// <summary>
		/// The replacement macros
		/// </summary>
		private readonly StringStringDictionary _macros = new StringStringDictionary();

		/// <summary>
		/// Creates a new base instance of this class.
		/// </summary>
		/// <param name="dispatcher">The current dispatcher</param>
		/// <param name="context">The render context to use</param>
		protected RenderMacrosBase(RenderDispatcher dispatcher, RenderingContext context)
		{
			// The dispatcher is stored without a null check. Every environment property except
			// Context and Macros goes through it, so a null dispatcher only fails when one of
			// those properties is first read.
			_dispatcher = dispatcher;
			_context = context;
		}

		/// <summary>
		/// Processes the given text
		/// </summary>
		/// <param name="textToProcess">The text that shall be processed</param>
		/// <returns>The resulting text</returns>
		public string Process(string textToProcess)
		{
			// DoInitialize always runs right before DoProcess on every Process call, so each call
			// rebuilds whatever state a subclass sets up, such as entries in Macros, before any
			// text is handled.
			DoInitialize();

			return DoProcess(textToProcess);
		}

		/// <summary>
		/// Does the actual process
		/// </summary>
		/// <param name="textToProcess">The text that shall be processed</param>
		/// <returns>The resulting text</returns>
		protected abstract string DoProcess(string textToProcess);

		/// <summary>
		/// Gets the used rendering context
		/// </summary>
		protected RenderingContext Context
		{
			get { return _context; }
		}

		/// <summary>
		/// Does some specific initialization
		/// </summary>
		protected abstract void DoInitialize();

		/// <summary>
		/// Gets the current associated replacement macros.
		/// </summary>
		protected StringStringDictionary Macros
		{
			// The dictionary is created once per instance and never replaced. Subclasses add or
			// overwrite entries in it rather than swapping it out.
			get { return _macros; }
		}

		#region IRenderEnvironment Members

		/// <summary>
		/// Gets or sets the current associated plug-in
		/// </summary>
		public IRenderPlugIn PlugIn
		{
			// The plug-in lives on the dispatcher's page rather than on this object, so setting it
			// here changes it for everything else that reads that page's plug-in.
			get { return _dispatcher.Page.PlugIn; }
			set { _dispatcher.Page.PlugIn = value; }
		}

		/// <summary>
		/// Gets the current registered pipeline extender.
		/// </summary>
		public NorvoFen.PlugInConnector.IRenderingPipelineExtender PipelineExtender
		{
			get { return _dispatcher.Page.PipelineExtender; }
		}

		/// <summary>
		/// Gets the render page used by the current dispatcher
		/// </summary>
		public RenderPage Page
		{
			get { return _dispatcher.Page; }
		}

		/// <summary>
		/// Gets the render engine used by the current dispatcher
		/// </summary>
		public RenderEngine Engine
		{
			get { return _dispatcher.Page.Engine; }
		}

		/// <summary>
		/// Gets the dispatcher that is currently active
		/// </summary>
		public RenderDispatcher Dispatcher
		{
			get { return _dispatcher; }
		}

		/// <summary>
		/// Gets the log the current dispatcher works on
		/// </summary>
		public ILogTarget Log
		{
			get { return _dispatcher.Page.Log; }
		}

		/// <summary>
		/// Gets the web page the current dispatcher works on
		/// </summary>
		public WebPage WebPage
		{
			get { return _dispatcher.Page.WebPage; }
		}

		/// <summary>
		/// Gets the web project the current dispatcher works on
		/// </summary>
		public WebProject WebProject
		{
			get { return _dispatcher.Page.WebProject; }
		}

		/// <summary>
		/// Gets the web project folder the current dispatcher works on
		/// </summary>
		public WebProjectFolder ProjectFolder
		{
			get { return _dispatcher.Page.ProjectFolder; }
		}

		/// <summary>
		/// Gets the template project the current dispatcher works on
		/// </summary>
		public TemplateProject TemplateProject
		{
			get { return _dispatcher.Page.TemplateProject; }
		}

		/// <summary>
		/// Gets the web template project link the current dispatcher works on
		/// </summary>
		public WebSettingsTemplateLink TemplateLink
		{
			get { return _dispatcher.Page.TemplateLink; }
		}

		/// <summary>
		/// Gets the versioning version the rendering engine works on.
		/// </summary>
		public VersioningVersion VersioningVersion
		{
			// This is read through Engine, which is the page's engine, so it reflects the engine
			// of the dispatcher's page at the moment of access.
			get { return Engine.VersioningVersion; }
		}

		/// <summary>
		/// Gets whether to make all rendered links absolute.
		/// </summary>
		public bool MakeAllRenderedUrlsAbsolute
		{
			get { return Engine.MakeAllRenderedUrlsAbsolute; }
		}

		#endregion
	}
}
