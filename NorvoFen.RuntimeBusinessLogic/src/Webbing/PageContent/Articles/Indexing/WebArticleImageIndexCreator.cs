using System.Text;
using System.Text.RegularExpressions;

using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Indexing;

internal sealed class WebArticleImageIndexCreator
{
   private WebArticle _article;

   public WebArticleImageIndexCreator(WebArticle article)
   {
      _article = article;
   }

   public string GenerateImageAlbumIndex(string fieldValue)
   {
      // This substring test runs before the regex and returns empty for null, blank or
      // reference-free input. The test is case-sensitive, while the regex below ignores case.
      if (string.IsNullOrWhiteSpace(fieldValue) || !fieldValue.Contains("oid://assetcategory/"))
         return string.Empty;

      // refPage is null when the article has no page, and it is passed on to the text getters as
      // it is.
      var refPage = _article.Page?.ProjectFolder;

      var matches = Regex.Matches(fieldValue, @"\boid://assetcategory/([0-9]+)", RegexOptions.IgnoreCase);

      var sb = new StringBuilder();

      foreach (Match match in matches)
      {
         string catID = match.GetEffectiveMatchGroups()[1].Value;

         var assetCat = _article.WebProject.AssetManager.GetAssetCategoryByIDOrObjectID(catID);
         // A category ID that does not resolve adds nothing.
         if (assetCat != null)
         {
            foreach (var image in assetCat.GetImages())
            {
               var altText = image.GetDynamicAltText(refPage);
               if (!string.IsNullOrWhiteSpace(altText))
               {
                  sb.Append(altText);
                  sb.Append(' ');
               }

               var desc = image.GetDynamicDescription(refPage);
               if (!string.IsNullOrWhiteSpace(desc))
               {
                  sb.Append(desc);
                  sb.Append(' ');
               }
            }
         }
      }

      // Trim removes the space left after the last part that was appended.
      return sb.ToString().Trim();
   }

   public string GenerateSingleImageIndex(string fieldValue)
   {
      if (string.IsNullOrWhiteSpace(fieldValue) || !fieldValue.Contains("oid://image/"))
         return string.Empty;

      var refPage = _article.Page?.ProjectFolder;

      // The ID may contain word characters, slashes, $, German umlauts and ß, dots, braces and
      // hyphens. The capture stops at any other character, such as a quote or a space.
      var matches = Regex.Matches(fieldValue, @"\boid://image/([\w/$ÖÄÜöäüß\.\{\}\-]+)", RegexOptions.IgnoreCase);

      var sb = new StringBuilder();

      foreach (Match match in matches)
      {
         string imageOID = match.GetEffectiveMatchGroups()[1].Value;

         var image = _article.WebProject.AssetManager.GetImageAssetByObjectID(imageOID);
         // An image that does not resolve adds nothing.
         if (image != null)
         {
            var altText = image.GetDynamicAltText(refPage);
            if (!string.IsNullOrWhiteSpace(altText))
            {
               sb.Append(altText);
               sb.Append(' ');
            }

            var desc = image.GetDynamicDescription(refPage);
            if (!string.IsNullOrWhiteSpace(desc))
            {
               sb.Append(desc);
               sb.Append(' ');
            }
         }
      }

      return sb.ToString().Trim();
   }
}
