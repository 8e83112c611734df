/*
 * Holds the settings for one content export: cancel support, destination folder, name, description
 * and list image. It derives the output file path from the folder and the name.
 */
using System.Drawing;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ContentImportExport
{
    public class ContentExportInformation
    {

        public Cancelable Cancelable { get; set; }

        public string DestinationFolderPath { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public Image ListImage { get; set; }

        /// <summary>
        /// Passes Name through MakeValidFileName, with '-' added to the allowed characters. It
        /// appends .xml and combines the result with DestinationFolderPath.
        /// </summary>
        public string DestinationFilePathIntelligent
        {
            get
            {
                return ZlpPathHelper.Combine(
                    DestinationFolderPath,
                    ProducerStringHelper.MakeValidFileName(Name, new ValidFileOrFolderNameParameters() { AdditionalValidChars = new[] { '-' } }) + ".xml");
            }
        }      

    }
}
