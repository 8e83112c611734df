/*
 * Fixes the order in which stored operation records are replayed and serialized. StoreController
 * calls Sort after collapsing records to one per type. The comparer first asks the operations' own
 * SortCompareTo. When that ties, records whose operation does not ask for type order come first,
 * ordered by date. Records that do ask for type order follow, ordered by their position in
 * TypesOrder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.ImageEditing.Core.ImageOperations;

namespace NorvoFen.ImageEditing.Core.Store
{
  internal static class ImageOperationSorter
  {
    private static readonly List<Type> TypesOrder = new List<Type> {
      typeof(ResizeImageOperation), 
      typeof(CropImageOperation), 
      typeof(CropZoomImageOperation), 
      typeof(RotateImageOperation), 
      typeof(TextImageOperation),
      typeof(BrightnessImageOperation),
      typeof(ContrastImageOperation),
      typeof(SharpenImageOperation),
      typeof(ShadowImageOperation),
      typeof(FilterImageOperation),
      typeof(FrameImageOperation),
      typeof(FocusPointImageOperation),
    };

    public static ImageOperationStoreInformation[] Sort(ImageOperationStoreInformation[] operations)
    {
      // Null and single-element arrays come back as the same instance; otherwise a new array is
      // returned and the input keeps its order.
      if (operations is null || operations.Length <= 1)
        return operations;

      var temp = operations.ToList();

      temp.Sort((x, y) =>
      {
        var ox = x.Operation;
        var oy = y.Operation;
        var comparison = ox.SortCompareTo(oy);
        if (comparison != 0)
          return comparison;

        var sx = x.GetSortSuggestion();
        var sy = y.GetSortSuggestion();

        // A type-ordered record always sorts after one that is not, so date-ordered operations are
        // replayed first.
        if (sx == SortSuggestion.TypeOrder)
          return sy == SortSuggestion.TypeOrder 
                   ? CompareOne(x.GetOperationType(), y.GetOperationType()) 
                   : 1;

        if (sy == SortSuggestion.TypeOrder)
          return -1;

        var rz = x.Date.CompareTo(y.Date);
        if (rz != 0)
          return rz;
          
        return CompareOne(x.GetOperationType(), y.GetOperationType());
      });

      return temp.ToArray();
    }

    private static int CompareOne(Type x, Type y)
    {
      if (x is null)
        return y is null ? 0 : -1;

      if (y is null)
        return 1;

      if (x == y)
        return 0;

      // A type missing from TypesOrder gets index -1 and sorts ahead of every listed type. Two
      // different unlisted types compare equal.
      var xi = TypesOrder.IndexOf(x);
      var yi = TypesOrder.IndexOf(y);

      return xi != yi ? xi.CompareTo(yi) : 0;
    }
  }
}
