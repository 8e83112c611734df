/*
 * Keeps a background-image selection in a StringObjectDictionary as a group of entries named after
 * one field. These are the field name plus "-attachment", "-color", "-imageObjectID", "-position",
 * "-repeat" and "-size", a marker entry ending in "-cssBackgroundImageSelect" that holds the Magic
 * constant, and the bare field name, which holds the composed CSS text. PutModel and MergeModel
 * write the group, and GetModel reads the six parts back into a model. CheckAddCalculated later
 * finds each marker and rebuilds the CSS under the bare field name with a project and a URL
 * translator. DeleteModel removes the group and can delete the image asset it refers to.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssBackgroundImage
{
    public static class CssBackgroundImageSelectController
    {
        /// <summary>
        /// Value written by doPutModel into each marker entry; CheckAddCalculated recognises
        /// markers only by comparing entry values with it.
        /// </summary>
        private const string Magic = "c3b1478f-1a63-414a-b6d0-790640c01b42";

        /// <summary>
        /// doPutModel stores CSS composed without a project or translator, which puts the raw image
        /// ID into url(...). This method rewrites that text for every marked field, using the given
        /// project and translator.
        /// </summary>
        public static void CheckAddCalculated(StringObjectDictionary values, NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject webProject, CssBackgroundImageSelectModelExtensions.TranslateImageUrlDelegate translate)
        {
            // Every marked field is handled. The keys are taken first, because the dictionary
            // must not change while it is enumerated.
            if (values.ContainsValue(Magic))
            {
                foreach ((string key, object value) in values.ToList())
                {
                    if (value as string == Magic)
                    {
                        string magicKey = key;
                        const string Suffix = "-cssBackgroundImageSelect";
                        // Cuts off as many characters as the suffix has, without checking that the
                        // key ends with it. For example, "hero-cssBackgroundImageSelect" gives
                        // "hero". A key shorter than the suffix's 25 characters makes Substring
                        // throw.
                        string basicKey = magicKey.Substring(0, magicKey.Length - Suffix.Length);
                        var model = GetModel(values, basicKey);
                        // Replaces the composed CSS under the bare field name; the part entries
                        // and the marker stay as they are.
                        values[basicKey] = model.AsString(webProject, translate);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the six suffixed entries of the field. Any part that converts to null becomes an
        /// empty string, so every property of the result is non-null.
        /// </summary>
        public static CssBackgroundImageSelectModel GetModel(StringObjectDictionary values, string fieldName)
        {
            return new CssBackgroundImageSelectModel()
            {
                Attachment = ConvertHelper.ToString(values[fieldName + "-attachment"]) ?? string.Empty,
                Color = ConvertHelper.ToString(values[fieldName + "-color"]) ?? string.Empty,
                ImageObjectID = ConvertHelper.ToString(values[fieldName + "-imageObjectID"]) ?? string.Empty,
                Position = ConvertHelper.ToString(values[fieldName + "-position"]) ?? string.Empty,
                Repeat = ConvertHelper.ToString(values[fieldName + "-repeat"]) ?? string.Empty,
                Size = ConvertHelper.ToString(values[fieldName + "-size"]) ?? string.Empty
            };
        }

        /// <summary>
        /// Maps the "background-*" style defaults onto the model. ImageObjectID is never set and
        /// stays null, and the other parts may be null because there is no empty-string fallback. A
        /// null sequence makes ToArray throw.
        /// </summary>
        public static CssBackgroundImageSelectModel GetDefaults(IEnumerable<StyleDefault> defaults)
        {
            var _defaults = defaults.ToArray();
            return new CssBackgroundImageSelectModel()
            {
                Attachment = ConvertHelper.ToString(_defaults.GetDefault("background-attachment")),
                Color = ConvertHelper.ToString(_defaults.GetDefault("background-color")),
                Position = ConvertHelper.ToString(_defaults.GetDefault("background-position")),
                Repeat = ConvertHelper.ToString(_defaults.GetDefault("background-repeat")),
                Size = ConvertHelper.ToString(_defaults.GetDefault("background-size")),
            };
        }

        public static void DeleteModel(StringObjectDictionary values, string fieldName, NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject webProject, bool imageOnly, string doNotDeleteIfImageObjectID, Cancelable cancelable)
        {
            string imageObjectIdName = fieldName + "-imageObjectID";
            // Image ID of the field as stored, or an empty string when it converts to null.
            string imageObjectId = ConvertHelper.ToString(values[imageObjectIdName]) ?? string.Empty;
            // When the stored ID matches doNotDeleteIfImageObjectID as judged by
            // EqualsImageObjectIDs, no asset is looked up, so nothing is deleted.
            var asset = WebAssetManager.EqualsImageObjectIDs(imageObjectId, doNotDeleteIfImageObjectID) ? null : webProject.AssetManager.GetImageAssetByObjectIDLazy(imageObjectId);
            if (asset != null)
            {
                if (!asset.IsNotDeletable)
                {
                    var usages = ImageAssetUsageDeterminationController.GetUsages(new NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.WebImageAsset[] { asset }, cancelable, _ => { }, false);
                    // The asset is deleted when the usage lookup returns null or at most one
                    // usage, and only if it is not marked as not deletable.
                    if (usages == null || usages.Length <= 1)
                    {
                        asset.Delete();
                    }
                }
            }

            // With imageOnly, only the image-ID entry is removed, while the marker, the other
            // parts and the composed CSS stay.
            if (imageOnly)
            {
                values.Remove(imageObjectIdName);
            }
            else
            {
                // Removes the bare field name and every key starting with the field name plus "-",
                // ignoring case. For field "hero" this also removes unrelated keys such as
                // "hero-title". The keys are copied to a list first so the dictionary is not
                // changed while it is being enumerated.
                values.Select(pair => pair.Key).Where(key => key.StartsWithNoCase(fieldName + "-") || key.EqualsNoCase(fieldName)).ToList().ForEach(key => values.Remove(key));
            }
        }

        /// <summary>
        /// A null model writes nothing, because IsEmpty is only a null check. Otherwise only keys
        /// that are still absent are added.
        /// </summary>
        public static void MergeModel(StringObjectDictionary values, string fieldName, CssBackgroundImageSelectModel model)
        {
            if (!model.IsEmpty())
            {
                doPutModel(values, fieldName, model, true);
            }
        }

        /// <summary>
        /// Overwrites all eight entries of the field, including the marker and the composed CSS.
        /// </summary>
        public static void PutModel(StringObjectDictionary values, string fieldName, CssBackgroundImageSelectModel model)
        {
            doPutModel(values, fieldName, model, false);
        }

        private static void doPutModel(StringObjectDictionary values, string fieldName, CssBackgroundImageSelectModel model, bool onlyIfNonExisting)
        {
            // Trims the caller's model in place, so both the stored parts and the composed string
            // use the trimmed values.
            model.TrimAll();
            assignValue(values, fieldName + "-attachment", model.Attachment, onlyIfNonExisting);
            assignValue(values, fieldName + "-color", model.Color, onlyIfNonExisting);
            assignValue(values, fieldName + "-imageObjectID", model.ImageObjectID, onlyIfNonExisting);
            assignValue(values, fieldName + "-position", model.Position, onlyIfNonExisting);
            assignValue(values, fieldName + "-repeat", model.Repeat, onlyIfNonExisting);
            assignValue(values, fieldName + "-size", model.Size, onlyIfNonExisting);
            // Stores the marker so that a later CheckAddCalculated call recomputes this field.
            assignValue(values, fieldName + "-cssBackgroundImageSelect", Magic, onlyIfNonExisting);
            // Without a project or translator, the image ID itself is written into url(...).
            assignValue(values, fieldName, model.AsString(null, null), onlyIfNonExisting);
        }

        private static void assignValue(StringObjectDictionary values, string key, string value, bool onlyIfNonExisting)
        {
            if (onlyIfNonExisting)
            {
                // An existing value under the key is kept unchanged.
                values.TryAdd(key, value);
            }
            else
            {
                values[key] = value;
            }
        }

    }
}
