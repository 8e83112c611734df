/*
 * Extension methods that set up new shop articles and their per-language entries, pick a preview
 * image, clear an article's scaled-image cache entry and convert localized fields to and from a
 * MultiLanguageTextGroup. Numbering can draw on an optional InitializationHelperInformation, whose
 * counters Initialize advances so that repeated calls in one batch get consecutive numbers.
 * GetLanguage is the shared lookup: it finds a language case-insensitively or creates, initializes
 * and appends one, so Initialize and FromMultiLanguageText add entries to the article as a side
 * effect.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.MultiLanguage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper
{
  public static class ShopArticleModelExtensions
  {
    /// <summary>
    /// Numbers the article, marks it active and ensures it has a named default-language entry; the
    /// ordinal comes from ihi when it holds a positive NextArticleNumberOrdinal, otherwise from the
    /// controller.
    /// </summary>
    public static ShopArticleModel Initialize(this ShopArticleModel model, ShopContext context, InitializationHelperInformation ihi = null)
    {
      var controller = new ShopArticleController(context);
      // Example: ihi.NextArticleNumberOrdinal = 7 gives Number "A-7" and default name "Artikel 7";
      // without ihi, or with 0, the controller supplies the ordinal.
      var youNumberOrdinal = ihi?.NextArticleNumberOrdinal is > 0 ? ihi.NextArticleNumberOrdinal : controller.GetNextArticleNumberOrdinal();
      model.Number = $"A-{youNumberOrdinal}";
      model.IsActive = true;

      var defaultLegalEntity = ihi?.DefaultLegalEntity ?? new ShopLegalEntityController(context).GetDefaultEntity();
      // initOnDemand is false so the language step computes no ordinal of its own; the name is set
      // on the next line from the same ordinal, and only when empty, so an existing name is kept.
      var language = model.GetLanguage(defaultLegalEntity.LanguageCode, context, ihi, false);
      if (language.Name == null) language.Name = $"Artikel {youNumberOrdinal}";

      // Advances the batch counters: NextArticleNumberOrdinal 7 becomes 8; when it is not
      // positive, a positive ArticleCount rises by one instead, and a zero ArticleCount stays
      // zero.
      if (ihi != null)
      {
        if(ihi.NextArticleNumberOrdinal > 0)
          ihi.NextArticleNumberOrdinal++;
        else
          if(ihi.ArticleCount>0)
            ihi.ArticleCount++;
      }
      return model;
    }

    /// <summary>
    /// Links a new language entry to its article; only an entry in the default legal entity's
    /// language, compared case-insensitively, gets a placeholder name, and only when initOnDemand
    /// is true.
    /// </summary>
    private static ShopArticleLanguageModel Initialize(this ShopArticleLanguageModel model, ShopArticleModel articleModel, ShopContext context, InitializationHelperInformation ihi = null, bool initOnDemand = true)
    {
      var defaultLegalEntity = ihi?.DefaultLegalEntity ?? new ShopLegalEntityController(context).GetDefaultEntity();
      if (model.LanguageCode.EqualsNoCase(defaultLegalEntity.LanguageCode))
      {
        if (initOnDemand)
        {
          // Priority: a positive NextArticleNumberOrdinal as is, else a positive ArticleCount plus
          // one, else the controller; for example NextArticleNumberOrdinal 0 and ArticleCount 4
          // give "Artikel 5".
          var youNumberOrdinal = ihi?.NextArticleNumberOrdinal is > 0 ? ihi.NextArticleNumberOrdinal : (ihi?.ArticleCount is > 0 ? ihi.ArticleCount + 1 : new ShopArticleController(context).GetNextArticleNumberOrdinal());
          model.Name = $"Artikel {youNumberOrdinal}";
        }
      }
      model.ArticleId = articleModel.Id ?? 0;
      model.Article = articleModel;
      return model;
    }

    public sealed class PreviewImageIntelligentResult
    {
      public Image Image { get; set; }
      /// <summary>
      /// False for the fallback image, which belongs to the caller or the context rather than to
      /// this call; ImageFilePath then stays null.
      /// </summary>
      public bool CanCallerDispose { get; set; }
      public string ImageFilePath { get; set; }
    }

    /// <summary>
    /// Search order: the working copy of the image of the variant with the smallest OrderPosition,
    /// then the first article image by OrderPosition with a set ImageOid and a loadable asset, then
    /// the fallback. A null article goes straight to the fallback.
    /// </summary>
    public static PreviewImageIntelligentResult GetPreviewImageIntelligent(this ShopArticleModel articleModel, ShopContext context, Image emptyImage = null)
    {
      // 1.: Bei Varianten: variante mit der kleinsten Position
      var firstVariantModel = articleModel?.Variants?.MinBy(j => j.OrderPosition);
      // Only this one variant is tried; if it yields no image, the remaining variants are skipped
      // and the article images are searched.
      if (firstVariantModel is { })
      {
        var imageAsset = context.Project.AssetManager.GetImageAssetByObjectIDLazy(firstVariantModel.ImageOid); 
        var variantImage = imageAsset?.GetImage(ImageFileVersion.WorkingCopy);
        if (variantImage is { })
          return new PreviewImageIntelligentResult { Image = variantImage, CanCallerDispose = true, ImageFilePath = imageAsset.GetFilePath(ImageFileVersion.WorkingCopy) };
      }

      // 2.: Sonst Bild mit der kleinsten Position nehmen
      var images = articleModel?.Images?.OrderBy(j => j.OrderPosition).ToList();

      if (images is { })
      {
        foreach (var imageModel in images)
        {
          if (!string.IsNullOrEmpty(imageModel?.ImageOid))
          {
            var imageAsset = context.Project.AssetManager.GetImageAssetByObjectIDLazy(imageModel.ImageOid);
            var image = imageAsset?.GetImage(ImageFileVersion.WorkingCopy);
            if (image is { })
              return new PreviewImageIntelligentResult { Image = image, CanCallerDispose = true, ImageFilePath = imageAsset.GetFilePath(ImageFileVersion.WorkingCopy) };
          }
        }
      }

      // 4.: Sonst keines ... 
      return new PreviewImageIntelligentResult { Image = emptyImage ?? context.ShopImageNone, CanCallerDispose = false };
    }

    /// <summary>
    /// Writes null into the cache under a key built from the project's UniqueID and the article Id,
    /// replacing any scaled image stored for this article.
    /// </summary>
    public static void InvalidateImageCache(this ShopArticleModel model, IGenericImageCachingContext imageCachingContext, ShopContext context)
    {
      var key = MemCacheHelper.MakeKey(context.Project.UniqueID, model.Id);
      imageCachingContext.PutScaledImageToCache(key, null);
    }

    /// <summary>
    /// When no entry matches, a new one gets the article's default guarantee mode, passes through
    /// the private Initialize with the same ihi and initOnDemand, and is appended to Languages,
    /// which is created if null.
    /// </summary>
    public static ShopArticleLanguageModel GetLanguage(this ShopArticleModel model, string languageCode, ShopContext context, InitializationHelperInformation ihi = null, bool initOnDemand = true)
    {
      var localModel = model.Languages?.FirstOrDefault(l => l.LanguageCode.EqualsNoCase(languageCode));
      if (localModel == null)
      {
        localModel = Initialize(
        new ShopArticleLanguageModel
        {
          LanguageCode = languageCode,
          LocalizedGaranMode = ShopGuaranteeDocuments.DefaultArticleGaranMode(model)
        }
        , model, context, ihi, initOnDemand);
        if (model.Languages == null)
          model.Languages = new List<ShopArticleLanguageModel>();
        model.Languages.Add(localModel);
      }

      return localModel;
    }

    /// <summary>
    /// Keys the group by property name, then language code; prices go through SetDecimal. No
    /// Languages gives an empty group.
    /// </summary>
    public static MultiLanguageTextGroup ToMultiLanguageText(this ShopArticleModel model)
    {
      var textGroup = new MultiLanguageTextGroup();

      model.Languages?.ForEach(l =>
      {
        textGroup[nameof(ShopArticleLanguageModel.Price)][l.LanguageCode].SetDecimal(l.Price);
        textGroup[nameof(ShopArticleLanguageModel.NonReducedPrice)][l.LanguageCode].SetDecimal(l.NonReducedPrice);
        textGroup[nameof(ShopArticleLanguageModel.ArticleDetailTemplate)][l.LanguageCode].Text = l.ArticleDetailTemplate;
        textGroup[nameof(ShopArticleLanguageModel.Name)][l.LanguageCode].Text = l.Name;
        textGroup[nameof(ShopArticleLanguageModel.Description)][l.LanguageCode].Text = l.Description;
        textGroup[nameof(ShopArticleLanguageModel.ShortDescription)][l.LanguageCode].Text = l.ShortDescription;
        textGroup[nameof(ShopArticleLanguageModel.SeoName)][l.LanguageCode].Text = l.SeoName;
        textGroup[nameof(ShopArticleLanguageModel.SeoDescription)][l.LanguageCode].Text = l.SeoDescription;
      });
      return textGroup;
    }

    /// <summary>
    /// Each item goes to the language of its code, created with initOnDemand true if missing, so a
    /// new default-language entry first gets a placeholder name that a Name item can overwrite.
    /// </summary>
    public static void FromMultiLanguageText(this ShopArticleModel model, MultiLanguageTextGroup textGroup, ShopContext context)
    {
      textGroup.Texts.ForEach(text =>
      {
        text.Items.ForEach(item =>
        {
          var article = model.GetLanguage(item.LanguageCode, context, null, true);
          switch (text.Key)
          {
            case nameof(ShopArticleLanguageModel.Price):
              article.Price = item.GetDecimal();
              break;
            case nameof(ShopArticleLanguageModel.NonReducedPrice):
              article.NonReducedPrice = item.GetDecimal();
              break;
            case nameof(ShopArticleLanguageModel.ArticleDetailTemplate):
              article.ArticleDetailTemplate = item.Text;
              break;
            case nameof(ShopArticleLanguageModel.Name):
              article.Name = item.Text;
              break;
            case nameof(ShopArticleLanguageModel.Description):
              article.Description = item.Text;
              break;
            case nameof(ShopArticleLanguageModel.ShortDescription):
              article.ShortDescription = item.Text;
              break;
            case nameof(ShopArticleLanguageModel.SeoName):
              article.SeoName = item.Text;
              break;
            case nameof(ShopArticleLanguageModel.SeoDescription):
              article.SeoDescription = item.Text;
              break;
            default:
              // The language entry for this item already exists by now, and items handled earlier
              // keep their new values.
              throw new ArgumentOutOfRangeException("Key", text.Key, null);
          }
        });
      });
    }
  }
}
