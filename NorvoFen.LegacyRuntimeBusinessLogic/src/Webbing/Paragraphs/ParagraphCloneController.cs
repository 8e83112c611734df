/*
 * Copies a stored paragraph onto another page as a new database row. It then copies each of the
 * source's columns, and through them their page items, under the new paragraph.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

// ReSharper disable once CheckNamespace
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs
{
    /// <summary>
    /// ParagraphCloneController
    /// </summary>
    public static class ParagraphCloneController
    {
        /// <summary>
        /// CopyParagraphToPage
        /// </summary>
        /// <param name="webProject"></param>
        /// <param name="sourceParagraph"></param>
        /// <param name="destinationPage"></param>
        public static void CopyParagraphToPage(
            WebProject webProject,
            WebParagraph sourceParagraph,
            WebPage destinationPage)
        {
            // copy paragraph

            var p = new WebParagraph(webProject);

            p.CopyFrom(sourceParagraph, StoreInformation.All);
            // CopyFrom also copies the source's ID. Resetting it to 0 makes Store create a new row
            // rather than overwrite the source paragraph.
            p.ResetID();
            p.ResetUnique();
            p.PageID = destinationPage.ID;

            // Storing first gives the copy its database ID, which each column copy needs as its
            // ParagraphID.
            p.Store();

            // copy its columns

            foreach (WebParagraphColumn column in sourceParagraph.Columns)
            {
                ParagraphColumnCloneController.CopyParagraphColumnToParagraph(webProject, column, p);
            }
        }
    }
}
