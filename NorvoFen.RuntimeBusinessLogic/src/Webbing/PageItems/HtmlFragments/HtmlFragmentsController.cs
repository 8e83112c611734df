/*
 * Collects HTML fragments from three folders in turn: the host's global folder, the host's user
 * folder and the project's local folder. Each *.html file becomes a fragment titled with its file
 * name without extension and holding the file's text. A title already collected, compared
 * case-insensitively, is skipped, so a fragment from an earlier folder hides a same-titled one in
 * a later folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.HtmlFragments
{
    public sealed class HtmlFragmentsController
    {
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly WebProject _webProject;

        public HtmlFragmentsController(IRuntimeBusinessLogicHost host, WebProject webProject)
        {
            this._host = host;
            this._webProject = webProject;
        }

        public HtmlFragment[] GetFragments()
        {
            var folders = new[]
                        {
                            _host.FolderStorageManager.GlobalHtmlFragmentsFolder,
                            _host.FolderStorageManager.UserHtmlFragmentsFolder,
                            _webProject.SettingsGeneral.LocalHtmlFragmentsFolder,
                        };

            List<HtmlFragment> result = new List<HtmlFragment>();


            foreach (ZlpDirectoryInfo folder in folders)
            {
                doProcessFolder(folder, result);

            }

            return result.ToArray();
        }

        private static void doProcessFolder(ZlpDirectoryInfo folder, ICollection<HtmlFragment> result)
        {
            // Null or missing folders are skipped without error.
            if (folder != null && folder.Exists)
            {
                var files = folder.GetFiles("*.html");
                foreach (ZlpFileInfo file in files)
                {
                    var title = ZlpPathHelper.GetFileNameWithoutExtension(file.Name);
                    // Example: "Header.html" in the global folder and "header.html" in the local
                    // one give a single fragment, read from the global file.
                    if (result.Any(r => string.Equals(r.Title, title, StringComparison.InvariantCultureIgnoreCase)) == false)
                    {
                        string html = doReadFile(file);
                        // Empty or whitespace-only files are not added, so a same-titled file in a
                        // later folder can still supply that fragment.
                        if (string.IsNullOrWhiteSpace(html) == false)
                        {
                            result.Add(new HtmlFragment { Title = title, Html = html });
                        }

                    }
                }


            }
        }

        private static string doReadFile(ZlpFileInfo file)
        {
            
            return UnicodeString.ReadTextFile(file);
        }
    }
}
