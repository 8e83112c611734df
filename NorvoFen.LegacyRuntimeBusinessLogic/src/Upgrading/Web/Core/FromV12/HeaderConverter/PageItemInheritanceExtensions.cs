/*
 * Short extension methods that set a web page item's inheritance flags: whether it takes values
 * from its parent and whether it passes them on to its children.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter
{
    internal static class PageItemInheritanceExtensions
    {
        public static void Unghost(this WebPageItem pageItem)
        {
            pageItem.UseInheritanceFromParent = false;
        }

        public static void Inherit(this WebPageItem pageItem)
        {
            pageItem.UseInheritanceToChildren = true;
        }

        public static void DoNotInherit(this WebPageItem pageItem)
        {
            pageItem.UseInheritanceToChildren = false;
        }
    }
}
