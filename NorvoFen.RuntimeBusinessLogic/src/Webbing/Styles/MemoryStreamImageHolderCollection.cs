/*
 * Keeps MemoryStreamImageHolder objects alive so the images returned by Add stay usable. It
 * disposes all of them when the collection is cleared, disposed or finalized.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles
{
  public class MemoryStreamImageHolderCollection : IDisposable
  {
    private readonly List<MemoryStreamImageHolder> _list =
      new List<MemoryStreamImageHolder>();

    public Image Add(MemoryStreamImageHolder holder)
    {
      this._list.Add(holder);

      return holder.Image;
    }

    #region Destructor

    ~MemoryStreamImageHolderCollection()
    {
      this.doDispose();
    }

    #endregion

    #region IDisposable Members

    void IDisposable.Dispose()
    {
      GC.SuppressFinalize(this);
      this.doDispose();
    }

    #endregion

    private void doDispose()
    {
      this.Clear();
    }

    /// <summary>
    /// Disposes the holders one at a time from the front. Afterwards the list is empty, and the
    /// collection can be filled again.
    /// </summary>
    public void Clear()
    {
      while (this._list.Count > 0)
      {
        var holder = this._list[0];
        this._list.RemoveAt(0);

        ((IDisposable) holder).Dispose();
      }
    }
  }
}
