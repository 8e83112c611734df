/*
 * Pushes changes of a set of styles from the current project to every web project found under a
 * destination base folder. Both public methods get the openable project paths. For each path they
 * manufacture a fresh project, hook a CheckOpen handler, load, upgrade and convert the project,
 * apply the per-style work, unhook the handler and close. Styles are matched by name ignoring
 * case: article styles with DirectOnly lookup, database styles with Bubble lookup. The copy path
 * stores updated images (and, for articles, UI name and order position), while the delete path
 * removes matches that are not in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Create;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBase.Images;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Styles
{
    /// <summary>
    /// Holds only the host; every destination project is created, used and closed within a single
    /// call, so no project state carries over between calls.
    /// </summary>
    public class StyleManagementController
    {
        private readonly IRuntimeBusinessLogicHost _host;

        public StyleManagementController(IRuntimeBusinessLogicHost host)
        {
            _host = host;
        }

        /// <summary>
        /// Runs the copy for each project path under the base folder; when the helper returns null
        /// nothing happens. A style that is neither an article nor a database style makes the first
        /// project reached throw, after the styles before it in the array have already been stored
        /// there.
        /// </summary>
        public void CopyStyleImagesAndOtherPropertiesToOtherProjects(WebStyleBase[] sourceStyle, String destinationbaseFolderPath)
        {
            ZlpFileOrDirectoryInfo[] openableWebProjectsPaths = new WebProjectHelper().GetOpenableWebProjectsPaths(_host, new ZlpFileOrDirectoryInfo(destinationbaseFolderPath), 20);

            if (openableWebProjectsPaths != null)
            {
                foreach (var projectPath in openableWebProjectsPaths)
                {
                    processFolderCopyStyleImagesAndOtherProperties(sourceStyle, projectPath);
                }
            }
        }

        private void processFolderCopyStyleImagesAndOtherProperties(IEnumerable<WebStyleBase> sourceStyle, ZlpFileOrDirectoryInfo folder)
        {
            // The using block disposes the project even when processing throws; in that case the
            // handler removal and Close below are skipped.
            using (var project = _host.ManufactureNewWebProject(false))
            {
                // The handler is attached before Load so it is in place for loading, the upgrade
                // and the style processing, and it is removed again before Close.
                project.Events.CheckOpen.Add(targetWebProjectCheckOpen);
                project.Load(folder);
                // Upgrade and conversion run before any style lookup, so the styles are read from
                // the converted project.
                new WebProjectCreationController(_host, null).UpgradeAndConvertWebProject(project, false);
                processProjectCopyStyleImagesAndOtherProperties(sourceStyle, project);
                project.Events.CheckOpen.Remove(targetWebProjectCheckOpen);

                project.Close(false, true);
            }
        }

        private static void processProjectCopyStyleImagesAndOtherProperties(IEnumerable<WebStyleBase> sourceStyles, WebProject destionationProject)
        {
            // Each source style is handled on its own; a destination style changes only when its
            // name equals the source name ignoring case, e.g. "Text" matches "TEXT", and every
            // such match is updated.
            foreach (var sourceStyle in sourceStyles)
            {
                var sourceArticleStyle = sourceStyle as WebArticleStyle;
                var sourceDatabaseStyle = sourceStyle as WebDatabaseStyle;

                if (sourceArticleStyle != null)
                {
                    // Article styles are listed with DirectOnly while database styles below use
                    // Bubble, so the two kinds are matched against differently looked-up sets.
                    var articleStyles = destionationProject.StyleManager.GetAllArticleStyles(WebStyleVisibilityKind.All, WebStyleLookupKind.DirectOnly);

                    foreach (var destinationStyle in articleStyles)
                    {
                        if (String.Compare(destinationStyle.Name, sourceArticleStyle.Name, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // The source's large image is fetched anew for each match and disposed
                            // after the destination has been stored.
                            using (var sourceIcon = sourceArticleStyle.GetCoreLargeImage())
                            {
                                destinationStyle.SetCoreLargeImage(sourceIcon.Image);
                                destinationStyle.UIName = sourceArticleStyle.UIName;

                                destinationStyle.NormalOrderPosition = sourceArticleStyle.NormalOrderPosition;

                                destinationStyle.Store();
                            }
                        }
                    }
                }
                else if (sourceDatabaseStyle != null)
                {
                    var databaseStyles = destionationProject.StyleManager.GetAllDatabaseStyles(WebStyleVisibilityKind.All, WebStyleLookupKind.Bubble);

                    foreach (var destinationStyle in databaseStyles)
                    {
                        if (String.Compare(destinationStyle.Name, sourceDatabaseStyle.Name, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            using (var sourceIcon = sourceDatabaseStyle.GetCoreLargeImage())
                            {
                                // For database styles only the large image is copied; UI name and
                                // order position stay as they are in the destination.
                                destinationStyle.SetCoreLargeImage(sourceIcon.Image);

                                destinationStyle.Store();
                            }
                        }
                    }
                }
                else
                {
                    // A style of any other kind aborts the whole run; styles earlier in the
                    // sequence have already been stored in the current project.
                    throw new ArgumentException();
                }
            }
        }

        public void DeleteStyleFromOtherProjects(WebStyleBase[] sourceStyle, String destinationbaseFolderPath)
        {
            ZlpFileOrDirectoryInfo[] openableWebProjectsPaths = new WebProjectHelper().GetOpenableWebProjectsPaths(_host, new ZlpFileOrDirectoryInfo(destinationbaseFolderPath), 20);

            if (openableWebProjectsPaths != null)
            {
                foreach (var projectPath in openableWebProjectsPaths)
                {
                    processFolderDeleteStyle(sourceStyle, projectPath);
                }
            }
        }

        private void processFolderDeleteStyle(IEnumerable<WebStyleBase> sourceStyle, ZlpFileOrDirectoryInfo folder)
        {
            using (var project = _host.ManufactureNewWebProject(false))
            {
                project.Events.CheckOpen.Add(targetWebProjectCheckOpen);
                project.Load(folder);
                new WebProjectCreationController(_host, null).UpgradeAndConvertWebProject(project, false);
                processProjectDeleteStyle(sourceStyle, project);
                project.Events.CheckOpen.Remove(targetWebProjectCheckOpen);

                project.Close(false, true);
            }
        }

        private static void processProjectDeleteStyle(IEnumerable<WebStyleBase> sourceStyles, WebProject destionationProject)
        {
            foreach (var sourceStyle in sourceStyles)
            {
                var sourceArticleStyle = sourceStyle as WebArticleStyle;
                var sourceDatabaseStyle = sourceStyle as WebDatabaseStyle;

                if (sourceArticleStyle != null)
                {
                    var articleStyles = destionationProject.StyleManager.GetAllArticleStyles(WebStyleVisibilityKind.All, WebStyleLookupKind.DirectOnly);

                    foreach (var destinationStyle in articleStyles)
                    {
                        // A matching destination style is deleted only when the destination
                        // project's style manager reports it unused; a used one stays.
                        if (String.Compare(destinationStyle.Name, sourceArticleStyle.Name, StringComparison.OrdinalIgnoreCase) == 0 && !destinationStyle.WebProject.StyleManager.IsArticleStyleUsed(destinationStyle.Name))
                        {
                            destinationStyle.Delete();
                        }
                    }

                    // After the destination styles, the source style itself is also deleted when
                    // its own project does not use it, so this check runs once per destination
                    // project for each source style.
                    if (!sourceArticleStyle.WebProject.StyleManager.IsArticleStyleUsed(sourceArticleStyle.Name))
                    {
                        sourceArticleStyle.Delete();
                    }
                }
                else if (sourceDatabaseStyle != null)
                {
                    var databaseStyles = destionationProject.StyleManager.GetAllDatabaseStyles(WebStyleVisibilityKind.All, WebStyleLookupKind.Bubble);

                    foreach (var destinationStyle in databaseStyles)
                    {
                        if (String.Compare(destinationStyle.Name, sourceDatabaseStyle.Name, StringComparison.OrdinalIgnoreCase) == 0 && !destinationStyle.WebProject.StyleManager.IsDatabaseStyleUsed(destinationStyle.Name))
                        {
                            destinationStyle.Delete();
                        }
                    }

                    if (!sourceDatabaseStyle.WebProject.StyleManager.IsDatabaseStyleUsed(sourceDatabaseStyle.Name))
                    {
                        sourceDatabaseStyle.Delete();
                    }
                }
                else
                {
                    throw new ArgumentException();
                }
            }
        }

        /// <summary>
        /// Answers every CheckOpen request from a destination project by setting Success to true.
        /// </summary>
        private static void targetWebProjectCheckOpen(object sender, WebProjectCheckOpenEventArgs e)
        {
            e.Success = true;
        }

    }
}
