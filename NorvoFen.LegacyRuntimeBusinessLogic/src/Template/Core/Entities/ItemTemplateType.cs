namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;

/// <summary>
/// Describes the type of template.
/// </summary>
public enum ItemTemplateType
{
	/// <summary>
	/// Not specified.
	/// </summary>
	Unknown = 0,

	/// <summary>
	/// The article template.
	/// </summary>
	Article = 1,

	/// <summary>
	/// The navigation template.
	/// </summary>
	Navigation = 2,

	/// <summary>
	/// The article overview template.
	/// </summary>
	WebArticleOverview = 3,

	/// <summary>
	/// The TOC component template
	/// </summary>
	Toc = 4,

	/// <summary>
	/// Database
	/// </summary>
	Database = 5,

	/// <summary>
	/// Form
	/// </summary>
	Form = 6,
}
