/*
 * Carries the settings for exporting one branch's content, and derives the target .xml file path
 * from the destination folder and the name.
 */
using System.Drawing;
using NorvoFen.RuntimeBase.Images;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Sys;
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport
{
	public class BranchContentExportInformation
	{
		public Cancelable Cancelable { get; set; }
		public string DestinationFolderPath { get; set; }
		public string Name { get; set; }
		public Image ListImage { get; set; }

		public string DestinationFilePathIntelligent
		{
			get
			{
				var folder = this.DestinationFolderPath;
				var name = this.Name;
				var params2 = new ValidFileOrFolderNameParameters
					{
						AdditionalValidChars = new[]
							{
								'-',
							},
					};
				// The name is turned into a valid file name, with '-' allowed in addition to the
				// defaults, and ".xml" is appended; folder C:\Out and name My-Branch give
				// C:\Out\My-Branch.xml.
				return ZlpPathHelper.Combine( folder, name.MakeValidFileName( params2 ) + ".xml" );
			}
		}
	}
}
