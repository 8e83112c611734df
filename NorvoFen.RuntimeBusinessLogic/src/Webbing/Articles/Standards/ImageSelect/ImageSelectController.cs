/*
 * Reads and writes an image selection, stored as one object ID under the bare field name, and
 * deletes an image asset when it is no longer used. DeleteModel looks the asset up by ID in the
 * project's asset manager and deletes it only when the usage search finds at most one use.
 * PutModel trims the model and always overwrites the stored value; the shared helper can also
 * write only when the key is absent.
 */
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Standards.ImageSelect
{
    public static class ImageSelectController
    {
        #region Public Methods (4) 

        public static ImageSelectModel GetModel(StringObjectDictionary values, string fieldName)
        {
            return new ImageSelectModel
                {
                    ImageObjectID = ConvertHelper.ToString(values[fieldName]) ?? string.Empty
                };
        }

        public static void DeleteModel(string imageObjectID, WebProject webProject)
        {
            WebImageAsset asset = webProject.AssetManager.GetImageAssetByObjectIDLazy(imageObjectID);
            // An unknown ID stops here, and nothing is deleted.
            if (asset == null)
            {
                return;
            }

            ImageAssetUsage[] imageUsages = ImageAssetUsageDeterminationController.GetUsages(new WebImageAssetCollection() { asset }, false);
            // Two or more usages keep the asset; a null result, no usages or one usage let the
            // delete go ahead.
            if (imageUsages != null &&
                imageUsages.Length > 1)
            {
                return;
            }

            asset.Delete();
        }

        /// <summary>
        /// Puts the model into values. Overwrites existing values.
        /// </summary>
        public static void PutModel(StringObjectDictionary values, string fieldName, ImageSelectModel model)
        {
            doPutModel(values, fieldName, model, false);
        }

        private static void doPutModel(StringObjectDictionary values, string fieldName, ImageSelectModel model, bool onlyIfNonExisting)
        {
            // TrimAll changes the caller's model in place before its value is stored.
            model.TrimAll();

            assignValue(values, fieldName, model.ImageObjectID, onlyIfNonExisting);
        }

        private static void assignValue(StringObjectDictionary values, string key, string value, bool onlyIfNonExisting)
        {
            // With onlyIfNonExisting set, a key that is already present, even one holding null, is
            // left untouched.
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

        #endregion Public Methods 
    }
}
