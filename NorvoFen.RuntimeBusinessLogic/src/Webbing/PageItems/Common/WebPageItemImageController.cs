using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common {
    public static class WebPageItemImageController {
        /// <summary>
        /// Values are bit flags meant to be combined with |, and All sets the Images, Files and
        /// Forms bits together.
        /// </summary>
        [Flags]
        public enum AssetGetMode {
            All = Images | Files | Forms,
            Images = 1 << 0,
            Files = 1 << 1,
            Forms = 1 << 3
        }

        internal static void GetReferedAssets(WebProject webProject, ref WebAssetCollection result, string textToSearchThrough, AssetGetMode assetGetMode) {
            // The substring test skips the regex entirely for text that holds no link.
            if ((string.IsNullOrEmpty(textToSearchThrough) == false) && (textToSearchThrough.IndexOf("oid://", StringComparison.Ordinal) >= 0)) {

                Regex expression = new Regex(@"\boid://(?:([^\./]+?)\.)?(\w+?)/([\w/$ÖÄÜöäüß\.\{\}\-]+)");

                MatchCollection matches = expression.Matches(textToSearchThrough);
                foreach (Match match in matches) {
                    List<Group> matchGroups = ProducerStringHelper.GetEffectiveMatchGroups(match);
                    string mediaGroup;
                    string objectID;
                    // The group count from GetEffectiveMatchGroups decides where the media group
                    // and object ID sit: indexes 1 and 2 for three groups, 2 and 3 for four; any
                    // other count throws.
                    if (matchGroups.Count == 3) {
                        mediaGroup = matchGroups[1].Value;
                        objectID = matchGroups[2].Value;
                    } else if (matchGroups.Count == 4) {
                        mediaGroup = matchGroups[2].Value;
                        objectID = matchGroups[3].Value;
                    } else {
                        throw new Exception(string.Format("4 match groups expected for regex result '{0}', but {1} returned.", match.Value, matchGroups.Count));
                    }
                    // Lowercased so that "Image" or "IMAGE" pass the checks below.
                    mediaGroup = mediaGroup.ToLowerInvariant();

                    WebAsset asset;
                    // A media group whose flag is off, or any group other than image, file or
                    // form, gives null and is skipped, as is a lookup that returns null.
                    if (mediaGroup == "image" && (assetGetMode & AssetGetMode.Images) == AssetGetMode.Images) {
                        asset = webProject.AssetManager.GetImageAssetByObjectID(objectID);
                    } else if (mediaGroup == "file" && (assetGetMode & AssetGetMode.Files) == AssetGetMode.Files) {
                        asset = webProject.AssetManager.GetFileAssetByObjectID(objectID);
                    } else if (mediaGroup == "form" && (assetGetMode & AssetGetMode.Forms) == AssetGetMode.Forms) {
                        asset = webProject.AssetManager.GetAssetByObjectID(objectID);
                        
                    } else {
                        asset = null;
                    }

                    if (asset != null) {
                        // There is no duplicate check, so an asset linked twice is added twice.
                        result.Add(asset);
                    }

                }
            }
        }

      

        public static void CopyArticleImages(WebArticle copyFromArticle, WebArticle copyToArticle) {
            WebAssetCollection images = new WebAssetCollection();
            // Keys come from the target article but values from the source article under the same
            // key; a non-string value gives null, which GetReferedAssets ignores.
            foreach (string key in copyToArticle.ElementValues.Keys) {
                string value = copyFromArticle.ElementValues[key] as string;
                GetReferedAssets(copyToArticle.WebProject, ref images, value, AssetGetMode.Images);
            }

            Dictionary<string, string> imageIDLookUp = new Dictionary<string, string>();
            foreach (WebAsset webAsset in images) {
                // Each collected asset is copied, so one linked twice is copied twice and the
                // lookup keeps the ID of the last copy.
                WebImageAsset newImageAsset = WebImageAssetImportController.Copy(StoreInformation.All, (WebImageAsset)webAsset, copyToArticle.WebProject);
                if (imageIDLookUp.ContainsKey(webAsset.ObjectID))
                {
                    imageIDLookUp[webAsset.ObjectID] = newImageAsset.ObjectID;
                }
                else
                {
                    imageIDLookUp.Add(webAsset.ObjectID, newImageAsset.ObjectID);
                }
            }


            StringObjectDictionary links = new StringObjectDictionary();
            foreach (string key in copyToArticle.ElementValues.Keys)
            {
                string value = copyToArticle.ElementValues[key] as string;
                // Only values that still contain image links are rewritten, and only when at least
                // one image was copied.
                if (string.IsNullOrEmpty(value) == false && value.Contains("oid://image/"))
                {
                    string newValue = value;
                    foreach (var assetLink in imageIDLookUp)
                    {
                        string oldLinkValue = "oid://image/" + assetLink.Key;
                        string newLinkValue = "oid://image/" + assetLink.Value;
                        newValue = newValue.Replace(oldLinkValue, newLinkValue);
                    }
                    if (imageIDLookUp.Count > 0)
                    {
                        links[key] = newValue;
                    }
                }
            }
            // New values are written back in a second pass, after the enumeration of
            // ElementValues.Keys has finished.
            foreach (string key in links.Keys)
            {
                copyToArticle.ElementValues[key] = links[key] as string;
            }
        }
    }
}
