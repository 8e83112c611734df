/*
 * Allows inserting an article group when it needs no feature or the license manager reports that
 * feature.
 */
using NorvoFen.LicensingV13;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Grouping
{
    public static class ArticleGroupHelper
    {
        public static bool HasSufficientLicenseToInsertArticleGroup(ArticleGroup style)
        {
            return style.RequiredFeature == FeatureTypes.None || LicenseManager.Instance.HasFeature(style.RequiredFeature);
        }
    }

}
