/*
 * Kinds of page tree entries, a page or a project folder, each with a localized description from
 * the business-logic resources. Page is 0, the default.
 */
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

public enum PageType
{
	[NorvoFen.RuntimeBase.Localization.LocalizableDescription("Str_Description_Page",
		typeof( NorvoFen.RuntimeBusinessLogic.Properties.Resources ) )]
	Page,

	[NorvoFen.RuntimeBase.Localization.LocalizableDescription("Str_Description_ProjectFolder",
		typeof( NorvoFen.RuntimeBusinessLogic.Properties.Resources ) )]
	ProjectFolder
}
