/*
 * Keeps a simple CSS background setting as a group of flat entries in a string-object dictionary.
 * Five part keys are named fieldName plus a dash suffix, a marker key holds the Magic constant,
 * and the plain fieldName key holds the generated CSS. PutModel and MergeModel write the group,
 * with the raw image ID in the CSS. CheckAddCalculated later finds each marker and rewrites that
 * CSS with translated URLs. GetModel reads the parts back, and DeleteModel removes them together
 * with an image asset that nothing else uses.
 */
using System.Collections;
using System.Collections.Generic;
using NorvoFen.CommonInterfaces;
using System.Linq;

using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.CssBackgroundImageSimple
{
    /// <summary>
    /// Das ist ein stateless Controller und verdient es auch nicht anders.
    /// </summary>
    public static class CssBackgroundImageSelectSimpleController
    {
        /// <summary>
        /// Marker value written under fieldName-CssBackgroundImageSimpleSelect. CheckAddCalculated
        /// finds groups by exact comparison with this value.
        /// </summary>
        const string Magic = "e6409b43-28ff-41b1-9f02-b8ed539cb586";

        public static void CheckAddCalculated(StringObjectDictionary values, WebProject webProject, CssBackgroundImageSelectSimpleModelExtensions.TranslateImageUrlDelegate translate)
        {
            // Every field carrying the marker has its CSS rebuilt, this time with image
            // URLs translated through the project.
            if (values.ContainsValue(Magic))
            {
                // Rewrites are collected here and applied after the loop, so the dictionary is not
                // changed while it is being enumerated.
                var results = new List<KeyValuePair<string, string>>();
                foreach (var pair in values)
                {
                    // The as-string cast means a value that is not a string never matches.
                    if (pair.Value as string == Magic)
                    {
                        // die Komponente die das Magic-Flag gesetzt hat.
                        string key = pair.Key; // z.B. Header-Background-CssBackgroundImageSimpleSelect
                        string suffix = "-CssBackgroundImageSimpleSelect";
                        // Cuts the 31-character suffix off the key, so the key must end with it; a
                        // key shorter than 31 characters makes Substring throw. Example: the
                        // 48-character key Header-Background-CssBackgroundImageSimpleSelect keeps
                        // its first 17 characters.
                        string fieldName = key.Substring(0, key.Length - suffix.Length); // z.B. Header-Background

                        // values: Header-Background-attachment
                        // values: Header-Background-imageObjectID
                        // values: Header-Background-position
                        // values: Header-Background-repeat
                        // values: Header-Background-size
                        // values: Header-Background
                        // values: Header-Background-CssBackgroundImageSimpleSelect
                        CssBackgroundImageSelectSimpleModel model = GetModel(values, fieldName);

                        // write back
                        results.Add(new KeyValuePair<string, string>(fieldName, model.AsString(webProject, translate)));
                    }
                }

                foreach (var result in results)
                {
                    values[result.Key] = result.Value;
                }
            }
        }


        /// <summary>
        /// Reads the five part keys of one group and turns a null value into an empty string, so
        /// the returned model has no null parts.
        /// </summary>
        public static CssBackgroundImageSelectSimpleModel GetModel(StringObjectDictionary values, string fieldName)
        {
            return new CssBackgroundImageSelectSimpleModel()
            {
                Attachment = ConvertHelper.ToString(values[fieldName + "-attachment"]) ?? string.Empty,
                ImageObjectID = ConvertHelper.ToString(values[fieldName + "-imageObjectID"]) ?? string.Empty,
                Position = ConvertHelper.ToString(values[fieldName + "-position"]) ?? string.Empty,
                Repeat = ConvertHelper.ToString(values[fieldName + "-repeat"]) ?? string.Empty,
                Size = ConvertHelper.ToString(values[fieldName + "-size"]) ?? string.Empty
            };
        }


        /// <summary>
        /// Fills only the four CSS properties from the style defaults and leaves ImageObjectID
        /// null; unlike GetModel, there is no empty-string fallback. The defaults are copied to an
        /// array once and then used for all four lookups.
        /// </summary>
        public static CssBackgroundImageSelectSimpleModel GetDefaults(IEnumerable<StyleDefault> defaults)
        {
            var defArr = defaults.ToArray();

            return new CssBackgroundImageSelectSimpleModel()
            {
                Attachment = ConvertHelper.ToString(StyleDefaultHelper.GetDefault(defArr, "background-attachment")),
                Position = ConvertHelper.ToString(StyleDefaultHelper.GetDefault(defArr, "background-position")),
                Repeat = ConvertHelper.ToString(StyleDefaultHelper.GetDefault(defArr, "background-repeat")),
                Size = ConvertHelper.ToString(StyleDefaultHelper.GetDefault(defArr, "background-size"))
            };
        }

        /// <summary>
        /// The asset is deleted only when its ID differs from doNotDeleteIfImageObjectID and it has
        /// at most one usage, because the one counted use is this field itself. After that, either
        /// the ID key alone or the whole group is removed.
        /// </summary>
        public static void DeleteModel(StringObjectDictionary values, string fieldName, WebProject webProject, bool imageOnly, string doNotDeleteIfImageObjectID)
        {
            // delete image
            string imageObjectIDKey = fieldName + "-imageObjectID";
            string imageObjectId = ConvertHelper.ToString(values[imageObjectIDKey]) ?? string.Empty;
            WebImageAsset previousAsset = WebAssetManager.EqualsImageObjectIDs(imageObjectId, doNotDeleteIfImageObjectID) ? null : webProject.AssetManager.GetImageAssetByObjectIDLazy(imageObjectId);
            if (previousAsset != null)
            {
                ImageAssetUsage[] usages = ImageAssetUsageDeterminationController.GetUsages(new WebImageAssetCollection { previousAsset }, false);
                if (usages == null || usages.Length <= 1) // eine Verwendung ist eh die die wir gerade löschen wollen ...
                {
                    previousAsset.Delete();
                }
            }

            // delete values
            if (imageOnly)
            {
                values.Remove(imageObjectIDKey);
            }
            else
            {
                (from key in from DictionaryEntry pair in values select (string)pair.Key where key.StartsWithNoCase(fieldName + "-") || key.EqualsNoCase(fieldName) select key).ToList().ForEach(values.Remove);
            }
        }


        /// <summary>
        /// Writes only keys that are not yet present, so existing values win; a null model writes
        /// nothing.
        /// </summary>
        public static void MergeModel(StringObjectDictionary values, string fieldName, CssBackgroundImageSelectSimpleModel model)
        {
            if (model.IsEmpty() == false)
            {
                doPutModel(values, fieldName, model, true);
            }
        }


        /// <summary>
        /// Writes the whole group and overwrites any existing keys.
        /// </summary>
        public static void PutModel(StringObjectDictionary values, string fieldName, CssBackgroundImageSelectSimpleModel model)
        {
            doPutModel(values, fieldName, model, false);
        }


        /// <summary>
        /// Trims the caller's model in place, then writes the parts, the marker and the CSS. The
        /// CSS is built with no project and no translator, so it holds the raw image object ID
        /// inside url(); CheckAddCalculated replaces it later.
        /// </summary>
        static void doPutModel(StringObjectDictionary values, string fieldName, CssBackgroundImageSelectSimpleModel model, bool onlyIfNonExisting)
        {
            model.TrimAll();
            assignValue(values, fieldName + "-attachment", model.Attachment, onlyIfNonExisting);
            assignValue(values, fieldName + "-imageObjectID", model.ImageObjectID, onlyIfNonExisting);
            assignValue(values, fieldName + "-position", model.Position, onlyIfNonExisting);
            assignValue(values, fieldName + "-repeat", model.Repeat, onlyIfNonExisting);
            assignValue(values, fieldName + "-size", model.Size, onlyIfNonExisting);
            assignValue(values, fieldName + "-CssBackgroundImageSimpleSelect", Magic, onlyIfNonExisting);
            assignValue(values, fieldName, model.AsString(null, null), onlyIfNonExisting);
        }


        /// <summary>
        /// With onlyIfNonExisting set, a key that is already present keeps its value.
        /// </summary>
        static void assignValue(StringObjectDictionary values, string key, string value, bool onlyIfNonExisting)
        {
            if (onlyIfNonExisting)
            {
                if (!values.ContainsKey(key))
                {
                    values[key] = value;
                }
            }
            else
            {
                values[key] = value;
            }
        }
    }
}
