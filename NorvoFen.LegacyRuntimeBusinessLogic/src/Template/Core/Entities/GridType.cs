namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;

/// <summary>
/// What is the current grid being rendered?
/// </summary>
public enum GridType
{
	/// <summary>
	/// Not set.
	/// </summary>
	Unknown = 0,

	/// <summary>
	/// A grid that renders articles in "MAIN" etc.
	/// </summary>
	Area = 1,

	/// <summary>
	/// The table of contents.
	/// </summary>
	Toc = 2,

	/// <summary>
	/// The menu
	/// </summary>
	Menu = 3,

	/// <summary>
	/// A menu items.
	/// </summary>
	TopMenuItem = 4,

	/// <summary>
	/// An xmenu.
	/// </summary>
	XMenu = 5,

	/// <summary>
	/// The path
	/// </summary>
	Path = 6,

	/// <summary>
	/// The web article overview.
	/// </summary>
	WebArticleOverview = 7,

	/// <summary>
	/// The database
	/// </summary>
	Database = 8,
}
