namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;

/// <summary>
/// A simple hierarchical storage
/// </summary>
public interface ISimpleLiveNameValueStorage
{
	/// <summary>
	/// The parent of this nameValueStorage. Null, for global instances.
	/// </summary>
	ISimpleLiveNameValueStorage Parent { get; }

	/// <summary>
	/// The children of this name value stoage instance.
	/// </summary>
	ISimpleLiveNameValueStorage[] Children { get; }

	/// <summary>
	/// Gets the value for a specific key name.
	/// </summary>
	/// <param name="key">the key name</param>
	/// <param name="fallBack">value returned if not found, maybe null</param>
	/// <returns>the value</returns>
	string GetValueForKey(string key, string fallBack = null);
}
