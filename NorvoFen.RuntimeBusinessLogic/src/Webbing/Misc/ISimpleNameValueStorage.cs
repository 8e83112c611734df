/*
 * Exposes named values as a string-to-object dictionary.
 */
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Misc;

public interface ISimpleNameValueStorage
{
	StringObjectDictionary Values { get; }
}
