#region Using Directives

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages
{
    public static class AssetUsageInTextController
    {
        #region Methods

        /// <summary>
        /// Being an iterator, nothing runs until the result is enumerated; null, empty or
        /// whitespace text yields an empty sequence without touching the project.
        /// </summary>
        public static IEnumerable<Base.WebAsset> CollectReferedAssets(WebProject project, string text)
        {
            if (!String.IsNullOrWhiteSpace(text))
            {
                // This cheap check skips the regex passes for text without any reference.
                if (text.Contains("oid://"))
                {
                    // IDs may hold word characters, slashes, dots, braces, dashes, dollar signs
                    // and German umlauts; any other character ends the ID.
                    MatchCollection matches = Regex.Matches(text, @"\boid://image/([\w/$ÖÄÜöäüß\.\{\}\-]+)", RegexOptions.IgnoreCase);
                    foreach (Match match in matches)
                    {
                        string objectID = match.GetEffectiveMatchGroups()[1].Value;
                        WebImageAsset imageAsset = project.AssetManager.GetImageAssetByObjectID(objectID);
                        if (imageAsset != null)
                        {
                            yield return imageAsset;
                        }
                    }
                    // Uses the same ID characters as the image pass, but resolves them through the
                    // file lookup instead.
                    matches = Regex.Matches(text, @"\boid://file/([\w/$ÖÄÜöäüß\.\{\}\-]+)", RegexOptions.IgnoreCase);
                    foreach (Match match in matches)
                    {
                        string objectID = match.GetEffectiveMatchGroups()[1].Value;
                        WebFileAsset fileAsset = project.AssetManager.GetFileAssetByObjectID(objectID);
                        if (fileAsset != null)
                        {
                            yield return fileAsset;
                        }
                    }
                    // A category reference expands to all image assets of that category, but only
                    // when the category exists.
                    matches = Regex.Matches(text, @"\boid://assetcategory/([0-9]+)", RegexOptions.IgnoreCase);
                    foreach (Match match in matches)
                    {
                        // The pattern admits only digits here, so the conversion sees a plain
                        // decimal string such as "12".
                        int catID = ConvertHelper.ToInt32(match.GetEffectiveMatchGroups()[1].Value);
                        if (project.AssetManager.GetAssetCategoryByID(catID) != null)
                        {
                            WebImageAssetCollection assets = project.AssetManager.GetImageAssetsByCategoryID(catID);
                            foreach (WebImageAsset imgAsset in assets)
                            {
                                yield return imgAsset;
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
