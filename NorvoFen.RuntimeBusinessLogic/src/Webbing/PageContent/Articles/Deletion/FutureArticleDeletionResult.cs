/*
 * Carries the cascade level predicted by ArticleDeletionController for an article deletion.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Deletion
{
    public sealed class FutureArticleDeletionResult
    {
        public ArticleDeletionEffect What { get; set; }
    }
}
