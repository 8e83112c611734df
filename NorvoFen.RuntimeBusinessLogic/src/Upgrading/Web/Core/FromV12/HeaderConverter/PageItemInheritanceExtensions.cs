/*
 * Short helpers for the inheritance flags. Unghost clears UseInheritanceFromParent, while Inherit
 * and DoNotInherit set and clear UseInheritanceToChildren.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter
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
