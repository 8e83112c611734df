/*
 * Change-log operations with fixed values 0 to 3. Each member carries a LocalizableDescription
 * naming a resource key, such as Str_Description_New, in the project's Resources, so its
 * description text is taken from there.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.ChangeLog
{
	public enum WebChangeLogOperationType
	{
		[NorvoFen.RuntimeBase.Localization.LocalizableDescription("Str_Description_New", typeof(NorvoFen.RuntimeBusinessLogic.Properties.Resources))]
		New = 0,

		[NorvoFen.RuntimeBase.Localization.LocalizableDescription("Str_Description_Modify", typeof(NorvoFen.RuntimeBusinessLogic.Properties.Resources))]
		Modify = 1,

		[NorvoFen.RuntimeBase.Localization.LocalizableDescription("Str_Description_Delete", typeof(NorvoFen.RuntimeBusinessLogic.Properties.Resources))]
		Delete = 2,

		[NorvoFen.RuntimeBase.Localization.LocalizableDescription("Str_Description_Unknown", typeof(NorvoFen.RuntimeBusinessLogic.Properties.Resources))]
		Unknown = 3,
	}
}
