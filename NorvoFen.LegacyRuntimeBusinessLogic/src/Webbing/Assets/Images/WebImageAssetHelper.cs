/*
 * Sets one file-name prefix on every image of a web asset category and treats a null prefix as
 * empty. Only images whose prefix differs are changed and stored, and a null category does
 * nothing.
 */
using System;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images
{
    public static class WebImageAssetHelper
    {

        public static void ApplyPrefixToImages(WebAssetCategory category, string prefix)
        {
            prefix = prefix ?? string.Empty;

            if (category != null)
            {
                var images = category.GetImages();
                foreach (var image in images)
                {
                    if (!string.Equals(prefix, image.VisualOutputFileNamePrefix))
                    {
                        image.VisualOutputFileNamePrefix = prefix;
                        image.Store();
                    }
                }
            }
        }

    }
}
