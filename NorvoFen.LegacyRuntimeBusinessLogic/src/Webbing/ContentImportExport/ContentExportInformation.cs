/*
 * Holds the settings for one content export: cancellation, destination folder, name, description
 * and list image.
 */
using System.Drawing;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Sys;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ContentImportExport
{
	public class ContentExportInformation
	{
		public Cancelable Cancelable { get; set; }

		public string DestinationFolderPath { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public Image ListImage { get; set; }

		/// <summary>
		/// Joins the destination folder with the name made into a valid file name, hyphens allowed,
		/// plus .xml.
		/// </summary>
		public string DestinationFilePathIntelligent
		{
			get
			{
				return ZlpPathHelper.Combine(DestinationFolderPath,
					ProducerStringHelper.MakeValidFileName(Name,
						new ValidFileOrFolderNameParameters { AdditionalValidChars = new[] { '-' } }) + ".xml");
			}
		}
	}
}
