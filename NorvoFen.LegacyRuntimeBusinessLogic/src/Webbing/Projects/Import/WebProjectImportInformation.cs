/*
 * Carries the settings for one web project import, whether from a local folder or a remote
 * address, and derives where the import reads from and what name the web gets. IsLocalSource,
 * decided by ProducerFileHelper.IsFilePath on SourceUrl, drives both derived properties: a local
 * source is used in place, and a remote one is read through TempPath.
 */
using System;
using NorvoFen.LegacyRuntimeBase.Sys;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Snapshots;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.HeaderInformation;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Import
{
    public class WebProjectImportInformation
    {
        public LayoutHeaderInformation Layout { get; set; }
        public LayoutSnapshot Variant { get; set; }
        public bool DownloadOnlyNoImport { get; set; }
        public string SourceUrl { get; set; }
        public string TempPath { get; set; }
        public Cancelable WantCancel { get; set; }
        public UploadProgressAction Progress { get; set; }
        public bool Cleanup { get; set; }

        public bool IsLocalSource
        {
            get { return ProducerFileHelper.IsFilePath(SourceUrl); }
        }

        public ZlpDirectoryInfo ImportSourceFolderPath
        {
            get
            {
                if (IsLocalSource)
                {
                    return new ZlpDirectoryInfo(this.SourceUrl);
                }
                else
                {
                    // For a remote source the folder comes from TempPath rather than SourceUrl, so
                    // TempPath has to be set before this property is read.
                    return new ZlpDirectoryInfo(TempPath);
                }
            }
        }

        public string WebName
        {
            get
            {
                if (IsLocalSource)
                {
                    ZlpDirectoryInfo dinfo = new ZlpDirectoryInfo(this.SourceUrl);
                    return dinfo.Name;
                }
                else
                {
                    // Uri needs an absolute address here; a relative or malformed SourceUrl makes
                    // the constructor throw UriFormatException, and a null one throws
                    // ArgumentNullException.
                    Uri uri = new Uri(this.SourceUrl);
                    return uri.Host;
                }
            }
        }
    }
}
