using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaAsync;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring.Symlinks;


namespace NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring
{

  /// <summary>
  /// Information about the current state or progress of an asynchronous rendering process.
  /// </summary>
  [DebuggerDisplay("Flavor = {OutputFlavor}, Is entry point = {IsEntryPoint}")]
  public class StoreInformation : IStoreInformationBase, ICloneable, IComparable, IComparable<NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring.StoreInformation>, IEquatable<StoreInformation>
  {
    #region fields


    #endregion


    #region ctors

    /// <summary>
    /// Weißt auch <see cref="MustCheckDependencies"/> zu (als <see langword="true"/>).
    /// Ctor interne Verwendung ("private").
    /// </summary>
    private StoreInformation()
    {
      // Used only by the clone methods, which overwrite these values with copyFrom right away.
      this.OutputFlavor = OutputFlavor.Output;
      this.MustCheckDependencies = true;
    }

    /// <summary>
    /// Copy-ctor.
    /// Kopiert <paramref name="other"/> und setzt den übergebenen <paramref name="outputFlavor"/>.
    /// </summary>
    /// <param name="other"></param>
    /// <param name="outputFlavor"></param>
    public StoreInformation(StoreInformation other, OutputFlavor outputFlavor)
    {
      // clone ctor ... all the same ...
      // don't use refactoring: shortcut (performance!)
      this.copyFrom(other);
      // The flavor is set after copyFrom because copyFrom also copies the flavor of the source.
      this.OutputFlavor = outputFlavor;
    }

    public StoreInformation(OutputFlavor outputFlavor)
    {
      this.OutputFlavor = outputFlavor;
      this.MustCheckDependencies = true;
    }

    #endregion


    #region public API

    public IEnumerable<OutputFlavor> OutputFlavorArray => OutputFlavor.AsArray();

    /// <summary>
    /// One copy per single flavor, each with its own copy of the symlink state, so a combined value
    /// can be rendered flavor by flavor.
    /// </summary>
    public IEnumerable<StoreInformation> OutputFlavorStoreInformationArray => from outputFlavor in OutputFlavorArray
                                                                              select new StoreInformation(this, outputFlavor);


    public OutputFlavor OutputFlavor { get; private set; }


    public bool IsEntryPoint { get; private set; } = true;


    public SymlinkRelatedStoreInformation SymlinkRelated { get; private set; } = new SymlinkRelatedStoreInformation();


    public Cancelable Cancelable { get; set; }


    /// <summary>
    /// Default ist <c>true</c>.
    /// </summary>
    [System.ComponentModel.DefaultValue(true)]
    public bool MustCheckDependencies { get; set; }

    public DateTime LastDatabaseCacheRefresh { get; set; }


    #region ICloneable

    object ICloneable.Clone()
    {
      return Clone();
    }

    #endregion

    #region IComparable

    public int CompareTo(object obj)
    {
      return CompareTo((NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring.StoreInformation)obj);
    }

    #endregion

    #region IComparable<StoreInformation>

    public int CompareTo(StoreInformation other)
    {
      // Only the flavor is compared, so two instances with different entry point, symlink state or
      // cancelable count as equal here.
      int change = OutputFlavor.CompareTo(other.OutputFlavor);
      if (change != 0)
        return change;

      return 0;
    }

    #endregion

    #region IEquatable<StoreInformation>

    public bool Equals(StoreInformation other)
    {
      // Reference check first; a null argument throws in CompareTo instead of returning false.
      if (other == this)
        return true;

      return CompareTo(other) == 0;
    }

    #endregion

    #endregion

    #region public API

    public StoreInformation Clone()
    {
      var clone = new StoreInformation();

      // clone ctor ... all the same ...
      // don't use refactoring: shortcut (performance!)
      clone.copyFrom(this);

      return clone;
    }

    /// <summary>
    /// Klont und setzt <see cref="StoreInformation.IsEntryPoint"/> auf den übergebenen Wert.
    /// </summary>
    /// <param name="isEntryPoint"></param>
    /// <returns></returns>
    public StoreInformation CloneAsEntryPoint(bool isEntryPoint)
    {
      var clone = new StoreInformation();

      // clone ctor ... all the same ...
      // don't use refactoring: shortcut (performance!)
      clone.copyFrom(this);

      // The flag is set after copyFrom, which otherwise copies the entry point flag of the source.
      clone.IsEntryPoint = isEntryPoint;

      return clone;
    }

    public StoreInformation CloneAsOutputFlavor(OutputFlavor value)
    {
      var clone = this.Clone();
      clone.OutputFlavor = value;
      return clone;
    }

    #endregion

    #region private API

    private void copyFrom(StoreInformation other)
    {
      Cancelable = other.Cancelable;
      OutputFlavor = other.OutputFlavor;
      IsEntryPoint = other.IsEntryPoint;
      // The symlink state is deep-copied so the clone's processed ID sets change without touching
      // the source; the cancelable is shared.
      SymlinkRelated = other.SymlinkRelated.Clone();
      MustCheckDependencies = other.MustCheckDependencies;
      LastDatabaseCacheRefresh = other.LastDatabaseCacheRefresh;
    }

    #endregion


    #region statics

    /// <summary>
    /// Shared instance holding every flavor; since it is mutable, changes to its settable
    /// properties are seen by all users.
    /// </summary>
    public readonly static StoreInformation All = new StoreInformation(OutputFlavor.All);

    #endregion
  }

}
