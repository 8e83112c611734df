/*
 * Deep-copies a paragraph onto another page. It takes all stored information from the source,
 * clears the ID and unique identity so a new record results, points the copy at the destination
 * page, stores it, and then clones each source column under it.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Paragraphs;

public static class ParagraphCloneController {
    public static WebParagraph CopyParagraphToPage(WebProject webProject,
        WebParagraph sourceParagraph, WebPage destinationPage) {
        var newParagraph = new WebParagraph(webProject);
        newParagraph.CopyFrom(sourceParagraph, StoreInformation.All);
        newParagraph.ResetID();
        newParagraph.ResetUnique();
        newParagraph.PageID = destinationPage.ID;
        // This must run before the columns are copied, because each column clone reads this
        // paragraph's ID, PageID and AreaName.
        newParagraph.Store();
        //// copy columns
        foreach (var column in sourceParagraph.Columns) {
            ParagraphColumnCloneController.CopyParagraphColumnToParagraph(webProject, column, newParagraph);
        }
        return newParagraph;
    }
}
