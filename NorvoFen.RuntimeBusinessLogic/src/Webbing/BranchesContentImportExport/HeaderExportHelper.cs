/*
 * Decides which paragraphs and images the branch export leaves out as header content. A paragraph
 * counts as header-only when its area is "Header" (any case) and it has exactly one column holding
 * exactly one article styled "SingleHeader". An image counts as header-only when it has at least
 * one usage and every usage's article sits in such a paragraph.
 */
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport
{
    static class HeaderExportHelper
    {
        private const string HeaderArea = @"Header";
        private const string HeaderStyleName = @"SingleHeader";

        public static bool IsHeaderOnlyParagraph(WebParagraph paragraph)
        {
            if (paragraph == null || !paragraph.AreaName.EqualsNoCase(HeaderArea)) return false;

            var columns = paragraph.Columns;
            if (columns.Count != 1) return false;

            var articles = columns[0].GetArticles(ArticleActiveMode.All);
            if (articles.Count != 1) return false;

            return articles[0].StyleName.EqualsNoCase(HeaderStyleName);
        }

        public static bool IsHeaderOnlyImage(WebImageAsset image)
        {
            var project = image.WebProject;

            var usages = ImageAssetUsageDeterminationController.GetUsages(new WebImageAssetCollection {image}, null, _ => { }, false);
            // An image with no usages is not header-only, so unused images are still exported.
            if (usages.Length == 0) return false;

            foreach (var imageAssetUsage in usages)
            {
                var article = project.ArticleManager.GetArticleByID(imageAssetUsage.ArticleID);
                // A usage whose article cannot be found makes the image count as not header-only.
                if (article == null) return false;

                if (!IsHeaderOnlyParagraph(article.Paragraph)) return false;
            }

            return true;
        }
    }
}
