/*
 * Defines the web browser field type, a multi-line, non-HTML field whose settings hold an initial
 * URL and a flag for sending online module events. GetInitialUri expands the stored URL in two
 * steps: "$(ThisFolderPath)" becomes the folder the style was loaded from, then
 * project.CompletePaths runs. It falls back to about:blank when the result is empty. Field values
 * are shown as their plain string.
 */
using System;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
	public class WebStyleFieldDefinitionWebBrowser : WebStyleFieldDefinitionBaseMultiLine
	{
		public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider => new StyleFieldDefinitionPropertyGridProviderWebBrowser(this);

		public string RawInitialUrl
		{
			get
			{
				return base.DynamicSettings["InitialUrl"];
			}
			set
			{
				base.DynamicSettings["InitialUrl"] = value;
			}
		}

		public override bool IsHtmlFieldType => false;

		public bool SendOnlineModuleEvents
		{
			get
			{
				return ConvertHelper.ToBoolean(base.DynamicSettings["SendOnlineModuleEvents"]);
			}
			set
			{
				// Stored as "True" or "False" using bool.ToString with no explicit culture.
				base.DynamicSettings["SendOnlineModuleEvents"] = value.ToString();
			}
		}

		public WebStyleFieldDefinitionWebBrowser(IArticleStyleLike style)
			: base(StyleFieldType.WebBrowser, style)
		{
		}

		private string getInitialUrl(WebProject project)
		{
			string value = RawInitialUrl ?? string.Empty;
			// When the style or its folder path is null, string.Replace removes the token instead
			// of substituting anything.
			value = value.Replace("$(ThisFolderPath)", base.Style?.LoadedFromJsonFolderPath);
			return project.CompletePaths(value);
		}

		public Uri GetInitialUri(WebProject project)
		{
			string initialUrl = getInitialUrl(project);
			if (!string.IsNullOrEmpty(initialUrl))
			{
				// A non-empty result that is not an absolute URI makes the Uri constructor throw
				// UriFormatException.
				return new Uri(initialUrl);
			}
			return new Uri("about:blank");
		}

		public override string FormatString(object fieldValue, WebProject webProject)
		{
			return ConvertHelper.ToString(fieldValue) ?? string.Empty;
		}
	}
}
