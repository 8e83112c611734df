/*
 * Loads the zptpl file once and runs NavigationConverter over every template file it lists,
 * rewriting each file in place. A single Level 0 context is shared by all files. A grid partial
 * written while processing one file is therefore skipped for later files.
 */
using System.IO;

namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.ZptplConversion.Navigation
{
	using NorvoFen.ToolsConverterRuntime.Tools;
	
	
	internal class NavigationConverterHighLevel
	{
		private string _zptplSourceFilePath;
		private string _partialsFolderPath;

		public NavigationConverterHighLevel(string zptplSourceFilePath, string partialsFolderPath) {
			this._zptplSourceFilePath = zptplSourceFilePath;
			this._partialsFolderPath = partialsFolderPath;
		}

		public void Convert() {

			var context = new NavigationConverterContext {
                                 	ZptplFile= new ZptplFile(_zptplSourceFilePath),
					 Level=0,
					 PartialsFolderPath=_partialsFolderPath
			};
			// A new NavigationConverter is made per file, but all of them receive the same context
			// object.
			foreach (var zptplTemplateFilePath in context.ZptplFile.GetTemplateFilePaths()) {
				new NavigationConverter(context).Convert(new NavigationConverterSingleFragmentInformation {
					FilePathToWriteTo = zptplTemplateFilePath,
                    HtmlContentToProcess = File.ReadAllText(zptplTemplateFilePath)
                });
			}
		}
	}
}
