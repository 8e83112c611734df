using System.Text.RegularExpressions;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using static NorvoFen.RuntimeBase.Sys.ProducerStringHelper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;

public static class WebArticleImageController
{
    /// <summary>
    /// Flags, so All combines both bits and HasFlag tests each kind separately.
    /// </summary>
    [Flags]
    public enum AssetGetMode
    {
        All = Images | Files,
        Images = 1,
        Files = 2
    }

    /// <summary>
    /// Adds to result rather than replacing it, so repeated calls accumulate; references that
    /// resolve to no asset, or to a kind excluded by assetGetMode, add nothing.
    /// </summary>
    internal static void GetReferedAssets(
        WebProject webProject,
        ref WebAssetCollection result,
        string? textToSearchThrough,
        AssetGetMode assetGetMode)
    {
        // The plain substring check skips the regex for null, empty or link-free text.
        if (!string.IsNullOrEmpty(textToSearchThrough) && textToSearchThrough.IndexOf("oid://", StringComparison.Ordinal) >= 0)
        {
            Regex expression = new(@"\boid://(?:([^\./]+?)\.)?(\w+?)/([\w/$ÖÄÜöäüß\.\{\}\-]+)(?:\?[^#\s\"">']+)?");
            foreach (Match match in expression.Matches(textToSearchThrough))
            {
                string className;
                string oid;

                var matchGroups = match.GetEffectiveMatchGroups();
                // Three groups mean the optional prefix is absent, so the class and ID sit one
                // index lower than with four.
                if (matchGroups.Count == 3)
                {
                    // there is no application-, name- or magic value...

                    className = matchGroups[1].Value;
                    oid = matchGroups[2].Value;
                }
                else if (matchGroups.Count == 4)
                {
                    // there is an application-, name- or magic value...
                    className = matchGroups[2].Value;
                    oid = matchGroups[3].Value;
                }
                else
                {
                    throw new ZpRuntimeBusinessLogicException($"4 match groups expected for regex result „{match.Value}“, but {matchGroups.Count} returned.");
                }

                // Lower-casing lets Image or FILE match the cases below; any other class leaves
                // asset null.
                className = className.ToLowerInvariant();

                WebAsset? asset = null;
                switch (className)
                {
                    case "image":
                        if (assetGetMode.HasFlag(AssetGetMode.Images))
                            asset = webProject.AssetManager.GetImageAssetByObjectID(oid);
                        break;

                    case "file":
                        if (assetGetMode.HasFlag(AssetGetMode.Files))
                            asset = webProject.AssetManager.GetFileAssetByObjectID(oid);
                        break;
                }

                if (asset != null)
                    result.Add(asset);
            }
        }
    }

    public static void CopyArticleImagesFromOtherProject(StoreInformation storeInformation, WebArticle copyFromArticle, WebArticle copyToArticle)
    {
        WebAssetCollection referedAssets = new();
        foreach (var valueName in copyFromArticle.Values.Keys)
        {
            var content = copyFromArticle.Values[valueName] as string;
            GetReferedAssets(copyFromArticle.WebProject, ref referedAssets,
                content,
                AssetGetMode.Images);
        }

        Dictionary<string, string> imagesMap = new();

        // Only image lookups run in Images mode, which is what this cast relies on.
        foreach (var image in referedAssets.Cast<WebImageAsset>())
        {
            var copy = WebImageAssetImportController.Copy(storeInformation, image, copyToArticle.WebProject);
            if (imagesMap.ContainsKey(image.ObjectID))
                imagesMap[image.ObjectID] = copy.ObjectID;
            else
                imagesMap.Add(image.ObjectID, copy.ObjectID);
        }

        // Rewriting reads the target article's own values, so only links to source image IDs
        // already present there change; updates are applied after the loop to leave Values
        // unmodified during enumeration.
        StringObjectDictionary newAssignments = [];

        foreach (var valueName in copyToArticle.Values.Keys)
        {
            var content = copyToArticle.Values[valueName] as string;
            if (string.IsNullOrEmpty(content) || !content.Contains("oid://image/"))
                continue;
            var replaced = content;
            foreach (var objectIDMap in imagesMap)
            {
                var oldOid = "oid://image/" + objectIDMap.Key;
                var newOid = "oid://image/" + objectIDMap.Value;
                replaced = replaced.Replace(oldOid, newOid);
            }
            newAssignments[valueName] = replaced;
        }

        foreach (var valueName in newAssignments.Keys)
        {
            copyToArticle.Values[valueName] = newAssignments[valueName] as string;
        }
    }
}
