using System.IO;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Rendering
{
    /// <summary>
    /// The test project as the build controllers take it: its layout's page template written with page scripts and a
    /// stylesheet that the layout copies to the output, its public address (the sitemap names it), the render context
    /// from the project's environments.
    /// </summary>
    internal static class RenderTestProject
    {
        /// <summary>The page's name and the project's creator text (the freeware notice), written by the page script objects.</summary>
        public const string PageTemplate = "<!DOCTYPE html>\n<html>\n<head>\n<title><$= page.name $></title>\n<!-- a comment -->\n" +
            "<link rel=\"stylesheet\" href=\"../assets/site.css\">\n</head>\n" +
            "<body>\n  <h1><$= page.name $></h1>\n  <p><$= project.showCreatorText ? project.creatorText : '' $></p>\n" +
            "  <script>\n    var greeting = 'Hello';\n    document.title = greeting + ' ' + document.title;\n  </script>\n</body>\n</html>\n";

        public static TestWebProject Create(string pageTemplate = PageTemplate)
        {
            var web = TestWebProject.Create();
            var layout = web.Project.GetLayout();
            File.WriteAllText(Path.Combine(layout.PageTemplatesFolderPath.FullName, "default.html"), pageTemplate);
            Directory.CreateDirectory(layout.AssetsFolderPath.FullName);
            File.WriteAllText(Path.Combine(layout.AssetsFolderPath.FullName, "site.css"), "body { margin: 0; }");
            var configurationFilePath = layout.Configuration.ConfigurationFilePath.FullName;
            File.WriteAllText(configurationFilePath, File.ReadAllText(configurationFilePath)
                .Replace("\"assets\": [", "\"assets\": [ { \"fileName\": \"assets/site.css\", \"mode\": \"copy\" },"));
            web.Project.SettingsGeneral.WwwAddress = "https://www.example.com/";
            return web;
        }

        public static RenderEngineContext ContextOf(WebProject project) => new RenderEngineContext
        {
            WebProject = project,
            GlobalFolderEnvironment = project.Context.GlobalFolderEnvironment,
            CachingEnvironment = project.Context.CachingEnvironment,
            PersistanceEnvironment = project.Context.PersistanceEnvironment,
            LayoutAndVariantLocator = project.Context.LayoutAndVariantLocator
        };

        public static Cancelable GoOn() => new Cancelable(_ => CancelMode.Continue);

        public static string OutputFolderPath(WebProject project) => project.SettingsOutput.GetOutputBaseFolder().FullName;
    }
}
