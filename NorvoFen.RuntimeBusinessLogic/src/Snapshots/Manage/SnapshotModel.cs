/*
 * Describes one snapshot as coreGetOneModel builds it: path-hash ID, time taken, description,
 * preview file and loaded image, folder and archive.
 */
using System;
using System.IO;
using NorvoFen.RuntimeBase.Images;

namespace NorvoFen.RuntimeBusinessLogic.Snapshots.Manage
{
    public sealed class SnapshotModel
    {
        public int ID { get; set; }

        public DateTime TakenAt { get; set; }

        public string Description { get; set; }

        public FileInfo PreviewFile { get; set; }

        public MemoryStreamBitmapImageHolder Preview { get; set; }

        public DirectoryInfo Folder { get; set; }

        public FileInfo BackupFile { get; set; }
    }
}
