/*
 * Takes the project, scope page and layout given at construction and produces the full rewrite
 * text by passing them to a new ApacheRewriteTextGenerator on each call.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting.Generators;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting
{
	internal sealed class UrlRewriteGenerator
	{
		public UrlRewriteGenerator(WebProject project, WebPage scopePage, Layout layout)
		{
			this._project = project;
			this._scopePage = scopePage;
			this._layout = layout;
		}

		private WebProject _project;
		private WebPage _scopePage;
		private Layout _layout;

		public string GetFullRewriteText()
		{
			var generator = new ApacheRewriteTextGenerator(this._project, this._scopePage, this._layout);
			return generator.GetFullRewriteText();
		}
	}
}
