/*
 * A name-value store in a tree, with parent, children and key lookup with fallback.
 */
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Misc;

public interface ISimpleLiveNameValueStorage
{
	ISimpleLiveNameValueStorage Parent { get; }
	ISimpleLiveNameValueStorage[] Children { get; }

	string GetValueForKey(string key, string fallBack = null);
}
