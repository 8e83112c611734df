/*
 * Applies a change to every image of an asset category: setting the output file name prefix, or
 * deleting thumbnails. Each changed asset is stored straight away.
 */
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images
{
    public static class WebImageAssetHelper
    {
        /// <summary>
        /// A null prefix is treated as empty and a null category does nothing. Only assets whose
        /// prefix actually differs are changed and stored, so calling this twice with the same
        /// value writes nothing the second time.
        /// </summary>
        public static void ApplyPrefixToImages(WebAssetCategory category, string prefix)
        {
            if (prefix == null)
                prefix = String.Empty;

            if (category != null)
            {
                foreach (WebImageAsset imageAsset in category.GetImages())
                {
                    if (!String.Equals(prefix, imageAsset.VisualOutputFileNamePrefix))
                    {
                        imageAsset.VisualOutputFileNamePrefix = prefix;
                        imageAsset.Store();
                    }
                }
            }
        }

        /// <summary>
        /// Unlike ApplyPrefixToImages, this does not check for a null category. Every image has its
        /// thumbnail files deleted, its thumbnail list emptied and is stored, even if it had no
        /// thumbnails.
        /// </summary>
        public static void DeleteThumbnails(WebAssetCategory category)
        {
            foreach (WebImageAsset imageAsset in category.GetImages())
            {
                imageAsset.DeleteThumbnails();
                imageAsset.ThumbnailImageFileNames = Array.Empty<string>();
                imageAsset.Store();
            }
        }
    }
}
