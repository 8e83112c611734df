/*
 * Bundles the project, page, template link, versioning version, render dispatcher, render context
 * and absolute-URL flag that scripts run against. All values are set in one Initialize call and
 * exposed read-only. Before Initialize every reference is null, so IsEmpty is true.
 */
using System.Data.Common;

using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Producing;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.HTML;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Items;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities
{
	public class WebScriptContext
	{
		private WebProject _webProject = null;
		private WebPage _contextPage = null;
		private WebSettingsTemplateLink _contextTemplateLink = null;
		private VersioningVersion _contextVersioningVersion = null;
		private RenderDispatcher _contextRenderDispatcher = null;
		private RenderingContext _contextRenderContext = null;
		private bool _contextMakeAllRenderedUrlsAbsolute = false;

		/// <summary>
		/// Every field is overwritten on each call, so one instance can be reinitialized for
		/// another render.
		/// </summary>
		public void Initialize(WebProject webProject, WebPage contextPage, WebSettingsTemplateLink contextTemplateLink
			, VersioningVersion contextVersioningVersion, RenderDispatcher contextRenderDispatcher, RenderingContext contextRenderContext
			, bool contextMakeAllRenderedUrlsAbsolute)
		{
			_webProject = webProject;
			_contextPage = contextPage;
			_contextTemplateLink = contextTemplateLink;
			_contextVersioningVersion = contextVersioningVersion;
			_contextRenderDispatcher = contextRenderDispatcher;
			_contextRenderContext = contextRenderContext;
			_contextMakeAllRenderedUrlsAbsolute = contextMakeAllRenderedUrlsAbsolute;
		}

		/// <summary>
		/// Only the project, page and template link are checked. A null versioning version,
		/// dispatcher or render context still counts as non-empty.
		/// </summary>
		public bool IsEmpty { get { return _webProject == null || _webProject.IsEmpty || DBObjectBase.IsNullOrEmpty(_contextPage) || DBObjectBase.IsNullOrEmpty(_contextTemplateLink); } }

		public WebProject WebProject { get { return _webProject; } }
		public WebPage ContextPage { get { return _contextPage; } }
		public WebSettingsTemplateLink ContextTemplateLink { get { return _contextTemplateLink; } }
		public VersioningVersion ContextVersioningVersion { get { return _contextVersioningVersion; } }
		public RenderDispatcher ContextRenderDispatcher { get { return _contextRenderDispatcher; } }
		public RenderingContext ContextRenderContext { get { return _contextRenderContext; } }
		public bool ContextMakeAllRenderedUrlsAbsolute { get { return _contextMakeAllRenderedUrlsAbsolute; } }
	}
}
