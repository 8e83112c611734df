/*
 * Copies one paragraph column under another paragraph. It clones all stored information, clears
 * the ID and unique identity, and takes area name, page ID and paragraph ID from the destination,
 * so the copy belongs to the target rather than the source. It then stores the column and copies
 * its articles together with their assets.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Paragraphs;

public static class ParagraphColumnCloneController {
    public static void CopyParagraphColumnToParagraph(WebProject webProject,
                                              WebParagraphColumn sourceColumn, 
                                              WebParagraph destinationParagraph) {
        var newColumn = new WebParagraphColumn(webProject);
        newColumn.CopyFrom(sourceColumn, StoreInformation.All);
        newColumn.ResetID();
        newColumn.ResetUnique();
        newColumn.AreaName = destinationParagraph.AreaName;
        newColumn.PageID = destinationParagraph.PageID;
        newColumn.ParagraphID = destinationParagraph.ID;
        // Stored before the articles are copied, since each article copy is attached to this new
        // column.
        newColumn.Store();
        // copy items
        foreach (var art in sourceColumn.GetArticles(ArticleActiveMode.All)) {
            ArticleCloneController.CopyPageItemToParagraphColumnIncludingAssets(webProject, art, newColumn);
        }
    }
}
