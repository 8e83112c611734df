/*
 * Scans the subdirectories of scope search folders for project templates. A directory qualifies
 * when it exists, is not hidden, is not named _shared unless allowShared is set, and contains
 * infos/project.json. GetAllProjectTemplates collects the qualifying templates, drops any later
 * one whose display name equals an earlier one ignoring case, and passes the list to
 * ProjectTemplateHelper.MarkIfSelectable. GetImportBoilerplateProjectTemplate returns the first
 * template whose configuration sets importBoilerplate. The order of the search folders decides
 * which duplicate is kept and which boilerplate is found.
 */
#nullable enable
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.ProjectTemplates.Core
{
    public static class ProjectTemplateSelectionController
    {
        [return: MaybeNull]
        public static ProjectTemplate GetImportBoilerplateProjectTemplate(
            FolderScopeSearchFolders? searchFolders, bool allowShared = false)
        {
            if (searchFolders != null)
            {
                foreach (var folder in searchFolders.Folders)
                {
                    if (folder != null)
                    {
                        // Only the immediate subdirectories of existing folders are checked, in
                        // listed order, and folders that do not exist add nothing.
                        foreach (var child in folder.Folders.SelectMany(f => f.Exists ? f.SafeGetDirectories() : []))
                        {
                            if (IsValidProjectTemplateFolder(child, allowShared))
                            {
                                // A candidate's project.json is parsed only when its Configuration
                                // is read, and the scan stops at the first boilerplate template.
                                var projectTemplate = new ProjectTemplate(child) { Scope = folder.Scope };

                                if (projectTemplate.Configuration.ImportBoilerplate)
                                {
                                    return projectTemplate;
                                }
                            }
                        }
                    }
                }
            }

            // Returns null when searchFolders is null or when no qualifying template sets
            // importBoilerplate.
            return null;
        }
        public static IEnumerable<ProjectTemplate> GetAllProjectTemplates(FolderScopeSearchFolders? searchFolders, bool allowShared = false)
        {
            var result = new List<ProjectTemplate>();

            if (searchFolders != null)
            {
                foreach (var folder in searchFolders.Folders)
                {
                    if (folder != null)
                    {
                        foreach (var child in folder.Folders.SelectMany(f => f.Exists ? f.SafeGetDirectories() : []))
                        {
                            if (IsValidProjectTemplateFolder(child, allowShared))
                            {
                                var projectTemplate = new ProjectTemplate(child) { Scope = folder.Scope };

                                // The first template found wins. Example: "Blog" in the first
                                // scope and "blog" in a later one keep only the first.
                                if (!hasAlready(result, projectTemplate))
                                {
                                    result.Add(projectTemplate);
                                }
                            }
                        }
                    }
                }
            }

            // MarkIfSelectable reads each template's configuration to check IsProtected, then
            // reorders the list.
            return ProjectTemplateHelper.MarkIfSelectable(result);
        }

        /// <summary>
        /// This is a linear scan over the templates already collected, so collecting n templates
        /// costs on the order of n² comparisons.
        /// </summary>
        private static bool hasAlready(IEnumerable<ProjectTemplate> result, ProjectTemplate projectTemplate)
            => result.Any(r => r.FolderNameIntelligent.EqualsNoCase(projectTemplate.FolderNameIntelligent));

        private static bool IsValidProjectTemplateFolder(DirectoryInfo? folderPath, bool allowShared)
        {
            if (folderPath != null)
            {
                if (folderPath.Exists)
                {
                    // Hidden directories are skipped even when they contain a valid project.json.
                    if (folderPath.Attributes.HasFlag(FileAttributes.Hidden) == false)
                    {
                        if (allowShared || folderPath.Name.EqualsNoCase("_shared") == false)
                        {
                            // The folder counts as a template only when infos/project.json exists,
                            // which is the same file ProjectTemplateConfiguration reads.
                            var criticalPath = folderPath.CombineFile("infos", "project.json");

                            return criticalPath?.Exists ?? false;
                        }
                    }
                }
            }

            return false;
        }
    }
}
