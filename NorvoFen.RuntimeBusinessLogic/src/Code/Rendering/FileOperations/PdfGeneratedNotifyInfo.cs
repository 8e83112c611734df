using System;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.PdfOperations;
using NorvoFen.RuntimeBusinessLogic.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.FileOperations
{
    /// <summary>
    /// A PdfGeneratedNotifyInfo object holds information about a PDF that got generated.
    /// </summary>
    public sealed class PdfGeneratedNotifyInfo
    {
        /// <summary>
        /// Gets or sets the path of the source file the PDF got generated from.
        /// </summary>
        public string SourceFilePathGeneratedFrom
        {
            // Source and destination paths are plain settable values; nothing checks them or keeps
            // them consistent with Version.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the path of the destination file the PDF was written to.
        /// </summary>
        public string DestinationFilePathWrittenTo
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the <see cref="NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning.VersioningVersion">VersioningVersion</see> 
        /// of the source file.
        /// </summary>
        /// <value>The version.</value>
        public VersioningVersion Version
        {
            get;
            set;
        }
    }
}
