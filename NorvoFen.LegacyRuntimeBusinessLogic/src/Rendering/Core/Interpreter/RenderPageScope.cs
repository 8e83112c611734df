/*
 * Exposes one render page's context to the render interpreter as a script scope that is visible to
 * COM. The constructor keeps two forms of the ScriptContext: the raw one, and a
 * ScriptContextScriptObject that wraps it. The script objects built by the properties get the raw
 * context. Library and Render are created on first read and then cached. The Current* properties
 * build a fresh wrapper on every read and return null when the page lacks that item. ShortCuts
 * maps short prefixes to the names of these properties.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Rendering;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web;
using Ralvenor.VoyagerLibrary.Common.Collections;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core.Interpreter
{
	[ComVisible(true)]
	public class RenderPageScope : BaseScope
	{
		private readonly ScriptContext _realScriptContext;
		private readonly RenderPage _renderPage;
		private readonly ScriptContextScriptObject _scriptContext;

		private RenderLibraryScriptObject _library;
		private RenderFunctionalitiesScriptObject _render;


		#region Constructors

		internal RenderPageScope(
			IRuntimeBusinessLogicHost host,
			RenderInterpreter parent,
			ScriptContext scriptContext,
			RenderPage renderPage,
			string renderedText)
			: base(host, parent)
		{
			_scriptContext = new ScriptContextScriptObject(scriptContext);
			_realScriptContext = scriptContext;

			_renderPage = renderPage;
			RenderedText = renderedText;
		}

		#endregion Constructors


		#region Properties

		public ScriptContextScriptObject ScriptContext
		{
			get { return _scriptContext; }
		}

		/// <summary>
		/// Built on first access from four inputs: the page, the raw context's render context and
		/// the page engine's input/output contexts. It is then reused for the life of this scope.
		/// </summary>
		public override RenderLibraryScriptObject Library
		{
			get
			{
				return _library
				       ?? (_library = new RenderLibraryScriptObject(Host, _renderPage, _realScriptContext.ContextRenderContext,
				                                                    _renderPage.Engine.InputOutputContexts));
			}
		}

		/// <summary>
		/// Created on first access and cached the same way as Library, from the same four
		/// arguments.
		/// </summary>
		public override RenderFunctionalitiesScriptObject Render
		{
			get
			{
				return _render
				       ?? (_render = new RenderFunctionalitiesScriptObject(Host, _renderPage, _realScriptContext.ContextRenderContext,
				                                                           _renderPage.Engine.InputOutputContexts));
			}
		}

		/// <summary>
		/// Every read makes a new wrapper, so two reads give two different objects. Returns null
		/// when the render page has no web page.
		/// </summary>
		public SimplifiedWebPageScriptObject CurrentPage
		{
			get
			{
				return _renderPage.WebPage != null
				       	? new SimplifiedWebPageScriptObject(Host, _realScriptContext, _renderPage.WebPage)
				       	: null;
			}
		}

		public SimplifiedWebProjectFolderScriptObject CurrentProjectFolder
		{
			get
			{
				return _renderPage.ProjectFolder != null
				       	? new SimplifiedWebProjectFolderScriptObject(Host, _realScriptContext, _renderPage.ProjectFolder)
				       	: null;
			}
		}

		public WebSettingsTemplateLinkScriptObject CurrentTemplate
		{
			get
			{
				return _renderPage.TemplateLink != null
				       	? new WebSettingsTemplateLinkScriptObject(Host, _realScriptContext, _renderPage.TemplateLink)
				       	: null;
			}
		}

		public SimplifiedWebProjectScriptObject CurrentWebProject
		{
			get
			{
				return _renderPage.WebProject != null
				       	? new SimplifiedWebProjectScriptObject(Host, _realScriptContext, _renderPage.WebProject)
				       	: null;
			}
		}

		/// <summary>
		/// Holds the text passed to the constructor; only this class can set it.
		/// </summary>
		public string RenderedText { get; private set; }
		public override bool HasPageItem
		{
			get { return false; }
		}

		public override string Name
		{
			get { return "Render page scope"; }
		}

		/// <summary>
		/// Returns a new list on every read. Each pair links a prefix to the name of a property of
		/// this scope, for example "lib_" to Library and "sc_" to ScriptContext.
		/// </summary>
		public override IList<MyTuple<string, string>> ShortCuts
		{
			get
			{
				return new List<MyTuple<string, string>>
				       	{
				       		new MyTuple<string, string>("page_", "CurrentPage"),
				       		new MyTuple<string, string>("projectFolder_", "CurrentProjectFolder"),
				       		new MyTuple<string, string>("template_", "CurrentTemplate"),
				       		new MyTuple<string, string>("project_", "CurrentWebProject"),
				       		new MyTuple<string, string>("lib_", "Library"),
				       		new MyTuple<string, string>("render_", "Render"),
				       		new MyTuple<string, string>("sc_", "ScriptContext")
				       	};
			}
		}

		#endregion Properties
	}
}
