namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

/// <summary>
/// Describes units.
/// </summary>
public enum UnitType
{
	/// <summary>
	/// Default.
	/// </summary>
	None = 1,

	/// <summary>
	/// In pixel.
	/// </summary>
	Pixel = 2,

	/// <summary>
	/// In point.
	/// </summary>
	Point = 3,

	/// <summary>
	/// In pica.
	/// </summary>
	Pica = 4,

	/// <summary>
	/// In inch.
	/// </summary>
	Inch = 5,

	/// <summary>
	/// In mm.
	/// </summary>
	Mm = 6,

	/// <summary>
	/// In cm.
	/// </summary>
	Cm = 7,

	/// <summary>
	/// In percent.
	/// </summary>
	Percentage = 8,

	/// <summary>
	/// In em.
	/// </summary>
	Em = 9,

	/// <summary>
	/// In ex
	/// </summary>
	Ex = 10,

	/// <summary>
	/// In degree
	/// </summary>
	Deg = 11,
}
