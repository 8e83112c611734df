/*
 * Exposes an object's attributes as a string-to-string dictionary.
 */
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Misc
{
	public interface IAttributesStorage
	{
		StringStringDictionary Attributes { get; }
	}
}
