/*
 * Writes the project's monitoring status file, content.status inside a content folder under the
 * project base folder. Each write stores the current local time in invariant format and a fresh
 * GUID on separate lines, so the file's content, and any hash taken of it, differs after every
 * write. A null or unloaded project is skipped and only logged, and the ID passed in serves only
 * to tag the log lines.
 */
using System;
using System.Globalization;
using System.Text;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaLongPaths;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.ProjectDbMonitoring
{
    public sealed class ProjectDbMonitoringController
    {
        public const string StatusFileName = "content.status";

        private readonly WebProject _project;
        private readonly Guid _uniqueID;

        public ProjectDbMonitoringController(WebProject project, Guid uniqueID)
        {
            _project = project;
            _uniqueID = uniqueID;
        }

        public void UpdateStatusFile()
        {
            if (_project != null && _project.IsLoaded)
            {
                var contentDirectory = _project.BaseFolderPath;
                var statusFile = contentDirectory.CombineFile("content", StatusFileName);

                LogCentral.Current.Info($"[{nameof(ProjectDbMonitoringController)}] Writing ID „{_uniqueID:D}“ content to file „{statusFile}“.");
                statusFile.WriteAllText(getContentForFile(), null);
            }
            else
            {
                LogCentral.Current.Info($"[{nameof(ProjectDbMonitoringController)}] NOT writing for ID „{_uniqueID:D}“, because project is NULL or not loaded.");
            }
        }

        private static string getContentForFile()
        {
            var sb = new StringBuilder();
            sb.AppendLine(DateTime.Now.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine(Guid.NewGuid().ToString("N"));

            return sb.ToString();
        }
    }
}
