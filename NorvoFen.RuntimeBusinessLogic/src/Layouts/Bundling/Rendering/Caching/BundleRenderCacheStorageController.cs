/*
 * Holds the WebProject passed at construction; the extension method on WebProject creates a new
 * instance on every call rather than reusing one.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering.Caching
{
    public class BundleRenderCacheStorageController
    {
        readonly WebProject _project;

        public BundleRenderCacheStorageController(WebProject project)
        {
            _project = project;
        }
    }
    
    public static class BundleRenderCacheStorageControllerExtensions
    {
        public static BundleRenderCacheStorageController GetBundleRenderCacheStorageController(this WebProject webProject)
        {
            return new BundleRenderCacheStorageController(webProject);
        }
    }
}
