/*
 * Carries the number and file name of a clicked menu entry to the handlers of that click.
 */
using System;
using Ralvenor.EnterpriseLibrary.Common.IO;

namespace NorvoFen.RuntimeGui.Code.MruMenu
{
  public class MruMenuClickedEventArgs : EventArgs
  {
    private readonly int number;
    private readonly string fileName;

    public MruMenuClickedEventArgs (int number, string fileName)
    {
      this.number = number;
      this.fileName = fileName;
    }
    public int Number
    {
      get { return number; }
    }
    /// <summary>
    /// Builds a new FileOrDirectoryInfo from the stored name on each read.
    /// </summary>
    public FileOrDirectoryInfo Path
    {
      get
      {
        return new FileOrDirectoryInfo (fileName);
      }
    }
  }
}
