using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Common;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Rendering;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web;
using Ralvenor.VoyagerLibrary.Common.Collections;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core.Interpreter
{
	/// <summary>
	/// A scope for render section or seamless renders which do not support page items 
	/// (headers and footers of the printer, browser and preview; cascading style sheets; javascript).
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class RenderPageScope : BaseScope
	{
		#region Fields

		private readonly ScriptContext _realScriptContext;
		private readonly RenderPage _renderPage;
		private readonly ScriptContextScriptObject _scriptContext;

		#endregion Fields
		#region Constructor

		/// <summary>
		/// Creates a new instance of this object.
		/// </summary>
		internal RenderPageScope(IRuntimeBusinessLogicHost host, RenderInterpreter parent, ScriptContext scriptContext, RenderPage renderPage, string renderedText)
			: base(host, parent)
		{
			_scriptContext = new ScriptContextScriptObject(scriptContext);
			_realScriptContext = scriptContext;
			_renderPage = renderPage;
			// Fixed at construction; scripts in this scope read the page's output so far but
			// cannot replace it.
			RenderedText = renderedText;
		}
		#endregion Constructor
		#region Public Properties

		/// <summary>
		/// Gets the script context.
		/// </summary>
		/// <remarks>
		/// <c>sc_</c>
		/// </remarks>
		public ScriptContextScriptObject ScriptContext
		{
			get { return _scriptContext; }
		}

		/// <summary>
		/// Gets the rendered page.
		/// </summary>
		/// <remarks>
		/// <c>page_</c>
		/// </remarks>
		public SimplifiedWebPageScriptObject CurrentPage
		{
			get
			{
				// Null when the page being rendered has no web page.
				if (_renderPage.WebPage != null)
					return new SimplifiedWebPageScriptObject(Host, _realScriptContext, _renderPage.WebPage);
				return null;
			}
		}

		/// <summary>
		/// Gets the current project folder.
		/// </summary>
		/// <remarks>
		/// <c>projectFolder_</c>
		/// </remarks>
		public SimplifiedWebProjectFolderScriptObject CurrentProjectFolder
		{
			get
			{
				if (_renderPage.ProjectFolder != null)
					return new SimplifiedWebProjectFolderScriptObject(Host, _realScriptContext, _renderPage.ProjectFolder);
				return null;
			}
		}

		/// <summary>
		/// Gets the rendered template.
		/// </summary>
		/// <remarks>
		/// <c>template_</c>
		/// </remarks>
		public WebSettingsTemplateLinkScriptObject CurrentTemplate
		{
			get
			{
				if (_renderPage.TemplateLink != null)
					return new WebSettingsTemplateLinkScriptObject(Host, _realScriptContext, _renderPage.TemplateLink);
				return null;
			}
		}

		/// <summary>
		/// Gets the web project which contains the rendered content.
		/// </summary>
		/// <remarks>
		/// <c>project_</c>
		/// </remarks>
		public SimplifiedWebProjectScriptObject CurrentWebProject
		{
			get
			{
				if (_renderPage.WebProject != null)
					return new SimplifiedWebProjectScriptObject(Host, _realScriptContext, _renderPage.WebProject);
				return null;
			}
		}

		/// <summary>
		/// Returns the rendered text of the page.
		/// </summary>
		public string RenderedText { get; private set; }

		/// <summary>
		/// Gets a value indicating whether this instance has a current page item.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance has page item; otherwise, <c>false</c>.
		/// </value>
		public override bool HasPageItem
		{
			// This scope never offers page-item members, so it always reports false.
			get { return false; }
		}

		#endregion Public Properties
		#region Script Objects

		private RenderLibraryScriptObject _library;
		private RenderFunctionalitiesScriptObject _render;

		/// <summary>
		/// Gets the library with script functions and properties which independ on the rendered page.
		/// </summary>
		/// <remarks>
		/// <c>lib_</c>
		/// </remarks>
		public override RenderLibraryScriptObject Library
		{
			// Unlike the page item scope, the context comes from the script context and the I/O
			// contexts from the page's engine.
			get { return _library ?? (_library = new RenderLibraryScriptObject(Host, _renderPage, _realScriptContext.ContextRenderContext, _renderPage.Engine.InputOutputContexts)); }
		}

		/// <summary>
		/// Gets the functionalities of the rendering core.
		/// </summary>
		/// <remarks>
		/// <c>render_</c>
		/// </remarks>
		public override RenderFunctionalitiesScriptObject Render
		{
			// Created lazily from the same sources as Library.
			get { return _render ?? (_render = new RenderFunctionalitiesScriptObject(Host, _renderPage, _realScriptContext.ContextRenderContext, _renderPage.Engine.InputOutputContexts)); }
		}
		#endregion Script Objects
		#region Overrides

		/// <summary>
		/// Gets the name displayed in the UI (in the debugger)
		/// </summary>
		public override string Name
		{
			get { return "Render page scope"; }
		}

		/// <summary>
		/// Gets the short cuts (to use in the interpreter's Evaluate function)
		/// </summary>
		/// <value>
		/// The short cuts in the form [original, shortCut].
		/// </value>
		public override IList<MyTuple<string, string>> ShortCuts
		{
			get
			{
				// Holds only page-level shortcuts; page-item names such as pageItem_ or grid_ do
				// not resolve in this scope.
				return new List<MyTuple<string, string>>
					{
						new MyTuple<string, string>("page_", "CurrentPage"),
						new MyTuple<string, string>("projectFolder_", "CurrentProjectFolder"),
						new MyTuple<string, string>("template_", "CurrentTemplate"),
						new MyTuple<string, string>("project_", "CurrentWebProject"),
						new MyTuple<string, string>("lib_", "Library"),
						new MyTuple<string, string>("render_", "Render"),
						new MyTuple<string, string>("sc_", "ScriptContext"),
					};
			}
		}
		#endregion Overrides
	}
}
