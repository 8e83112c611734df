/*
 * Copies every paragraph of one page onto another, looking the source page's paragraphs up through
 * the destination page's project and cloning each one in turn.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
	public static class PageCloneController
	{
		public static void CopyParagraphs(WebPage sourcePage, WebPage destinationPage)
		{
			WebProject project = destinationPage.WebProject;
			Paragraphs.WebParagraphCollection paragraphs = project.ParagraphManager.GetParagraphsForPage(sourcePage.ID);
			foreach (Paragraphs.WebParagraph paragraph in paragraphs)
			{
				NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs.ParagraphCloneController.CopyParagraphToPage(project, paragraph, destinationPage);
			}
		}
	}
}
