/*
 * Maps a simple CSS background-image model to and from flat entries in a StringObjectDictionary.
 * Each key is the field name plus a suffix such as '-attachment' or '-imageObjectID'. GetModel
 * reads those entries. PutModel writes them back, adds a marker entry, stores the combined CSS
 * text under the bare field name and, when a translator is given, also writes temporary-URL
 * variants. DeleteModel removes the entries and may delete the referenced image asset. GetDefaults
 * fills a model from style defaults named after the CSS properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssBackgroundImageSimple
{
   public static class CssBackgroundImageSelectSimpleController
   {
      /// <summary>
      /// Written as the value of the '&lt;field&gt;-CssBackgroundImageSimpleSelect' entry on every
      /// put.
      /// </summary>
      private const string Magic = "e6409b43-28ff-41b1-9f02-b8ed539cb586";

      /// <summary>
      /// Two nulls are equal and a single null is not; otherwise all five properties must match
      /// under stringEquals.
      /// </summary>
      public static bool AreModelsEqual(CssBackgroundImageSelectSimpleModel m1, CssBackgroundImageSelectSimpleModel m2)
      {
         if (m1 == null && m2 == null)
            return true;

         if (m1 == null || m2 == null)
            return false;

         return stringEquals(m1.Attachment, m2.Attachment) &&
                stringEquals(m1.ImageObjectID, m2.ImageObjectID) &&
                stringEquals(m1.Position, m2.Position) &&
                stringEquals(m1.Repeat, m2.Repeat) &&
                stringEquals(m1.Size, m2.Size);
      }

      /// <summary>
      /// Null and empty count as equal; anything else is compared ignoring case, so 'Cover' equals
      /// 'cover'. No trimming is done, so ' cover' differs from 'cover'.
      /// </summary>
      private static bool stringEquals(string s1, string s2)
      {
         return (string.IsNullOrEmpty(s1) && string.IsNullOrEmpty(s2)) || s1.EqualsNoCase(s2);
      }

      /// <summary>
      /// Returns null only for a null dictionary. A null conversion result becomes an empty string,
      /// so the model returned has no null properties.
      /// </summary>
      public static CssBackgroundImageSelectSimpleModel GetModel(StringObjectDictionary values, string fieldName)
      {
         if (values == null)
            return null;

         return new CssBackgroundImageSelectSimpleModel
         {
            Attachment = ConvertHelper.ToString(values[fieldName + "-attachment"]) ?? string.Empty,
            ImageObjectID = ConvertHelper.ToString(values[fieldName + "-imageObjectID"]) ?? string.Empty,
            Position = ConvertHelper.ToString(values[fieldName + "-position"]) ?? string.Empty,
            Repeat = ConvertHelper.ToString(values[fieldName + "-repeat"]) ?? string.Empty,
            Size = ConvertHelper.ToString(values[fieldName + "-size"]) ?? string.Empty
         };
      }

      /// <summary>
      /// The sequence is turned into an array once, because it is searched four times.
      /// ImageObjectID is never set here.
      /// </summary>
      public static CssBackgroundImageSelectSimpleModel GetDefaults(IEnumerable<StyleDefault> defaults)
      {
         var defaults2 = defaults != null ? defaults.ToArray() : null;

         return new CssBackgroundImageSelectSimpleModel
         {
            Attachment = ConvertHelper.ToString(defaults2 != null ? StyleDefaultHelper.GetDefault(defaults2, "background-attachment") : null),
            Position = ConvertHelper.ToString(defaults2 != null ? StyleDefaultHelper.GetDefault(defaults2, "background-position") : null),
            Repeat = ConvertHelper.ToString(defaults2 != null ? StyleDefaultHelper.GetDefault(defaults2, "background-repeat") : null),
            Size = ConvertHelper.ToString(defaults2 != null ? StyleDefaultHelper.GetDefault(defaults2, "background-size") : null)
         };
      }

      /// <summary>
      /// First the stored image asset may be deleted. Then either only the image-ID entry is
      /// removed (imageOnly) or every entry of the field is.
      /// </summary>
      public static void DeleteModel(
         StringObjectDictionary values,
         string fieldName,
         WebProject webProject,
         bool imageOnly,
         string doNotDeleteIfImageObjectID,
         bool? isNew,
         Cancelable cancelable)
      {
         string imageObjectIDFieldName = fieldName + "-imageObjectID";
         string imageObjectID = ConvertHelper.ToString(values?[imageObjectIDFieldName]) ?? string.Empty;

         // The stored ID is not looked up when it equals doNotDeleteIfImageObjectID, so that image
         // is kept.
         var asset = WebAssetManager.EqualsImageObjectIDs(imageObjectID, doNotDeleteIfImageObjectID)
            ? null
            : webProject.AssetManager.GetImageAssetByObjectIDLazy(imageObjectID);

         // Nothing is deleted when isNew is true or the asset is marked not deletable; a null
         // isNew counts as false.
         if (asset != null && !(isNew ?? false) && !asset.IsNotDeletable)
         {
            // The asset is deleted only when GetUsages returns null or at most one usage.
            var usages = ImageAssetUsageDeterminationController.GetUsages(new List<WebImageAsset> { asset }, cancelable, _ => { }, false);
            if (usages == null || usages.Length <= 1)
               asset.Delete();
         }

         if (imageOnly)
         {
            values?.Remove(imageObjectIDFieldName);
            return;
         }

         // Picks the bare field key and every key starting with '<field>-', ignoring case, which
         // includes the marker and temporary-URL entries. The keys are first copied into a list,
         // so the dictionary is not changed while its keys are being enumerated.
         var toDeleteKeys = values?
            .Select(pair => pair.Key)
            .Where(key => key.StartsWithNoCase(fieldName + "-") || key.EqualsNoCase(fieldName))
            .ToList();

         toDeleteKeys?.ForEach(x => values?.Remove(x));
      }

      /// <summary>
      /// Writes every entry and overwrites any existing values.
      /// </summary>
      public static void PutModel(StringObjectDictionary values, string fieldName, CssBackgroundImageSelectSimpleModel model, Func<string, string> translateImageOidToTemporaryUrl = null)
      {
         doPutModel(values, fieldName, model, false, translateImageOidToTemporaryUrl);
      }

      private static void doPutModel(
          StringObjectDictionary values,
     string fieldName,
          CssBackgroundImageSelectSimpleModel model,
          bool onlyIfNonExisting,
        Func<string, string> translateImageOidToTemporaryUrl)
      {
         // Trimming runs first, so the stored entries and the combined text both use the trimmed
         // values. Null is allowed: TrimAll and the AsString helpers check for null.
         model.TrimAll();

         assignValue(values, fieldName + "-attachment", model?.Attachment, onlyIfNonExisting);
         assignValue(values, fieldName + "-imageObjectID", model?.ImageObjectID, onlyIfNonExisting);
         assignValue(values, fieldName + "-position", model?.Position, onlyIfNonExisting);
         assignValue(values, fieldName + "-repeat", model?.Repeat, onlyIfNonExisting);
         assignValue(values, fieldName + "-size", model?.Size, onlyIfNonExisting);

         // The marker entry is written on every put, whatever the model holds.
         assignValue(values, fieldName + "-CssBackgroundImageSimpleSelect", Magic, onlyIfNonExisting);

         // With no project and no translator, AsString puts the raw object ID into url(...), for
         // example background: url("<id>");. The declarations are separated by line breaks.
         string allString = model.AsString(null, null);
         assignValue(values, fieldName ?? string.Empty, allString, onlyIfNonExisting);

         if (translateImageOidToTemporaryUrl != null)
         {
            // The translator receives the trimmed ID, which may be null or empty.
            string temporaryImageUrl = translateImageOidToTemporaryUrl.Invoke(model?.ImageObjectID);

            assignValue(values, fieldName + "-imageTemporaryImageUrl", temporaryImageUrl, onlyIfNonExisting);

            // Every occurrence of the ID in the combined CSS text is replaced by the temporary
            // URL. Without an ID, this entry is empty.
            string allWithTemporaryImageUrl = string.IsNullOrEmpty(model?.ImageObjectID)
                  ? string.Empty
                  : allString.Replace(model.ImageObjectID, temporaryImageUrl);

            assignValue(values, fieldName + "-allWithTemporaryImageUrl", allWithTemporaryImageUrl, onlyIfNonExisting);
         }
      }

      /// <summary>
      /// With onlyIfNonExisting set, TryAdd keeps any existing value; otherwise the entry is
      /// overwritten. A null dictionary is ignored in both cases. PutModel always passes false.
      /// </summary>
      private static void assignValue(StringObjectDictionary values, string key, string value, bool onlyIfNonExisting)
      {
         if (onlyIfNonExisting)
         {
            values?.TryAdd(key, value);
            return;
         }

         if (values != null)
            values[key] = value;
      }
   }
}
