/*
 * Pairs each layout configuration item with the variant's value for that item, in a list filled by
 * the constructor. Items come from layout.Configuration.GetAllItems for a visibility, minus
 * optionally ignored IDs. Each value comes from variant.GetValue, and one scripting controller is
 * shared by all items. When no controller is passed in, one is created and CheckDispose is called
 * on it at the end.
 */
using System.Collections.Generic;
using System.Linq;

using NorvoFen.RuntimeBusinessLogic.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.HighLevel;
using ZetaShortPaths;
#pragma warning disable 618

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Supplemental
{
   public class LayoutScriptingInformation
   {
      #region Properties

      public LayoutConfigurationItem LayoutConfigItem { get; set; }

      public LayoutVariantValue LayoutUserItem { get; set; }

      #endregion
   }

   public class LayoutScriptingInformationCollection : List<LayoutScriptingInformation>
   {
      public LayoutScriptingInformationCollection(Layout layout, LayoutVariant variant, LayoutElementVisibility visibility, 
         IList<string> ignoreLayoutItemUniqueIDs = null, LayoutScriptingController sc = null)
      {
         // A null layout or variant leaves the list empty instead of throwing.
         if (layout == null || variant == null)
            return;

         // Only a controller created here is released in finally, so a caller's controller stays
         // usable.
         var isScOwner = sc == null;
         if (isScOwner)
            sc = new LayoutScriptingController(layout, variant);

         try
         {
            var items = layout.Configuration.GetAllItems(visibility, false, ignoreLayoutItemUniqueIDs);

            foreach (var item in items)
            {
					var getValueInfo = new LayoutVariantGetValueInfo { ItemUniqueID = item.UniqueID, Layout = layout, ScriptingController = sc };
					Add(new LayoutScriptingInformation { LayoutConfigItem = item, LayoutUserItem = variant.GetValue(getValueInfo) });
            }
         }
         finally
         {
				if (isScOwner)
					sc.CheckDispose();
         }
      }

      public LayoutScriptingInformation GetItemByUniqueID(string itemUniqueID)
      {
         if (string.IsNullOrEmpty(itemUniqueID))
            return null;

         // Entries without a configuration item are skipped, and with duplicate IDs the first
         // match is returned.
         return this.FirstOrDefault(item =>
         {
            var x = item.LayoutConfigItem;
            return x != null && x.UniqueID.EqualsNoCase(itemUniqueID);
         });
      }
   }
}
