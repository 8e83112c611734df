/*
 * One stored operation: the operation itself, a timestamp and an ordered list of name/value string
 * pairs holding its parameters. Lookups return the first pair with a matching name, and numeric
 * reads parse with the invariant culture. Replay hands the image to the operation together with
 * this record, so the operation can read its parameters back. Operation and ReplayOperation are
 * virtual so that StoreController's artificial record can supply its own operation and action.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.ImageEditing.Core.ImageOperations;

namespace NorvoFen.ImageEditing.Core.Store
{
  [DebuggerDisplay("Operation = {Operation.InternalName}, info count = {Infos.Count}, infos = {infosForDebuggerDisplay}")]
  public class ImageOperationStoreInformation
  {
    public virtual BaseImageOperation Operation { get; set; }

    public List<Tuple<string, string>> Infos { get; } = new List<Tuple<string, string>>();

    /// <summary>
    /// Set at construction; the sorter uses it to order records, and XML stores it as ticks.
    /// </summary>
    public DateTime Date { get; set; } = DateTime.Now;

    public Type GetOperationType()
    {
      return this.Operation?.GetType();
    }

    public SortSuggestion GetSortSuggestion()
    {
      // A record without an operation is treated as type-ordered.
      return this.Operation?.SortSuggestion ?? SortSuggestion.TypeOrder;
    }

    public virtual bool CanBeRemovedOnDemandDuringReplay => true;

    public ImageOperationStoreInformation AddInfo(string name, string value)
    {
      this.Infos.Add(new Tuple<string, string>(name, value));
      return this;
    }

    public int GetInfoInt32(string name, int fallback = default)
    {
      return ConvertHelper.ToInt32(this.GetInfo(name), fallback, CultureInfo.InvariantCulture);
    }

    public float GetInfoFloat(string name)
    {
      var formatProvider = CultureInfo.InvariantCulture;
      // Accepts forms such as " 1,234.5 ", "1e3" or a trailing-sign "12-".
      var styles = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent;
      return (float)ConvertHelper.ToDouble(this.GetInfo(name), formatProvider, styles);
    }

    public string GetInfo(string name)
    {
      // Returns null when the name is absent; on duplicate names the earliest added pair wins.
      return this.Infos.Where(info => info.Item1 == name).Select(info => info.Item2).FirstOrDefault();
    }

    private string infosForDebuggerDisplay
    {
      get
      {
        var sb = new StringBuilder();
        foreach (var tuple in this.Infos)
        {
          if (sb.Length > 0)
            sb.Append(", ");

          sb.AppendFormat("[{0} = {1}]", tuple.Item1, tuple.Item2);
        }
        return sb.ToString();
      }
    }

    public virtual Image ReplayOperation(Image image, bool useEmbeddedColorManagement, ImageOperationStoreInformation information)
    {
      var operation = this.Operation;
      // With no operation the input image passes through unchanged.
      return operation is null 
               ? image 
               : operation.Replay(image, useEmbeddedColorManagement, information);
    }
  }
}
