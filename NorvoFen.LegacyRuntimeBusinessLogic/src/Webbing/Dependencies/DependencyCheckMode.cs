namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies;

/// <summary>
/// Defines the situation when the dependency infos will be build up
/// </summary>
public enum DependencyCheckMode
{
	/// <summary>
	/// Check before an object will be store
	/// </summary>
	BeforeStore = 0,
	/// <summary>
	/// Check after an object is stored
	/// </summary>
	AfterStore = 1,
	/// <summary>
	/// Check before an object will be deleted
	/// </summary>
	BeforeDelete = 2,
	/// <summary>
	/// Check after an object was deleted
	/// </summary>
	AfterDelete = 3,
}
