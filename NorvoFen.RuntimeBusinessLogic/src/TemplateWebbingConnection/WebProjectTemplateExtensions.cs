// Missing members of this part, written from their callers: what the template-project model (templates, template links, the widgets project) asks of a web project.
// The web project keeps the objects in its LoadedLifetimeObjectStorage; the host is the web environment that made the project's context.
using System;
using ZetaLongPaths;
using ZetaShortPaths;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection
{
    public static class WebProjectTemplateExtensions
    {
        extension(WebProject webProject)
        {
            public IRuntimeBusinessLogicHost Host => webProject.Context?.WebEnvironment as IRuntimeBusinessLogicHost;

            public bool IsReadOnly => webProject.ReadOnlyMode == ReadOnlyMode.ReadOnly;

            public ZlpDirectoryInfo ProjectFolderPath => webProject.BaseFolderPath;

            /// <summary>
            /// True when the project lies in the host's widgets folder (paths compared without case and
            /// trailing slashes).
            /// </summary>
            public bool IsWidgetWebProject
            {
                get
                {
                    var host = webProject.Host;
                    if (host?.WidgetsFolder == null || webProject.BaseFolderPath == null)
                        return false;

                    var widgetsFolderPath = host.WidgetsFolder.FullName.TrimEnd('\\', '/').ToLowerInvariant();
                    var baseFolderPath = webProject.BaseFolderPath.FullName.TrimEnd('\\', '/').ToLowerInvariant();
                    return widgetsFolderPath.StartsWith(baseFolderPath, StringComparison.Ordinal);
                }
            }

            public TemplateProjectsManager TemplateProjectsManager =>
                webProject.getOrAdd("TemplateProjectsManager", () => new TemplateProjectsManager(webProject.Host));

            /// <summary>
            /// Read from the project's settings on first access.
            /// </summary>
            public WebProjectSettingsTemplateLink SettingsTemplateLink =>
                webProject.getOrAdd("SettingsTemplateLink", () =>
                {
                    var settings = new WebProjectSettingsTemplateLink(webProject);
                    settings.Load();
                    return settings;
                });

            /// <summary>
            /// This project for the widgets project, else the widgets project of the host, loaded read-only on
            /// first access.
            /// </summary>
            public WebProject WidgetsWebProject =>
                webProject.IsWidgetWebProject
                    ? webProject
                    : webProject.getOrAdd("WidgetsWebProject", () =>
                    {
                        var widgetsProject = new WebProject(webProject.Context, ReadOnlyMode.ReadOnly);
                        widgetsProject.Load(new ZspFileOrDirectoryInfo(webProject.Host.WidgetsFolder.FullName));
                        return widgetsProject;
                    });

            /// <summary>
            /// Loads the template project of each of the project's template links into the templates manager.
            /// </summary>
            public void EnsureTemplatesLoaded()
            {
                foreach (var link in webProject.SettingsTemplateLink.TemplateLinks.ToArray())
                {
                    link.GetTemplateProject();
                }
            }

            private T getOrAdd<T>(string name, Func<T> create) where T : class
            {
                var storage = webProject.LoadedLifetimeObjectStorage;
                lock (storage)
                {
                    if (storage.TryGetValue(typeof(WebProjectTemplateExtensions).FullName + "." + name, out var value) && value is T existing)
                        return existing;
                    var created = create();
                    storage[typeof(WebProjectTemplateExtensions).FullName + "." + name] = created;
                    return created;
                }
            }
        }
    }
}
