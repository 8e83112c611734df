/*
 * Distinguishes ordinary pages from project folders; each member has a LocalizableDescription
 * attribute giving a key in the Resources class.
 */
using System.Windows.Forms;

using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;

using NorvoFen.LegacyRuntimeBase;
using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
	public enum PageType
	{
		[LocalizableDescription("Str_Description_Page", typeof(Resources))]
		Page,
		[LocalizableDescription("Str_Description_ProjectFolder", typeof(Resources))]
		ProjectFolder
	}
}
