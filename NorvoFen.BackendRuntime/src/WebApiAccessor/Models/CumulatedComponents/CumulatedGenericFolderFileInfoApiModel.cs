/*
 * Name, relative folder path, size and last-modified time of one file in a cumulated generic
 * folder.
 */
using System;

namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.CumulatedComponents
{
    public sealed class CumulatedGenericFolderFileInfoApiModel
    {
        public string FileName { get; set; }
        public string RelativeFolderPath { get; set; }
        public long FileSize { get; set; }
        public DateTime FileLastModified { get; set; }
    }
}
