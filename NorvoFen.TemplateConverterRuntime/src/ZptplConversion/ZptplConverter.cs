/*
 * Entry point. The zptpl file is copied into the destination folder, overwriting any existing
 * copy, and navigation conversion runs on that copy. Partials go to templates/partials under the
 * destination. A null, empty or nonexistent source path returns silently without logging.
 */
namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.ZptplConversion
{
	using System.IO;
	using NorvoFen.TemplateConverterRuntime.TemplateConversion.ZptplConversion.Navigation;
	using NorvoFen.ToolsConverterRuntime.Tools;
	
	
	internal sealed class ZptplConverter
	{
		public void Convert(string zptplSourceFilePath, string destinationFolderPath) {
			if (string.IsNullOrEmpty(zptplSourceFilePath) || !File.Exists(zptplSourceFilePath)) { return; }
			Log.Instance.Info("Beginne mit ZPTPL-Konvertierung. Quelldatei '{0}', Zielordner '{1}'.", zptplSourceFilePath, destinationFolderPath);
			string fileName = Path.GetFileName(zptplSourceFilePath);
			string zptplPath = Path.Combine(destinationFolderPath, fileName);
			File.Copy(zptplSourceFilePath, zptplPath,true);
			string fileFolderPath= Path.Combine(destinationFolderPath, "templates", "partials");

			// Template files are located beside the copied zptpl file, so templates under the
			// destination folder are rewritten, not those next to the source.
			new NavigationConverterHighLevel(zptplPath,fileFolderPath).Convert();
			Log.Instance.Info("Ende der ZPTPL-Konvertierung.");
		}
	}
}
