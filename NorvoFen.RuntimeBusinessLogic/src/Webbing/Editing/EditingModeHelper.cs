/*
 * Saves an article, paragraph or paragraph column as an XML snapshot in its PreviousSelf property,
 * and later rebuilds the object from that snapshot. Saving writes the object to an XML node and
 * stores the document's OuterXml. It also stamps EditingOwnerUnique with a string built from the
 * machine name and the process window handle. Restoring loads the XML back into a model, turns the
 * model into a web object in the same column or project, and copies all values onto the existing
 * instance. A blank or missing snapshot makes restoring do nothing, so a save has to happen first
 * for a restore to have any effect.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModelExtensions;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Reading;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Writing;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using System.Xml;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Editing;

public static class EditingModeHelper
{
    /// <summary>
    /// The result is "EOU-", the machine name, a dash, and the main window handle as eight
    /// uppercase hex digits. For example, handle 0x1A2B on machine HOST gives "EOU-HOST-00001A2B".
    /// A process without a main window has handle zero and gets "00000000".
    /// </summary>
    public static string MakeEditingOwnerUnique()
    {
        string processHashValue = $"{System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle.ToInt32():X8}";
        return $"EOU-{Environment.MachineName}-{processHashValue}";
    }

    public static void DeserializePreviousSelf(WebArticle self)
    {
        // The null-conditional also covers a null self, so a null object or a blank snapshot
        // returns without changes.
        if (string.IsNullOrWhiteSpace(self?.PreviousSelf))
        {
            return;
        }

        var doc = new XmlDocument();
        // LoadXml throws if the stored snapshot is not well-formed XML.
        doc.LoadXml(self.PreviousSelf);

        // The snapshot's first child is taken as the article element that SerializePreviousSelf
        // appended to an empty document.
        var model = ArticleLoader.LoadArticle(doc.FirstChild!,
                                              new ArticleLoaderInformation());

        // The ID is captured before CopyFrom and set again afterwards, so the instance keeps its
        // current ID whatever the snapshot holds.
        int id = self.ID;

        // The restored model is attached to the article's current paragraph column, not to
        // anything recorded in the snapshot.
        WebArticle article = model.ToArticle(self.ParagraphColumn);

        self.CopyFrom(article, StoreInformation.All);

        self.SetID(id);
        // Clearing the snapshot means a second call finds nothing and returns early.
        self.PreviousSelf = null;

        // Der EditingOwnerUnique verbleibt auf diesem Branch!
    }

    /// <summary>
    /// Unlike the article overload, this overload neither sets the ID again nor clears
    /// PreviousSelf.
    /// </summary>
    public static void DeserializePreviousSelf(WebParagraph self)
    {
        if (string.IsNullOrWhiteSpace(self?.PreviousSelf))
        {
            return;
        }

        var doc = new XmlDocument();
        doc.LoadXml(self.PreviousSelf);

        var model = ParagraphLoader.LoadParagraph(doc.FirstChild!,
                                                  new ParagraphLoaderInformation());

        // The paragraph is rebuilt in the instance's own web project.
        WebParagraph paragraph = model.ToParagraph(self.WebProject);

        self.CopyFrom(paragraph, StoreInformation.All);

        // Der EditingOwnerUnique verbleibt auf diesem Branch!
    }

    /// <summary>
    /// Follows the paragraph overload: it does not keep the ID and leaves PreviousSelf in place.
    /// </summary>
    public static void DeserializePreviousSelf(WebParagraphColumn self)
    {
        if (string.IsNullOrWhiteSpace(self?.PreviousSelf))
        {
            return;
        }

        var doc = new XmlDocument();
        doc.LoadXml(self.PreviousSelf);

        var model = ParagraphColumnLoader.LoadParagraphColumn(doc.FirstChild!,
                                                              new ParagraphColumnLoaderInformation());

        WebParagraphColumn paragraphColumn = model.ToParagraphColumn(self.WebProject);

        self.CopyFrom(paragraphColumn, StoreInformation.All);

        // Der EditingOwnerUnique verbleibt auf diesem Branch!
    }

    /// <summary>
    /// Each call overwrites any earlier snapshot and owner stamp, so only the most recent state can
    /// be restored.
    /// </summary>
    public static void SerializePreviousSelf(WebArticle self)
    {
        var doc = new XmlDocument();
        XmlNode node = ArticleWriter.WriteArticleToObject(self,
                                                          new ArticleWriterInformation());

        ReadWriteHelper.ImportAndAppendChild(doc, node);

        self.PreviousSelf = doc.OuterXml;
        self.EditingOwnerUnique = MakeEditingOwnerUnique();
    }

    public static void SerializePreviousSelf(WebParagraph self)
    {
        var doc = new XmlDocument();
        // The filter rejects every paragraph column, so the writer leaves nested columns out of
        // the paragraph snapshot.
        XmlNode node = ParagraphWriter.WriteParagraphToObject(self,
                                                              new ParagraphWriterInformation
                                                              {
                                                                  ShouldProcessParagraphColumn = _ => false
                                                              });

        ReadWriteHelper.ImportAndAppendChild(doc, node);

        self.PreviousSelf = doc.OuterXml;
        self.EditingOwnerUnique = MakeEditingOwnerUnique();
    }

    public static void SerializePreviousSelf(WebParagraphColumn self)
    {
        var doc = new XmlDocument();
        // The filter rejects every article, which keeps contained articles out of the column
        // snapshot.
        XmlNode node = ParagraphColumnWriter.WriteParagraphColumnToObject(self,
                                                                          new ParagraphColumnWriterInformation
                                                                          {
                                                                              ShouldProcessArticle = _ => false
                                                                          });

        ReadWriteHelper.ImportAndAppendChild(doc, node);

        self.PreviousSelf = doc.OuterXml;
        self.EditingOwnerUnique = MakeEditingOwnerUnique();
    }
}
