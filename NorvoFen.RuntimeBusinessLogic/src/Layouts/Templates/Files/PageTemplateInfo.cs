/*
 * Describes a page template by its areas, name, image, file name and folder, with a page style
 * that JsonIgnore keeps out of serialized output.
 */
using Newtonsoft.Json;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.ParagraphsAndColumns;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files
{
	public sealed class PageTemplateInfo
	{
		public PageTemplateAreaInfo[] AreaInfos { get; set; }
		public string Name { get; set; }
		public string Image { get; set; }

		public string FileName { get; set; }
		public string FolderPath { get; set; }

		[ JsonIgnore ]
		public WebPageStyle PageStyle { get; set; }
	}
}
