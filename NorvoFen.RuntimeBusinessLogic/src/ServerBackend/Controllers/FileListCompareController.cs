/*
 * Compares a local file list with a remote one, matching entries by path without regard to case
 * and with forward and back slashes treated alike. Remote entries with no local match are reported
 * as removed. Local entries are reported as modified when they are absent remotely, differ in
 * size, or differ in hash while both hashes are non-empty. Each lookup scans the other array, so
 * the cost grows with the product of the two list lengths.
 */
using System.Collections.Generic;
using System.Linq;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Enumerable = System.Linq.Enumerable;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers
{
    public sealed class FileListCompareController : BaseServerBackendController
    {
        public FileListCompareController(WebProject context)
            : base(context)
        {
        }

        public ServerBackendFileComparisonResult Compare(ServerBackendFileItemModel[] localFileList,
            ServerBackendFileItemModel[] remoteFileList)
        {
            var newItems = new List<ServerBackendFileItemModel>();
            var removedItems = new List<ServerBackendFileItemModel>();

            // Matching is by path only, so a file that was renamed shows up both here as removed
            // and below as modified.
            foreach (var remoteItem in remoteFileList)
            {
                var remotePath = ZlpPathHelper.ConvertForwardSlashsToBackSlashs(remoteItem.Path);

                if (!Enumerable.Any(localFileList,
                        lf => ZlpPathHelper.ConvertForwardSlashsToBackSlashs(lf.Path).EqualsNoCase(remotePath)))
                {
                    removedItems.Add(remoteItem);
                }
            }

            foreach (var localItem in localFileList)
            {
                var localPath = ZlpPathHelper.ConvertForwardSlashsToBackSlashs(localItem.Path);

                // If the remote list holds duplicate paths, only the first match is compared.
                var remoteItem = remoteFileList.FirstOrDefault(r =>
                        localPath.EqualsNoCase(ZlpPathHelper.ConvertForwardSlashsToBackSlashs(r.Path)));

                if (remoteItem != null)
                {
                    // Size is checked first. Hashes are compared only when sizes agree, so a size
                    // mismatch alone marks the file as modified.
                    if (localItem.Size != remoteItem.Size)
                    {
                        newItems.Add(localItem);
                    }
                    else if (!string.IsNullOrEmpty(localItem.Hash) && !string.IsNullOrEmpty(remoteItem.Hash))
                    {
                        // If either hash is null or empty, a file of equal size counts as
                        // unchanged even when its content differs.
                        if (localItem.Hash != remoteItem.Hash)
                        {
                            newItems.Add(localItem);
                        }
                    }
                }
                else
                {
                    // A local file with no remote counterpart is new to the server and goes into
                    // the same modified list.
                    newItems.Add(localItem);
                }
            }

            return new ServerBackendFileComparisonResult
            {
                    ItemsModified = newItems.ToArray(),
                    ItemsRemoved  = removedItems.ToArray()
            };
        }
    }
}
