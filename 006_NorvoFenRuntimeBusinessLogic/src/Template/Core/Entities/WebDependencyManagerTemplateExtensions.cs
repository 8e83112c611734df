// Missing member of this part, written from its caller (TemplateRefreshController): marks the pages dirty whose template file changed.
using System;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.FileChange;

namespace NorvoFen.RuntimeBusinessLogic.Template.Core.Entities
{
    public static class WebDependencyManagerTemplateExtensions
    {
        extension(WebDependencyManager dependencyManager)
        {
            /// <summary>
            /// Each changed file of the template projects' templates folders dirties the pages that use it (the file
            /// "default" also the pages without a template) and is then recorded, so the next run skips it.
            /// </summary>
            public void CheckForModifiedTemplateFiles()
            {
                var webProject = dependencyManager.WebProject;
                var fileChangeManager = new WebFileChangeManager(webProject);

                foreach (var templateLink in webProject.SettingsTemplateLink.TemplateLinks)
                {
                    var templatesFolder = templateLink.GetTemplateProject().Settings.TemplatesFolder;
                    if (!templatesFolder.Exists)
                        continue;

                    foreach (var file in templatesFolder.GetFiles())
                    {
                        if (!fileChangeManager.HasFileChanged(file))
                            continue;

                        var name = file.NameWithoutExtension;
                        foreach (var page in webProject.PageManager.GetAllPagesFlat(null))
                        {
                            var template = page.TemplateFile;
                            var usesFile = string.Equals(name, @"default", StringComparison.OrdinalIgnoreCase)
                                ? string.IsNullOrEmpty(template) || template.StartsWith(@"default", StringComparison.OrdinalIgnoreCase)
                                : string.Equals(template, name, StringComparison.OrdinalIgnoreCase);
                            if (usesFile)
                            {
                                dependencyManager.SetPageDirty(page, new StoreInformation(OutputFlavor.All), @"template file changed",
                                    WebDependencyManager.MenuCacheRelevance.DoesNotAffectMenuCache);
                            }
                        }
                        fileChangeManager.MarkFileAsChanged(file);
                    }
                }
            }
        }
    }
}
