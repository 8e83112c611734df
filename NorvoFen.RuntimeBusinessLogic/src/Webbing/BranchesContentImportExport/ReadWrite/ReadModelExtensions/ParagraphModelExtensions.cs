#nullable enable
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModelExtensions
{
	/// <summary>
	/// Erweiterungen für <see cref="ParagraphModel"/>
	/// </summary>
	internal static class ParagraphModelExtensions
	{
		/// <summary>
		/// Paragraph aus den Werten erzeugen.
		/// </summary>
		/// <param name="model">Datenmodell.</param>
		/// <param name="project">Ziel-Projekt.</param>
		/// <returns>Erzeugter Paragraph.</returns>
		public static WebParagraph ToParagraph(this ParagraphModel model, WebProject project)
		{
			// Only the order and the area are set directly. The remaining content comes through
			// Values and DynamicSettings, which overwrite by key, so the last duplicate wins.
			var paragraph = new WebParagraph(project)
			{
				OrderPosition = model.OrderPosition,
				AreaName = model.AreaName
			};

			// Werte im Ziel-Paragraph zuweisen
			model.Values?.ForEach(cm => { paragraph.Values[cm.Item1] = cm.Item2; });

			// Dynamische Eigenschaften im Ziel-Paragraph zuweisen
			model.DynamicSettings?.ForEach(cm => { paragraph.DynamicSettings[cm.Item1] = cm.Item2; });

			return paragraph;
		}
	}
}
