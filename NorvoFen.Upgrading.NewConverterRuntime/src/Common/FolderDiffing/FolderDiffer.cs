/*
 * Walks two folder trees and passes every file whose DiffKind is not Same to a callback.
 * DiffFolders makes two passes that share one list of lowercased full paths. The first compares
 * left against right, and the second compares right against left with flip set, so results keep
 * their left/right orientation. Files paired in the first pass are skipped in the second, so the
 * reverse pass only reports files that exist just on the right.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZetaLongPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Common.FolderDiffing
{
    internal static class FolderDiffer
    {
        public static void DiffFolders(ZlpDirectoryInfo rootFolderLeft, ZlpDirectoryInfo rootFolderRight, Func<FolderDiffInfo, bool> onDiff)
        {
            var processedFiles = new List<string>();

            doProcessFolders(processedFiles, rootFolderLeft, rootFolderRight, onDiff, flip: false);
            // A false from onDiff stops only its own pass, and this reverse pass starts either
            // way. Example: left has x.txt, and right has x.txt and y.txt. Pass one compares x.
            // Pass two skips x and reports y as LeftMissing.
            doProcessFolders(processedFiles, rootFolderRight, rootFolderLeft, onDiff, flip: true);
        }

        private static bool doProcessFolders(ICollection<string> processedFiles, ZlpDirectoryInfo rootFolderLeft, ZlpDirectoryInfo rootFolderRight, Func<FolderDiffInfo, bool> onDiff, bool flip)
        {
            if(!doProcessFiles(processedFiles, rootFolderLeft, rootFolderRight, onDiff, flip))
            {
                return false;
            }
            foreach (var subfolderLeft in rootFolderLeft.GetDirectories())
            {
                // The matching right subfolder may not exist. doProcessFiles then treats it as
                // empty, so each left file in it comes out RightMissing.
                var subfolderRight = rootFolderRight.CombineDirectory(subfolderLeft.Name);
                if(!doProcessFolders(processedFiles, subfolderLeft, subfolderRight, onDiff, flip))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool doProcessFiles(ICollection<string> processedFiles, ZlpDirectoryInfo rootFolderLeft, ZlpDirectoryInfo rootFolderRight, Func<FolderDiffInfo, bool> onDiff, bool flip)
        {
            var leftFiles = rootFolderLeft.GetFiles();
            var rightFiles = rootFolderRight.Exists ? rootFolderRight.GetFiles() : new ZlpFileInfo[0];

            foreach (var leftFile in leftFiles)
            {
                if(!processedFiles.Contains(leftFile.FullName.ToLowerInvariant()))
                {
                    processedFiles.Add(leftFile.FullName.ToLowerInvariant());

                    var leftFileName = leftFile.Name;
                    var rightFile = rightFiles.FirstOrDefault(rf => rf.Name.EqualsNoCase(leftFileName));

                    if (rightFile != null && !processedFiles.Contains(rightFile.FullName.ToLowerInvariant()))
                    {
                        processedFiles.Add(rightFile.FullName.ToLowerInvariant());
                    }
                
                    var diffInfo = new FolderDiffInfo
                    {
                        CurrentFileLeft = flip ? rightFile : leftFile,
                        CurrentFileRight = flip ? leftFile : rightFile
                    };

                    // Only differences reach onDiff.
                    if (diffInfo.GetDiffKind() != DiffKind.Same && !onDiff(diffInfo))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
