using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies;

/// <summary>
/// Represents the reasons for dirtying an object
/// </summary>
internal enum DependencyDirtyReasonType
{
	/// <summary>
	/// The object has been modified and must therefor be rebuilt
	/// </summary>
	[LocalizableDescription("Str_Description_Dirty", typeof(Resources))]
	Dirty = 0,
	/// <summary>
	/// Internal. The object has been built. An internal constant used for building.
	/// </summary>
	[LocalizableDescription("Str_Description_Built", typeof(Resources))]
	Built = 1,
	/// <summary>
	/// The object cannot be built
	/// </summary>
	[LocalizableDescription("Str_Description_Undefined", typeof(Resources))]
	Undefined = 2,
}
