/*
 * Options object for ArticleLoader.LoadArticle; it declares no members.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Reading
{
    sealed class ArticleLoaderInformation
    {
    }
}
