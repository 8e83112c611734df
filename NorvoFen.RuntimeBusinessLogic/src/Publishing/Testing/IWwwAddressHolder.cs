/*
 * Marks an object that keeps a readable and writable web address string.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.Testing
{
	public interface IWwwAddressHolder
	{
		string WwwAddress { get; set; }
	}
}
