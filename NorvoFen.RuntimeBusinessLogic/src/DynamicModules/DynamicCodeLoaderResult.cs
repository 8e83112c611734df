/*
 * Response data for a dynamic module: the available version, whether the caller is up to date, and
 * content given as bytes with name and size or as a download URL.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.DynamicModules
{
	public sealed class DynamicCodeLoaderResult
	{
		public InfoValue[] AdditionalInfos { get; set; }
		public byte[] ContentBytes { get; set; }

		public string ContentFileName { get; set; }

		public long ContentFileSize { get; set; }

		public string DirectDownloadFromUrl { get; set; }

		public DateTime IsVersionDate { get; set; }

		public string IsVersionNumber { get; set; }

		public string ModuleName { get; set; }

		public bool YourVersionIsUpToDate { get; set; }
	}
}
