/*
 * Saves and restores a sorting list view's column widths and selected row indices as flat
 * key/value pairs whose keys start with the control's Name. Column and selection numbers in keys
 * are 1-based. For example, a control named "list" with widths 100 and 50 stores
 * list.Columns.Count=2, list.Columns.1.Width=100 and list.Columns.2.Width=50. RestoreState has to
 * run after the columns and items exist, because stored entries beyond the current column or item
 * count are skipped.
 */
using System;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.EnterpriseLibrary.Windows.Controls;

namespace NorvoFen.RuntimeGui.ExtendedControls
{
   internal static class ListViewPersistanceHelper
   {
      #region public

      /// <summary>
      /// Each count is written before its entries, so RestoreState knows how many numbered keys it
      /// should read.
      /// </summary>
      public static void SaveState(IPersistentPairStorage storage, SortingListViewControl c)
      {
         string prefix = c.Name;
         PersistanceHelper.SaveValue(storage, prefix + ".Columns.Count", c.Columns.Count);
         for (int i = 0; i < c.Columns.Count; i++)
         {
            PersistanceHelper.SaveValue(storage, string.Format("{0}.Columns.{1}.Width", prefix, i + 1), c.Columns[i].Width);
         }
         PersistanceHelper.SaveValue(storage, prefix + ".SelectedIndexes.Count", c.SelectedIndices.Count);
         for (int i = 0; i < c.SelectedIndices.Count; i++)
         {
            PersistanceHelper.SaveValue(storage, string.Format("{0}.SelectedIndexes.{1}.Index", prefix, i + 1), c.SelectedIndices[i]);
         }
      }

      /// <summary>
      /// Restores the state from the storage.
      /// </summary>
      /// <param name="storage">The storage.</param>
      /// <param name="c">The list view control.</param>
      public static void RestoreState(IPersistentPairStorage storage, SortingListViewControl c)
      {
         string prefix = c.Name;
         object o = PersistanceHelper.RestoreValue(storage, prefix + ".Columns.Count", null);
         // When no count is stored, for example before the first save, the column widths are left
         // as they are.
         if (o != null)
         {
            int count = ConvertHelper.ToInt32(o);
            for (int i = 0; i < count; i++)
            {
               o = PersistanceHelper.RestoreValue(storage, string.Format("{0}.Columns.{1}.Width", prefix, i + 1), null);
               if (o != null)
               {
                  // Saved columns beyond the control's current column count are ignored.
                  if (i < c.Columns.Count)
                  {
                     c.Columns[i].Width = Convert.ToInt32(o);
                  }
               }
            }
         }
         // The selection is cleared even when nothing is stored, so after a restore only the
         // stored rows are selected.
         c.SelectedItems.Clear();
         o = PersistanceHelper.RestoreValue(storage, prefix + ".SelectedIndexes.Count", null);
         if (o != null)
         {
            int count = Convert.ToInt32(o);
            for (int i = 0; i < count; i++)
            {
               o = PersistanceHelper.RestoreValue(storage, string.Format("{0}.SelectedIndexes.{1}.Index", prefix, i + 1), null);
               if (o != null)
               {
                  int index = ConvertHelper.ToInt32(o);
                  // Stored indices that are not below the current item count are skipped, which
                  // happens when the list now has fewer rows than when it was saved.
                  if (index < c.Items.Count)
                  {
                     c.Items[index].Selected = true;
                  }
               }
            }
         }
      }
      #endregion
   }
}
