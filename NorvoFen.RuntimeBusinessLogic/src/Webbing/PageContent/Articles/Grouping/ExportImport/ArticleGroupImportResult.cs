/*
 * Collects what an article group import produced: containers, image assets, file assets and asset
 * categories. Each collection is created with the object and exposed get-only, so callers add to
 * it instead of replacing it.
 */
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.ExportImport
{
    public sealed class ArticleGroupImportResult
    {
        public WebContainerCollection ImportedContainers { get; } = new();
        public WebImageAssetCollection ImportedImages { get; } = new();
        public List<WebFileAsset> ImportedFiles { get; } = new();
        public List<WebAssetCategory> ImportedAssetCategories { get; } = new();
    }
}
