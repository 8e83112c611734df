/*
 * Holds the result of comparing local files with the server: modified files, removed files, and
 * the local file list itself.
 */
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Models
{
    public sealed class ProjectOnServerDiffResult
    {
        public ServerBackendFileItemModel[] DiffItemsModified { get; set; }
        public ServerBackendFileItemModel[] DiffItemsRemoved { get; set; }
        public ServerBackendFileItemModel[] LocalFileList { get; set; }

        /// <summary>
        /// True when neither the modified array nor the removed array has items.
        /// </summary>
        public bool None => DiffItemsModified.None() && DiffItemsRemoved.None();
    }
}
