/*
 * Collects HTML fragments from three folders, in order: the host's global fragment folder, its
 * user fragment folder and the project's local one. Each .html file becomes an HtmlFragment titled
 * by its file name without extension. A title already taken by an earlier file is not added again.
 */
using System;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using ZetaLongPaths;
using System.Linq;


namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.HtmlFragments
{
    public sealed class HtmlFragmentsController
    {
        #region Private Fields (2) 

        private readonly IRuntimeBusinessLogicHost _host;
        private readonly WebProject _webProject;

        #endregion Private Fields 

        #region Constructors (1) 

        public HtmlFragmentsController(IRuntimeBusinessLogicHost host, WebProject webProject)
        {
            _host = host;
            _webProject = webProject;
        }

        #endregion Constructors 

        #region Public Methods (1) 

 

        /// <summary>
        /// Folder order decides precedence, so a global fragment hides a user or local fragment
        /// with the same title. The result is an empty array when no folder yields content.
        /// </summary>
        public HtmlFragment[] GetFragments()
        {
            var folders = new[]
            {
                _host.FolderStorageManager.GlobalHtmlFragmentsFolder,
                _host.FolderStorageManager.UserHtmlFragmentsFolder,
                _webProject.SettingsGeneral.LocalHtmlFragmentsFolder,
            };

            var result = new List<HtmlFragment>();
            foreach (var f in folders)
            {
                doProcessFolder(f, result);
            }

            return result.ToArray();
        }

        #endregion Public Methods 

        #region Private Methods (2) 

 

        /// <summary>
        /// Null or nonexistent folders are skipped. Titles compare case-insensitively, so
        /// "Header.html" and "header.html" give one fragment. A file whose text is empty or
        /// whitespace adds nothing and leaves its title free for a later file.
        /// </summary>
        private static void doProcessFolder(ZlpDirectoryInfo folder, ICollection<HtmlFragment> result)
        {
            if (folder != null && folder.Exists)
            {
                var files = folder.GetFiles("*.html");
                foreach (var file in files)
                {
                    string name = ZlpPathHelper.GetFileNameWithoutExtension(file.Name);
                    if (!result.Any(r => string.Equals(r.Title, name, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        string html = doReadFile(file);
                        if (!string.IsNullOrWhiteSpace(html))
                        {
                            result.Add(new HtmlFragment {Title = name, Html = html});
                        }
                    }
                }

            }
        }


        private static string doReadFile(ZlpFileInfo file)
        {
            return UnicodeString.ReadTextFile(file, null);
        }

        #endregion Private Methods 
    }
}
