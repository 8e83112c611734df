/*
 * Reports the content file an export produced; set only inside this assembly.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ContentImportExport
{
	public class ContentExportResult
	{
		public ContentFile ExportedFile { get; internal set; }
	}
}
