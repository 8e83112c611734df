/*
 * Whether a project may be written; Writable is 0, the default.
 */
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

public enum ReadOnlyMode
{
	Writable, // 0

	ReadOnly
}
