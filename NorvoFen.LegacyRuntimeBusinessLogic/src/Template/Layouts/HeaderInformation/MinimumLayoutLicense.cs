namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.HeaderInformation;

/// <summary>
/// The minimum layout level
/// </summary>
public enum MinimumLayoutLicense
{
	/// <summary>
	/// The lowest layout license level 
	/// </summary>
	Level0 = 0,

	/// <summary>
	/// The second lowest layout license level 
	/// </summary>
	Level1 = 1,

	/// <summary>
	/// The hightest layout license level 
	/// </summary>
	Level2 = 2,
}
