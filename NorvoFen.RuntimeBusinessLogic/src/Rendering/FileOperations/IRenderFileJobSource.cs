/*
 * Describes a render file job's source: project, ID, readable name, two absolute paths and store
 * information; the project is left out of JSON.
 */
using Newtonsoft.Json;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;

public interface IRenderFileJobSource
{
	[JsonIgnore]
	WebProject WebProject { get; }

	int OriginalID { get; }
		string UserReadableName { get; }
		string AbsolutePath1 { get; }
		string AbsolutePath2 { get; }
		StoreInformation StoreInformation { get; }

}
