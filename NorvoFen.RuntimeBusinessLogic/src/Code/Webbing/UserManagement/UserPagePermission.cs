using System;
using NorvoFen.RuntimeBase.Code.Localization;
using Resources=NorvoFen.RuntimeBusinessLogic.Properties.Resources;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.UserManagement
{
	/// <summary>
	/// Different types of user-page permissions
	/// </summary>
	[Flags]
	public enum UserPagePermission : int
	{
		/// <summary>
		/// No permissions
		/// </summary>
		[LocalizableDescription("Str_Description_None", typeof(Resources))]
		None					= 0x00000000,	
		/// <summary>
		/// Edit the page's meta data: chief editor, page name, start/end date, styles and custom fields, in menu invisibility, dirty state
		/// </summary>
		[LocalizableDescription("Str_Description_EditPage", typeof(Resources))]
		EditPage				= 0x00000001,
		/// <summary>
		/// Edit page items and their attributes
		/// </summary>
		[LocalizableDescription("Str_Description_EditPageItems", typeof(Resources))]
		EditPageItems			= 0x00000002,
		/// <summary>
		/// Read-only access
		/// </summary>
		[LocalizableDescription("Str_Description_Read", typeof(Resources))]
		Read					= 0x00000004,
		/// <summary>
		/// Release the page or force re-releasing; also activate/deactivate it
		/// </summary>
		[LocalizableDescription("Str_Description_Release", typeof(Resources))]
		Release					= 0x00000008,
		/// <summary>
		/// Change the page's audience
		/// </summary>
		[LocalizableDescription("Str_Description_Audience", typeof(Resources))]
		Audience				= 0x00000010,
		/// <summary>
		/// Permissions for project-specific task buttons: Custom 1
		/// </summary>
		[LocalizableDescription("Str_Description_Custom1", typeof(Resources))]
		Custom1					= 0x00000100,
		/// <summary>
		/// Permissions for project-specific task buttons: Custom 2
		/// </summary>
		[LocalizableDescription("Str_Description_Custom2", typeof(Resources))]
		Custom2					= 0x00000200,
		/// <summary>
		/// Permissions for project-specific task buttons: Custom 3
		/// </summary>
		[LocalizableDescription("Str_Description_Custom3", typeof(Resources))]
		Custom3					= 0x00000400,
		/// <summary>
		/// Permissions for project-specific task buttons: Custom 4
		/// </summary>
		[LocalizableDescription("Str_Description_Custom4", typeof(Resources))]
		Custom4					= 0x00000800,
		/// <summary>
		/// Permissions for project-specific task buttons: Custom 5
		/// </summary>
		[LocalizableDescription("Str_Description_Custom5", typeof(Resources))]
		Custom5					= 0x00001000,
		/// <summary>
		/// Add sub-pages (child pages) to the page
		/// </summary>
		[LocalizableDescription("Str_Description_AddSubPages", typeof(Resources))]
		AddSubPages				= 0x00002000,

		/// <summary>
		/// Pseudo-permission (used for forward-only information)
		/// </summary>
		PseudoForward			= 0x01000000,
	}
}
