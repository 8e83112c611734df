/*
 * Exposes the current web project and creates new ones, optionally read-only.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing
{
    public interface IWebEnvironment
    {
        WebProject WebProject { get; }

        WebProject ManufactureNewWebProject(bool isReadOnly);
    }
}
