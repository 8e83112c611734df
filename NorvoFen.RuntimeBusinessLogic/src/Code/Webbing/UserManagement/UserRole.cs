using NorvoFen.RuntimeBase.Code.Localization;
using Resources=NorvoFen.RuntimeBusinessLogic.Properties.Resources;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.UserManagement
{
	/// <summary>
	/// Builtin user roles
	/// </summary>
	public enum UserRole
	{
		/// <summary>
		/// No builtin right
		/// </summary>
		[LocalizableDescription("Str_Description_None", typeof(Resources))]
		None,
		/// <summary>
		/// Permission to edit, release and so forth all pages
		/// </summary>
		/// <remarks>This role is commonly used for project administrators</remarks>
		[LocalizableDescription("Str_Description_Administrator", typeof(Resources))]
		Administrator,	
		/// <summary>
		/// Permissions to release pages
		/// </summary>
		[LocalizableDescription("Str_Description_Webmaster", typeof(Resources))]
		Webmaster,
		/// <summary>
		/// Permissions to edit pages
		/// </summary>
		[LocalizableDescription("Str_Description_Editor", typeof(Resources))]
		Editor,
		/// <summary>
		/// Read only
		/// </summary>
		[LocalizableDescription("Str_Description_Reader", typeof(Resources))]
		Reader,	
		/// <summary>
		/// Editing left to the target group
		/// </summary>
		[LocalizableDescription("Str_Description_SharedEditing", typeof(Resources))]
		SharedEditing,
		/// <summary>
		/// Enabled the user to edit workflow-based pages
		/// </summary>
		[LocalizableDescription("Str_Description_WorkflowEditor", typeof(Resources))]
		WorkflowEditor,
	}
}
