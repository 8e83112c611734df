/*
 * Keeps a CSS background setting inside an article's string-keyed value dictionary. Each part
 * lives under a "<field>-<part>" key, a marker entry flags the field, and the field key itself
 * holds the rendered CSS. PutModel and MergeModel write all these entries, and GetModel and
 * GetDefaults build models. DeleteModel removes entries and may delete the image asset.
 * CheckAddCalculated re-renders a marked field against a project.
 */
using System.Linq;
using JetBrains.Annotations;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.CssBackgroundImage
{
    public static class CssBackgroundImageSelectController
    {
        /// <summary>
        /// Marker value that doPutModel stores under "&lt;field&gt;-cssBackgroundImageSelect";
        /// CheckAddCalculated finds a field by searching the values for it.
        /// </summary>
        private const string Magic = "c3b1478f-1a63-414a-b6d0-790640c01b42";

        /// <summary>
        /// Re-renders the first field whose marker entry is present, passing the project and
        /// translate callback so image IDs can become asset URLs; when no value equals the marker,
        /// nothing changes.
        /// </summary>
        public static void CheckAddCalculated(
            [NotNull] StringObjectDictionary values,
            [NotNull] WebProject webProject,
            [CanBeNull] CssBackgroundImageSelectModelExtensions.TranslateImageUrlDelegate translate)
        {
            if (values.ContainsValue(Magic))
            {
                foreach (var pair in values)
                {
                    if ((pair.Value as string) == Magic)
                    {
                        var valueKeyRaw = pair.Key;
                        // Strips the 25-character "-cssBackgroundImageSelect" suffix to recover
                        // the field name, e.g. "header-cssBackgroundImageSelect" (31 chars) gives
                        // "header".
                        var valueKey = valueKeyRaw.Substring(
                            0, valueKeyRaw.Length - ("-cssBackgroundImageSelect").Length);

                        var model = GetModel(values, valueKey);

                        // Overwrites the CSS that doPutModel rendered without a project. Because
                        // of the immediate return, the loop never continues after the dictionary
                        // has been written, and only one marked field is handled per call.
                        values[valueKey] = model.AsString(webProject, translate);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds a model from the six "&lt;fieldName&gt;-&lt;part&gt;" entries, turning null
        /// conversions into empty strings; the marker and the rendered field value are not read.
        /// </summary>
        public static CssBackgroundImageSelectModel GetModel(StringObjectDictionary values, string fieldName)
        {
            return new CssBackgroundImageSelectModel
                       {
                           Attachment = ConvertHelper.ToString(values[fieldName + "-attachment"]) ?? string.Empty,
                           Color = ConvertHelper.ToString(values[fieldName + "-color"]) ?? string.Empty,
                           ImageObjectID = ConvertHelper.ToString(values[fieldName + "-imageObjectID"]) ?? string.Empty,
                           Position = ConvertHelper.ToString(values[fieldName + "-position"]) ?? string.Empty,
                           Repeat = ConvertHelper.ToString(values[fieldName + "-repeat"]) ?? string.Empty,
                           Size = ConvertHelper.ToString(values[fieldName + "-size"]) ?? string.Empty,
                       };
        }


        /// <summary>
        /// Builds a model from style defaults looked up by CSS property name; ImageObjectID is left
        /// unset and, unlike GetModel, no empty-string fallback is applied.
        /// </summary>
        public static CssBackgroundImageSelectModel GetDefaults(
            [NotNull] System.Collections.Generic.IEnumerable<StyleDefault> defaults)
        {
            // Materialised once so each of the five GetDefault lookups runs over the same array
            // instead of re-enumerating the source.
            var rawDefaults = defaults.ToArray();

            return new CssBackgroundImageSelectModel
                       {
                           Attachment = ConvertHelper.ToString(StyleDefaultHelper.GetDefault(rawDefaults, "background-attachment")),
                           Color = ConvertHelper.ToString(StyleDefaultHelper.GetDefault(rawDefaults, "background-color")),
                           Position = ConvertHelper.ToString(StyleDefaultHelper.GetDefault(rawDefaults, "background-position")),
                           Repeat = ConvertHelper.ToString(StyleDefaultHelper.GetDefault(rawDefaults, "background-repeat")),
                           Size = ConvertHelper.ToString(StyleDefaultHelper.GetDefault(rawDefaults, "background-size")),
                       };
        }

        /// <summary>
        /// Removes a field's stored background and may delete its image asset. Without imageOnly,
        /// every key equal to fieldName or starting with fieldName plus "-" is removed
        /// case-insensitively, so "bg" removes "bg", "bg-color" and "BG-size" but not "bg2-color".
        /// </summary>
        public static void DeleteModel(
            [NotNull] StringObjectDictionary values, 
            [NotNull] string fieldName,
            [NotNull] WebProject webProject,
            bool imageOnly, [CanBeNull] string doNotDeleteIfImageObjectID)
        {
            var imageKey = fieldName + "-imageObjectID";
            var imageObjectID = ConvertHelper.ToString(values[imageKey]) ?? string.Empty;

            // When the stored ID matches doNotDeleteIfImageObjectID per
            // WebAssetManager.EqualsImageObjectIDs, no asset is looked up, so that image is kept.
            var imageAsset = WebAssetManager.EqualsImageObjectIDs(imageObjectID, doNotDeleteIfImageObjectID)
                                 ? null
                                 : webProject.AssetManager.GetImageAssetByObjectIDLazy(imageObjectID);

            if (imageAsset != null)
            {
                var usages = ImageAssetUsageDeterminationController.GetUsages(
                    new WebImageAssetCollection {imageAsset}, false);

                // The asset is deleted only when no usage list comes back or it holds at most one
                // entry, so an image used in more places stays.
                if (usages == null || usages.Length <= 1)
                {
                    imageAsset.Delete();
                }
            }

            // With imageOnly the other parts and the rendered CSS stay in place. Otherwise the
            // matching keys are first copied with ToList, so no entry is removed while the
            // dictionary is still being enumerated.
            if (imageOnly)
            {
                values.Remove(imageKey);
                return;
            }

            ((System.Collections.IEnumerable)values)
                .Cast<System.Collections.DictionaryEntry>()
                .Select(
                    pair => 
                        (string)pair.Key)
                .Where(
                    key => 
                        key.StartsWithNoCase(fieldName + "-") || key.EqualsNoCase(fieldName))
                .ToList()
                .ForEach(
                    key => 
                        values.Remove(key));
        }

        /// <summary>
        /// Writes the model only into keys that are still absent, so existing values win. IsEmpty
        /// only checks for null, so a model whose parts are all blank is still merged.
        /// </summary>
        public static void MergeModel(
            [NotNull] StringObjectDictionary values,
            [NotNull] string fieldName, [CanBeNull] CssBackgroundImageSelectModel model)
        {
            if (model.IsEmpty())
                return;

            doPutModel(values, fieldName, model, true);
        }

        /// <summary>
        /// Writes every part of the model and overwrites existing entries; a null model leaves the
        /// values unchanged.
        /// </summary>
        public static void PutModel(
            [NotNull] StringObjectDictionary values, 
            [NotNull] string fieldName, [CanBeNull] CssBackgroundImageSelectModel model)
        {
            doPutModel(values, fieldName, model, false);
        }

        /// <summary>
        /// Trims the model in place via TrimAll, so the caller's object changes. It then writes the
        /// six parts, the marker and last the field key. That CSS is rendered without project or
        /// translate, so url() holds the raw image ID until CheckAddCalculated re-renders it.
        /// </summary>
        private static void doPutModel(
            [NotNull] StringObjectDictionary values,
            [NotNull] string fieldName, [CanBeNull] CssBackgroundImageSelectModel model,
            bool onlyIfNonExisting)
        {
            if (model == null)
                return;

            model.TrimAll();

            assignValue(values, fieldName + "-attachment", model.Attachment, onlyIfNonExisting);
            assignValue(values, fieldName + "-color", model.Color, onlyIfNonExisting);
            assignValue(values, fieldName + "-imageObjectID", model.ImageObjectID, onlyIfNonExisting);
            assignValue(values, fieldName + "-position", model.Position, onlyIfNonExisting);
            assignValue(values, fieldName + "-repeat", model.Repeat, onlyIfNonExisting);
            assignValue(values, fieldName + "-size", model.Size, onlyIfNonExisting);

            assignValue(values, fieldName + "-cssBackgroundImageSelect", Magic, onlyIfNonExisting);

            assignValue(values, fieldName, model.AsString(null, null), onlyIfNonExisting);
        }

        /// <summary>
        /// In merge mode a key already present keeps its value; otherwise the value is always
        /// assigned.
        /// </summary>
        private static void assignValue(
            [NotNull] StringObjectDictionary values,
            [NotNull] string key, [NotNull] string value, 
            bool onlyIfNonExisting)
        {
            if (onlyIfNonExisting)
            {
                // ReSharper disable ConvertIfStatementToConditionalTernaryExpression
                if (!values.ContainsKey(key))
                {
                    values[key] = value;
                    return;
                }
                // ReSharper restore ConvertIfStatementToConditionalTernaryExpression
            }
            else
            {
                values[key] = value;
            }
        }
    }
}
