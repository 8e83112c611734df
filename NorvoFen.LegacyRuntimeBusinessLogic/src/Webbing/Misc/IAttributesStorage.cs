using NorvoFen.CommonInterfaces;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;

/// <summary>
/// Interface for accessing a storage that saves attributes.
/// </summary>
public interface IAttributesStorage
{
	/// <summary>
	/// Gets the local attribute store. The returned list object may be modified and even saved.
	/// </summary>
	StringStringDictionary Attributes { get; }
}
