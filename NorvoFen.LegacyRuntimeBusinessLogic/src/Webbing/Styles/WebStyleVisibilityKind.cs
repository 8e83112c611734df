/*
 * Style visibility categories Normal, Internal and All, each with a LocalizableDescription
 * attribute naming its key in the Resources class; Normal is zero, the default value.
 */
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;


using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

using NorvoFen.LegacyRuntimeBase;
using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles
{
	public enum WebStyleVisibilityKind
	{
		[LocalizableDescription("Str_Description_Normal", typeof(Resources))]
		Normal,
		[LocalizableDescription("Str_Description_Internal", typeof(Resources))]
		Internal,
		[LocalizableDescription("Str_Description_All", typeof(Resources))]
		All
	}
}
