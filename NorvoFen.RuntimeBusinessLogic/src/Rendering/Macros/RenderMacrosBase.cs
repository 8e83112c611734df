/*
 * Base for macro processors that hold a dispatcher, a rendering context, input/output contexts and
 * their own macro dictionary. Most properties read through the dispatcher's current Page, so that
 * page must be set before they are used. Callers use Process, and subclasses supply initialization
 * and the text processing.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Macros
{
	public abstract class RenderMacrosBase : IRenderEnvironment
	{
		private readonly RenderingContext _context;
		private readonly RenderDispatcher _dispatcher;
		private readonly IRenderingInputOutputContexts _inputOutputContexts;
		/// <summary>
		/// Each processor instance has its own dictionary; subclasses fill it through the Macros
		/// property.
		/// </summary>
		private readonly StringStringDictionary _macros = new StringStringDictionary();

		protected RenderMacrosBase(RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
		{
			_dispatcher = dispatcher;
			_context = context;
			_inputOutputContexts = inputOutputContexts;
		}

		protected RenderingContext Context
		{
			get { return _context; }
		}

		protected StringStringDictionary Macros
		{
			get { return _macros; }
		}

		protected StoreInformation StoreInformation
		{
			get { return Engine.StoreInformation; }
		}

		protected bool MakeAllRenderedUrlsAbsolute
		{
			get { return Engine.MakeAllRenderedUrlsAbsolute; }
		}

		public IRenderingInputOutputContexts InputOutputContexts
		{
			get { return _inputOutputContexts; }
		}

		/// <summary>
		/// Setting this replaces the plug-in on the dispatcher's page, so every renderer that reads
		/// the same page sees the change.
		/// </summary>
		public IRenderPlugIn PlugIn
		{
			get { return _dispatcher.Page.PlugIn; }
			set { _dispatcher.Page.PlugIn = value; }
		}

		public RenderPage Page
		{
			get { return _dispatcher.Page; }
		}

		public RenderEngine Engine
		{
			get { return _dispatcher.Page.Engine; }
		}

		public RenderDispatcher Dispatcher
		{
			get { return _dispatcher; }
		}

		public ILogTarget Log
		{
			get { return _dispatcher.Page.Log; }
		}

		public WebPage WebPage
		{
			get { return _dispatcher.Page.WebPage; }
		}

		public WebProject WebProject
		{
			get { return _dispatcher.Page.WebProject; }
		}

		public TemplateProject TemplateProject
		{
			get { return _dispatcher.Page.TemplateProject; }
		}

		#region abstract methods

		protected abstract string DoProcess(string textToProcess);
		protected abstract void DoInitialize();

		#endregion

		/// <summary>
		/// DoInitialize runs on every call, before DoProcess, so each pass starts from freshly
		/// initialized state.
		/// </summary>
		public string Process(string textToProcess)
		{
			DoInitialize();
			return DoProcess(textToProcess);
		}
	}
}
