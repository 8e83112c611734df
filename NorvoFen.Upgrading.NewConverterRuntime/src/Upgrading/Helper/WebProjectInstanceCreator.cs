/*
 * Creates a web project and makes sure its context's layout and variant locator refers back to it.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Locator;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Helper
{
    public static class WebProjectInstanceCreator
    {
        public static WebProject NewWebProject(WebProjectContext context,
            ReadOnlyMode mode = ReadOnlyMode.Writable)
        {
            WebProject webProject = new WebProject(context, mode);
            // An existing locator is bound to the new project; when none exists, ensureLocator
            // creates a default one built with the project instead.
            if (webProject.Context.LayoutAndVariantLocator != null) 
                webProject.Context.LayoutAndVariantLocator.Project = webProject;
            ensureLocator(webProject);

            return webProject;
        }

        private static void ensureLocator(WebProject webProject)
        {
            if (webProject?.Context != null && webProject.Context.LayoutAndVariantLocator == null)
            {
                webProject.Context.LayoutAndVariantLocator = new DefaultLayoutAndVariantLocator(webProject);
            }
        }
    }
}
