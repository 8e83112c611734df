/*
 * Gives access to the current web project and creates new ones, optionally read-only.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;

public interface IWebEnvironment
{
	WebProject WebProject { get; }

	WebProject ManufactureNewWebProject(bool isReadOnly);
}
