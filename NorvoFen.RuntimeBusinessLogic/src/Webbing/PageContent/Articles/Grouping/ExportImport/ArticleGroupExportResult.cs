/*
 * Holds what an export reports back: the folder written and a message list.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.ExportImport
{
    public sealed class ArticleGroupExportResult
    {
        public string SavedAsFolderPath { get; set; }
        public string[] Messages { get; set; }
    }
}
