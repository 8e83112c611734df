/*
 * Two kinds of page item, article and database, each tagged with a LocalizableDescription
 * attribute that names a string key in the Resources class.
 */
using System.Windows.Forms;

using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;

using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBase;
using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common
{
	public enum PageItemType
	{
		[LocalizableDescription("Str_Description_Article", typeof(Resources))]
		Article,
		[LocalizableDescription("Str_Description_Database", typeof(Resources))]
		Database
	}
}
