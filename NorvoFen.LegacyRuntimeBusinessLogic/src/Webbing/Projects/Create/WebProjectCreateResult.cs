/*
 * Returns the created project's file or folder path; only this assembly can set it.
 */
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Create
{
    public class WebProjectCreateResult
    {
        public ZlpFileOrDirectoryInfo ProjectFileOrFolderPath
        {
            get;
            internal set;
        }
    }
}
