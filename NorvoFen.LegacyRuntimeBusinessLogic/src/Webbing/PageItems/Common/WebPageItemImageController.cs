using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;


namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common
{
    public static class WebPageItemImageController
    {

        #region Public Methods (4) 

 

        internal static void GetReferedAssets(WebProject webProject, ref WebAssetCollection result, string textToSearchThrough, AssetGetMode assetGetMode)
        {
            //first check for oid in cntent var -> it can exist or can be just a part in the text
            if (!string.IsNullOrEmpty(textToSearchThrough) && textToSearchThrough.IndexOf("oid://", StringComparison.Ordinal) >= 0)
            {
                const string pattern = @"\boid://(?:([^\./]+?)\.)?(\w+?)/([\w/$ÖÄÜöäüß\.\{\}\-]+)";
                var oidRegEx = new Regex(pattern);
                var matches = oidRegEx.Matches(textToSearchThrough);
                foreach (Match match in matches)
                {
                    var matchGroups = match.GetEffectiveMatchGroups();                    
                    
                    string collectionFieldName;
                    string objectId;
                    // With three or four effective groups, the last two are read as collection
                    // name and object ID; any other count throws.
                    if (matchGroups.Count == 3)
                    {
                        collectionFieldName = matchGroups[1].Value;
                        objectId = matchGroups[2].Value;
                    }
                    else if (matchGroups.Count == 4)
                    {
                        collectionFieldName = matchGroups[2].Value;
                        objectId = matchGroups[3].Value;
                    }
                    else
                    {
                        throw new Exception(string.Format("4 match groups expected for regex result '{0}', but {1} returned.", match.Value, matchGroups.Count));
                    }
                    
                    // Lower-casing lets "Image", "IMAGE" and "image" all select the image lookup.
                    collectionFieldName = collectionFieldName.ToLowerInvariant();

                    WebAsset asset;
                    // Each branch also needs its bit set in assetGetMode. A reference of an
                    // unrequested kind, a collection name other than image, file or form, or a
                    // lookup returning null leaves asset null, and nothing is added.
                    if (collectionFieldName == "image" && ((assetGetMode & AssetGetMode.Images) == AssetGetMode.Images))
                    {
                        asset = webProject.AssetManager.GetImageAssetByObjectID(objectId);
                    }
                    else if (collectionFieldName == "file" && ((assetGetMode & AssetGetMode.Files) == AssetGetMode.Files))
                    {
                        asset = webProject.AssetManager.GetFileAssetByObjectID(objectId);
                    }
                    else if (collectionFieldName == "form" && ((assetGetMode & AssetGetMode.Forms) == AssetGetMode.Forms))
                    {
                        asset = webProject.AssetManager.GetFormAssetByObjectID(objectId);
                    }
                    else
                    {
                        asset = null;
                    }

                    if (asset != null)
                    {                        
                            result.Add(asset);
                    }
                }
            }
        }


        public static void CopyDatabaseImages(WebDatabase copyFromDatabase, WebDatabase copyToDatabase)
        {
        }

        /// <summary>
        /// Reads the source article's value for each key of the target article and collects image
        /// assets from them. It copies each collected image, then replaces the old image IDs with
        /// the copies' IDs in the target's string values.
        /// </summary>
        public static void CopyArticleImages(WebArticle copyFromArticle, WebArticle copyToArticle)
        {
            var copyToImageAssets = new WebAssetCollection();

            foreach (string key in copyToArticle.ElementValues.Keys)
            {
                // Values that are not strings become null here, and GetReferedAssets ignores them.
                var value = copyFromArticle.ElementValues[key] as string;
                GetReferedAssets(copyToArticle.WebProject, ref copyToImageAssets, value, AssetGetMode.Images);
            }

            #region copy image and replace ids copyFromArticle in copyToArticle

            if (copyToImageAssets.Count > 0)
            {
                var imageIdMapping = new Dictionary<string, string>();
                foreach (var webAsset in copyToImageAssets)
                {
                    var sourceImage = (WebImageAsset)webAsset;
                    var copiedImage = WebImageAssetImportController.Copy(sourceImage);
                    // When the same source image appears twice in the collection, it is copied
                    // again and the mapping keeps the ID of the later copy.
                    if (imageIdMapping.ContainsKey(webAsset.ObjectID))
                    {
                        imageIdMapping[webAsset.ObjectID] = copiedImage.ObjectID;
                    }
                    else
                    {
                        imageIdMapping.Add(webAsset.ObjectID, copiedImage.ObjectID);
                    }
                }

                var valuesReplaced = new StringObjectDictionary();
                foreach (var kvObjects in imageIdMapping)
                {
                    var oldIdRef = "oid://image/" + kvObjects.Key;
                    var newIdRef = "oid://image/" + kvObjects.Value;

                    // Each replacement builds on the value already collected in valuesReplaced, so
                    // every mapped ID in a field is replaced.
                    foreach (string key in copyToArticle.ElementValues.Keys)
                    {
                        string copyToValue = (valuesReplaced.ContainsKey(key) ? valuesReplaced[key] : copyToArticle.ElementValues[key]) as string;
                        if (!string.IsNullOrEmpty(copyToValue) &&
                             copyToValue.Contains("oid://image/"))
                        {
                            string valueReplac = copyToValue.Replace(oldIdRef, newIdRef);
                            valuesReplaced[key] = valueReplac;
                        }
                    }
                }
                // Only keys whose text contained an image link were collected, so other element
                // values are never rewritten.
                foreach (string key in valuesReplaced.Keys)
                {
                    copyToArticle.ElementValues[key] = valuesReplaced[key] as string;
                }
            }

            #endregion
        }
        #endregion Public Methods 

        [Flags]
        public enum AssetGetMode
        {
            /// <summary>
            /// The bit values are 1, 2 and 8, so All is 11. Callers combine values with |, and each
            /// branch above tests only its own bit.
            /// </summary>
            Images = 1 << 0,
            Files = 1 << 1,
            Forms = 1 << 3,
            All = Images | Files | Forms
        }
    }
}
