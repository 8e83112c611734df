/*
 * Rewrites one HTML template fragment. Its <zp:grid> blocks are parsed, and for each menu grid the
 * converted grid partial is written once per grid-template name. The block is then replaced by a
 * system.partial call, while other grid types are left untouched. The rewritten HTML is written
 * back to FilePathToWriteTo. Because the context and its ProcessedGridTemplateNames list are
 * shared across calls, a partial is not rewritten when a later fragment uses the same grid.
 */
using System;
using System.IO;

namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.ZptplConversion.Navigation
{
	using NorvoFen.ToolsConverterRuntime.Tools;
	
	
	internal sealed class NavigationConverter
	{
		private NavigationConverterContext _context;

		public NavigationConverter(NavigationConverterContext context) {
			this._context = context;
		}

		public NavigationConverterContext Context {
			get {
				return this._context;
			}
		}

		/// <summary>
		/// Definitions are parsed once from the original text, and each replacement then edits
		/// HtmlContentToProcess in place. The file is written even when nothing changed, after its
		/// directory has been created, since WriteAllText does not create folders.
		/// </summary>
		public void Convert(NavigationConverterSingleFragmentInformation information) {
			var gridInHtmlDefinitions = new GridTemplateInHtmlDefinitionExtractor().Parse(information.HtmlContentToProcess, information.FilePathToWriteTo);
			foreach (var gridInHtmlDefinition in gridInHtmlDefinitions) {
				convertOneGridHtmlDefinition(gridInHtmlDefinition, information);
			}
			Directory.CreateDirectory(Path.GetDirectoryName(information.FilePathToWriteTo));
			File.WriteAllText(information.FilePathToWriteTo,information.HtmlContentToProcess);
		}

		private void convertOneGridHtmlDefinition(GridTemplateInHtmlDefinition grid, NavigationConverterSingleFragmentInformation information) {
			// Only Menu blocks are converted, and every other listed type is skipped without
			// change. The default branch throws only for a value outside the enum.
			switch (grid.Type) {
				case GridTemplateInHtmlDefinitionExtractor.GridType.Unknown:
				case GridTemplateInHtmlDefinitionExtractor.GridType.Area:
				case GridTemplateInHtmlDefinitionExtractor.GridType.Toc:
				case GridTemplateInHtmlDefinitionExtractor.GridType.TopMenuItem:
				case GridTemplateInHtmlDefinitionExtractor.GridType.XMenu:
				case GridTemplateInHtmlDefinitionExtractor.GridType.Path:
				case GridTemplateInHtmlDefinitionExtractor.GridType.WebArticleOverview:
				case GridTemplateInHtmlDefinitionExtractor.GridType.Database:
					break;
				case GridTemplateInHtmlDefinitionExtractor.GridType.Menu:
					convertMenu(grid, information);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private void convertMenu(GridTemplateInHtmlDefinition gridTemplateInHtmlDefinition, NavigationConverterSingleFragmentInformation information) {
			// The block must supply a grid-template parameter, or the indexer throws
			// KeyNotFoundException.
			string gridName=gridTemplateInHtmlDefinition.Parameters["grid-template"];
			// The grid is looked up with type "Navigation" and must exist in the zptpl file. The
			// partial's file name is the template's stored Name plus ".html", passed through
			// MakeValidFileName.
			var gridFileName = PathHelper.MakeValidFileName(this._context.ZptplFile.GetGridTemplate(gridName,"Navigation").Name+".html");
			string targetPath = Path.Combine(this._context.PartialsFolderPath, gridFileName);
			// The check uses the raw parameter value with a List.Contains that respects case. So
			// "Main" and "main" are each converted and written once, both to the same target file.
			if (!_context.ProcessedGridTemplateNames.Contains(gridName)) {
				_context.ProcessedGridTemplateNames.Add(gridName);
				var gridCode= new NavigationGridConverter(this._context).ConvertToString(gridTemplateInHtmlDefinition);
				File.WriteAllText(targetPath, gridCode);
			}
			string replacementCode;
			// Nested contexts pass the current item's id. For example, at Level 1 a grid named
			// Main yields <$= system.partial("Main.html", p.id) $>, while Level 0 passes only the
			// file name.
			if (_context.Level > 0) {
				replacementCode = "<$= system.partial(\"" + gridFileName + "\", p.id) $>";
			}
			else {
				replacementCode = "<$= system.partial(\"" + gridFileName + "\") $>";
			}
			// String.Replace swaps every occurrence of this exact block text, not just the first.
			information.HtmlContentToProcess=information.HtmlContentToProcess.Replace(gridTemplateInHtmlDefinition.FullMatch, replacementCode);
		}
	}
}
