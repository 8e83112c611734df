/*
 * Base for server backend controllers; it holds the project they work on, set at construction.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers;

public abstract class BaseServerBackendController
{
    protected BaseServerBackendController(WebProject context)
    {
        Context = context;
    }

    protected WebProject Context { get; }
}
