/*
 * Extension helpers for the background model: an emptiness check, trimming, cloning, equality and
 * rendering as CSS declarations. AsString collects the output of the private get* helpers in the
 * order background, repeat, size, position, attachment, one line each. The image URL is the raw
 * object ID, or the translator's result for the resolved asset when both a translator and a loaded
 * project are given.
 */
using System;
using System.Text;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssBackgroundImageSimple
{
   public static class CssBackgroundImageSelectSimpleModelExtensions
   {
      /// <summary>
      /// Only null counts as empty; a model whose properties are all blank is not empty.
      /// </summary>
      public static bool IsEmpty(this CssBackgroundImageSelectSimpleModel model)
      {
         return model == null;
      }

      /// <summary>
      /// Each access returns a new instance, so a caller may change it freely.
      /// </summary>
      public static CssBackgroundImageSelectSimpleModel Empty => new CssBackgroundImageSelectSimpleModel();

      public delegate string TranslateImageUrlDelegate(WebImageAsset asset);

      /// <summary>
      /// Example: ImageObjectID 'x', Repeat 'no-repeat' and the rest blank give two lines,
      /// 'background: url("x");' and 'background-repeat: no-repeat;'. A null or all-blank model
      /// gives an empty string.
      /// </summary>
      public static string AsString(this CssBackgroundImageSelectSimpleModel model, WebProject webProject, TranslateImageUrlDelegate translate)
      {
         var sb = new StringBuilder();

         sb.AppendLineIfNonEmpty(getBackground(model, webProject, translate));
         sb.AppendLineIfNonEmpty(getBackgroundRepeat(model));
         sb.AppendLineIfNonEmpty(getBackgroundSize(model));
         sb.AppendLineIfNonEmpty(getBackgroundPosition(model));
         sb.AppendLineIfNonEmpty(getBackgroundAttachment(model));

         return sb.ToString().Trim();
      }

      /// <summary>
      /// Changes the model in place, applying TrimIntelligent to each of the five properties.
      /// </summary>
      public static void TrimAll(this CssBackgroundImageSelectSimpleModel model)
      {
         if (model != null)
         {
            model.Attachment = model.Attachment.TrimIntelligent();
            model.ImageObjectID = model.ImageObjectID.TrimIntelligent();
            model.Position = model.Position.TrimIntelligent();
            model.Repeat = model.Repeat.TrimIntelligent();
            model.Size = model.Size.TrimIntelligent();
         }
      }

      /// <summary>
      /// Copies the properties one by one; null stays null.
      /// </summary>
      public static CssBackgroundImageSelectSimpleModel Clone(this CssBackgroundImageSelectSimpleModel model)
      {
         if (model == null)
            return null;

         return new CssBackgroundImageSelectSimpleModel
         {
            Attachment = model.Attachment,
            ImageObjectID = model.ImageObjectID,
            Position = model.Position,
            Repeat = model.Repeat,
            Size = model.Size
         };
      }

      /// <summary>
      /// Unlike AreModelsEqual in the controller, this comparison is case-sensitive. It also trims
      /// both models in place first, so calling it changes its arguments.
      /// </summary>
      public static bool IsEqualTo(this CssBackgroundImageSelectSimpleModel model, CssBackgroundImageSelectSimpleModel other)
      {
         if (model == null && other == null)
            return true;

         if (model == null || other == null)
            return false;

         TrimAll(model);
         TrimAll(other);

         return model.Attachment == other.Attachment &&
                model.ImageObjectID == other.ImageObjectID &&
                model.Position == other.Position &&
                model.Repeat == other.Repeat &&
                model.Size == other.Size;
      }

      private static string getBackground(
         CssBackgroundImageSelectSimpleModel model,
         WebProject webProject,
       TranslateImageUrlDelegate translate)
      {
         var sb = new StringBuilder();
         sb.Append("background: ");

         bool didAppend = false;

         if (!string.IsNullOrWhiteSpace(model?.ImageObjectID))
         {
            // Without a translator or a loaded project, the raw object ID goes into url().
            // Otherwise the asset is looked up by the trimmed ID.
            if (translate == null || webProject?.IsLoaded != true)
            {
               sb.AppendFormat("url(\"{0}\") ", model.ImageObjectID);
               didAppend = true;
            }
            else
            {
               var asset = webProject.AssetManager.GetImageAssetByObjectIDLazy(model.ImageObjectID.Trim());
               // If the asset is not found, no background declaration is produced.
               if (asset != null)
               {
                  sb.AppendFormat("url(\"{0}\") ", translate(asset));
                  didAppend = true;
               }
            }
         }

         // Trim removes the space before ';', giving, for example, background: url("x");.
         return !didAppend ? string.Empty : (sb.ToString().Trim() + ";");
      }

      /// <summary>
      /// This and the three helpers below emit their property only for a non-blank value, trimmed.
      /// Otherwise they return an empty string, which AppendLineIfNonEmpty skips.
      /// </summary>
      private static string getBackgroundRepeat(CssBackgroundImageSelectSimpleModel model)
      {
         return !string.IsNullOrWhiteSpace(model?.Repeat)
                   ? "background-repeat: " + model.Repeat.Trim() + ";"
                   : string.Empty;
      }

      private static string getBackgroundSize(CssBackgroundImageSelectSimpleModel model)
      {
         return !string.IsNullOrWhiteSpace(model?.Size)
                   ? "background-size: " + model.Size.Trim() + ";"
                   : string.Empty;
      }

      private static string getBackgroundPosition(CssBackgroundImageSelectSimpleModel model)
      {
         return !string.IsNullOrWhiteSpace(model?.Position)
                   ? "background-position: " + model.Position.Trim() + ";"
                   : string.Empty;
      }

      private static string getBackgroundAttachment(CssBackgroundImageSelectSimpleModel model)
      {
         return !string.IsNullOrWhiteSpace(model?.Attachment)
                   ? "background-attachment: " + model.Attachment.Trim() + ";"
                   : string.Empty;
      }
   }
}
