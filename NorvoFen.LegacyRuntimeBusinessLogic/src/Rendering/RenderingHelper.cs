/*
 * Builds an in-page fragment anchor for a page item, or returns null for an empty item.
 */
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering
{
    public static class RenderingHelper
    {
        public static string MakeAnchor(WebPageItem pageItem)
        {
            // Example: an item with ID 42 gives "#a42".
            return EmptyHelper.IsNullOrEmpty(pageItem) ? null : $"#a{pageItem.ID}";
        }
    }
}
