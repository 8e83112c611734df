/*
 * Gives access to the web project, left out of JSON.
 */
using Newtonsoft.Json;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Misc
{
	public interface IWebEnvironment
	{
		[JsonIgnore]
		WebProject Project { get; }
	}
}
