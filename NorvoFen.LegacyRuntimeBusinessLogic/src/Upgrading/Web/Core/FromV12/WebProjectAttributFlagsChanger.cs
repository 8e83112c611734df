/*
 * Recomputes four global project attributes as "True"/"False" strings. Adjust derives
 * show_extra_menu from the three extramenu values. It derives show_web_logo from a non-blank
 * "logo" text template in any linked template, or from a whitelisted layout folder name. It folds
 * show_web_name_slogan into show_web_name and normalizes show_copyright. Checking for the logo
 * text template first upgrades all template projects.
 */
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
	internal sealed class WebProjectAttributFlagsChanger
	{
		// ------------------------------------------------------------

		readonly IRuntimeBusinessLogicHost _host;
		readonly WebProject _webProject;

		// ------------------------------------------------------------

		static readonly string[] LogoWhiteList =
			{ "Music", "Funky", "Game", "Photo", "On The Air", "Plain" };

		// ------------------------------------------------------------

		public WebProjectAttributFlagsChanger(
			IRuntimeBusinessLogicHost host,
			WebProject webProject)
		{
			_host = host;
			_webProject = webProject;
		}

		// ------------------------------------------------------------

		public void Adjust()
		{
			// One non-blank extramenu value is enough: the values "", "  " and "Links" give
			// "True".
			_webProject.AttributeManager.SetGlobalAttribute("show_extra_menu",
				(string.IsNullOrWhiteSpace(_webProject.AttributeManager.GetGlobalAttribute("extramenu_1")) == false
				 || string.IsNullOrWhiteSpace(_webProject.AttributeManager.GetGlobalAttribute("extramenu_2")) == false
				 || string.IsNullOrWhiteSpace(_webProject.AttributeManager.GetGlobalAttribute("extramenu_3")) == false
				 ).ToString());

			// "show_web_logo" nur aktivieren, wenn ein Template ein nicht-leeres
			// Text-Template "logo" hat oder das Layout auf der Whitelist steht.
			_webProject.AttributeManager.SetGlobalAttribute("show_web_logo",
				(hasNonEmptyTextTemplateInAnyTemplate("logo") || isWhiteListed()).ToString());
			// A project that showed only the slogan now shows the name as well: a false name plus
			// a true slogan gives "True".
			_webProject.AttributeManager.SetGlobalAttribute("show_web_name",
				(ConvertHelper.ToBoolean(_webProject.AttributeManager.GetGlobalAttribute("show_web_name"))
				 || ConvertHelper.ToBoolean(_webProject.AttributeManager.GetGlobalAttribute("show_web_name_slogan"))).ToString());
			_webProject.AttributeManager.SetGlobalAttribute("show_copyright",
				ConvertHelper.ToBoolean(_webProject.AttributeManager.GetGlobalAttribute("show_copyright")).ToString());
		}

		bool isWhiteListed()
		{
			return LogoWhiteList.Any(w => _webProject.SettingsLayout.LayoutFolderName.ContainsNoCase(w));
		}

		bool hasNonEmptyTextTemplateInAnyTemplate(string textTemplateName)
		{
			// Update, damit Werte für Text-Templates auf jeden Fall sichtbar sind (weil wir die Webbing-Version
			// für GetAllTextWebElements(...) unten verwenden).
			// Jedes Layout muss also konvertiert werden.
			CoreUpgradeController.UpgradeAllTemplateProjects(null, _host, _webProject, false, null);
			foreach (var twlk in _webProject.SettingsTemplateLink.TemplateLinks)
			{
				// Links whose folder is null or missing are skipped rather than opened.
				if (twlk.TemplateFolder != null && twlk.TemplateFolder.Exists)
				{
					var templateProject = twlk.GetTemplateProject();
					// The first template with a non-blank "logo" text ends the loop with true.
					var textTemplate = templateProject.TextTemplateManager.GetTextTemplate(textTemplateName);
					if (textTemplate != null && string.IsNullOrWhiteSpace(textTemplate.Value) == false)
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
