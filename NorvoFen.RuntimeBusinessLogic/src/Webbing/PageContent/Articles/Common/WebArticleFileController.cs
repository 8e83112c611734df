using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;

public static class WebArticleFileController
{
    public static void CopyArticleFilesFromOtherProject(StoreInformation storeInformation, WebArticle copyFromArticle, WebArticle copyToArticle)
    {
        WebAssetCollection referedAssets = [];
        foreach (var valueName in copyFromArticle.Values.Keys)
        {
            // Non-string values become null through the as cast and are skipped by the search.
            var content = copyFromArticle.Values[valueName] as string;
            WebArticleImageController.GetReferedAssets(copyFromArticle.WebProject, ref referedAssets,
                content,
                WebArticleImageController.AssetGetMode.Files);
        }

        Dictionary<string, string> fileMap = [];

        foreach (var file in referedAssets.Cast<WebFileAsset>())
        {
            var copy = WebFileAssetImportController.Copy(storeInformation, file, copyToArticle.WebProject);
            // If the same asset appears twice, it is copied again and the map keeps the last
            // copy's ID.
            if (fileMap.ContainsKey(file.ObjectID))
                fileMap[file.ObjectID] = copy.ObjectID;
            else
                fileMap.Add(file.ObjectID, copy.ObjectID);
        }

        // Changes are gathered first and written back afterwards, so Values is not modified while
        // its Keys are being enumerated.
        StringObjectDictionary newAssignments = [];

        foreach (var valueName in copyToArticle.Values.Keys)
        {
            var content = copyToArticle.Values[valueName] as string;
            if (string.IsNullOrEmpty(content) || !content.Contains("oid://file/"))
                continue;
            var replaced = content;
            foreach (var objectIDMap in fileMap)
            {
                var oldOid = "oid://file/" + objectIDMap.Key;
                var newOid = "oid://file/" + objectIDMap.Value;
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
