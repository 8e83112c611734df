/*
 * Carries the predicted reach of an article deletion back to callers.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles
{
    public sealed class FutureArticleDeletionResult
    {
        public ArticleDeletionEffect What { get; set; }
    }
}
