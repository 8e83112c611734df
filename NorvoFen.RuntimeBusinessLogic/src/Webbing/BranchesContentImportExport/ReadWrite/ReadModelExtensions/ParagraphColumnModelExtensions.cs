#nullable enable
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModelExtensions
{
	/// <summary>
	/// Erweiterungen für <see cref="ParagraphColumnModel"/>
	/// </summary>
	internal static class ParagraphColumnModelExtensions
	{
		/// <summary>
		/// Spalte aus den Werten erzeugen.
		/// </summary>
		/// <param name="model">Datenmodell.</param>
		/// <param name="project">Ziel-Projekt.</param>
		/// <returns>Erzeugte Spalte.</returns>
		public static WebParagraphColumn ToParagraphColumn(this ParagraphColumnModel model, WebProject project)
		{
			// Only the order and the area are copied directly. Everything else comes from Values
			// and DynamicSettings, where the last entry wins when keys repeat.
			var col = new WebParagraphColumn(project)
			{
				OrderPosition = model.OrderPosition,
				AreaName = model.AreaName
			};

			// Werte in der Ziel-Spalte zuweisen
			model.Values?.ForEach(cm => { col.Values[cm.Item1] = cm.Item2; });

			// Dynamische Eigenschaften in der Ziel-Spalte zuweisen
			model.DynamicSettings?.ForEach(cm => { col.DynamicSettings[cm.Item1] = cm.Item2; });

			return col;
		}
	}
}
