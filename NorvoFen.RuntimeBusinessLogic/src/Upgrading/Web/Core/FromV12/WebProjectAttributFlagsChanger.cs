/*
 * Derives four boolean global attributes of a web project from older attributes and from its
 * linked template projects. Adjust writes each value as bool.ToString() text, which is "True" or
 * "False".
 */
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
	internal sealed class WebProjectAttributFlagsChanger
	{
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly WebProject _webProject;

		public WebProjectAttributFlagsChanger(IRuntimeBusinessLogicHost host, WebProject webProject)
		{
			this._host=host;
			this._webProject=webProject;
		}

		public void Adjust()
		{
			// show_extra_menu becomes true when any of extramenu_1, extramenu_2 or extramenu_3
			// holds non-blank text.
			_webProject.AttributeManager.SetGlobalAttribute("show_extra_menu", (!string.IsNullOrWhiteSpace(_webProject.AttributeManager.GetGlobalAttribute("extramenu_1")) || !string.IsNullOrWhiteSpace(_webProject.AttributeManager.GetGlobalAttribute("extramenu_2")) || !string.IsNullOrWhiteSpace(_webProject.AttributeManager.GetGlobalAttribute("extramenu_3"))).ToString());
			_webProject.AttributeManager.SetGlobalAttribute("show_web_logo", hasNonEmptyTextTemplateInAnyTemplate("logo").ToString());
			// The old value is read before it is overwritten. show_web_name stays true if it was
			// true, and it also turns true when only show_web_name_slogan was set.
			_webProject.AttributeManager.SetGlobalAttribute("show_web_name", (_webProject.AttributeManager.GetGlobalAttribute("show_web_name").ToBoolean() || _webProject.AttributeManager.GetGlobalAttribute("show_web_name_slogan").ToBoolean()).ToString());
			// show_copyright is rewritten from its own value through ToBoolean, so it takes the
			// same True/False form as the others.
			_webProject.AttributeManager.SetGlobalAttribute("show_copyright", _webProject.AttributeManager.GetGlobalAttribute("show_copyright").ToBoolean().ToString());
		}

		private bool hasNonEmptyTextTemplateInAnyTemplate(string textTemplateName)
		{
			// All template projects are upgraded first, so the text templates below are read from
			// upgraded projects.
			CoreUpgradeController.UpgradeAllTemplateProjects(null, _host, _webProject, false);

			foreach(var webSettingsTemplateLink in _webProject.SettingsTemplateLink.TemplateLinks) {
				// Links with a null or missing folder are skipped. The first non-blank text
				// template with that name returns true. With no match, or with no links at all,
				// the method returns false.
				if(webSettingsTemplateLink.TemplateFolder != null && webSettingsTemplateLink.TemplateFolder.Exists) {
					var templateProject=webSettingsTemplateLink.GetTemplateProject();
					var textTemplate=templateProject.TextTemplateManager.GetTextTemplate(textTemplateName);
					if(textTemplate != null && !string.IsNullOrWhiteSpace(textTemplate.Value)) {
						return true;
					}
				}
			}

			return false;
		}
	}
}
