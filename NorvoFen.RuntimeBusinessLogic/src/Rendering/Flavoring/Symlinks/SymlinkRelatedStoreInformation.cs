/*
 * Holds per-render switches and bookkeeping for symlink dependency handling inside a
 * StoreInformation. Four ID sets record which articles, paragraph columns, paragraphs and
 * containers were already processed. The Mark methods fill these sets and the Was methods query
 * them, and AllowProcessedLists gates both. Clone makes a deep copy of the sets, so each cloned
 * StoreInformation tracks its own progress. The trigger switch is stored as a nullable so that a
 * switch that was never set reads as true.
 */
using System;
using System.Collections.Generic;

using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring.Symlinks
{
  /// <summary>
  /// Core infos for symlink handling.
  /// </summary>
  public sealed class SymlinkRelatedStoreInformation : ICloneable
  {
    #region fields

    /// <summary>
    /// Null means never set. The getter of WantTriggerSymlinkDependencyChecking treats null the
    /// same as true.
    /// </summary>
    private bool? _doWantTriggerSymlinkDependencyChecking;
    /// <summary>
    /// Each ID set stays null until its first Mark call, and the Was methods treat null as empty.
    /// </summary>
    private HashSet<int> _processedArticleIDs;
    private HashSet<int> _processedParagraphColumnIDs;
    private HashSet<int> _processedParagraphIDs;
    private HashSet<int> _processedContainerIDs;

    #endregion


    #region implementation of ICloneable

    public SymlinkRelatedStoreInformation Clone()
    {
      var clone = new SymlinkRelatedStoreInformation();

      // copyFrom builds fresh sets, so marks added to the clone later do not show up in this
      // instance, and marks added here do not show up in the clone.
      clone.copyFrom(this);

      return clone;
    }

    object ICloneable.Clone()
    {
      return Clone();
    }

    #endregion implementation of ICloneable


    #region public core API

    /// <summary>
    /// Empties the sets but keeps them allocated, and leaves every switch unchanged; sets that are
    /// still null stay null.
    /// </summary>
    public void ClearProcessedLists()
    {
      _processedArticleIDs?.Clear();
      _processedParagraphColumnIDs?.Clear();
      _processedParagraphIDs?.Clear();
      _processedContainerIDs?.Clear();
    }

    public bool IsUnmodifiedStore { get; set; } = false;

    /// <summary>
    ///   If this value is <c>true</c> then
    ///   symlink handling is performed in any case.
    /// </summary>
    public bool ExplicitelyWantTriggerSymlinkDependencyChecking
    {
      // This is the public way to read the switch, whose own getter is private; it yields true
      // when the switch was never set.
      get
      {
        return WantTriggerSymlinkDependencyChecking;
      }
    }

    public bool IsOrderPositionOrVisibilityOnly { get; set; }

    /// <summary>
    ///   This is the handling switch.
    ///   Default is <c>true</c> as long as no value was set.
    /// </summary>
    public bool WantTriggerSymlinkDependencyChecking
    {
      private get
      {
        // Only an explicit false returns false: null gives true, true gives true, false gives
        // false.
        if (!_doWantTriggerSymlinkDependencyChecking.HasValue)
          return true;

        if (_doWantTriggerSymlinkDependencyChecking.Value)
          return true;

        return false;
      }

      set
      {
        _doWantTriggerSymlinkDependencyChecking = value;
      }
    }

    /// <summary>
    ///   <para>
    ///   Return value is affected by
    ///   <see cref="AllowProcessedLists"/>.
    ///   </para>
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool WasArticleProcessed(int id)
    {
      // When AllowProcessedLists is false this returns false even for IDs marked earlier, so
      // turning it off makes every article look unprocessed.
      return
        AllowProcessedLists &&
        _processedArticleIDs != null && _processedArticleIDs.Contains(id);
    }

    /// <summary>
    ///   <para>
    ///   Return value is affected by
    ///   <see cref="AllowProcessedLists"/>.
    ///   </para>
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool WasParagraphColumnProcessed(int id)
    {
      return
        AllowProcessedLists &&
        _processedParagraphColumnIDs != null && _processedParagraphColumnIDs.Contains(id);
    }

    /// <summary>
    ///   <para>
    ///   Return value is affected by
    ///   <see cref="AllowProcessedLists"/>.
    ///   </para>
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool WasParagraphProcessed(int id)
    {
      return
        AllowProcessedLists &&
        _processedParagraphIDs != null && _processedParagraphIDs.Contains(id);
    }

    /// <summary>
    ///   <para>
    ///   Return value is affected by
    ///   <see cref="AllowProcessedLists"/>.
    ///   </para>
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool WasContainerProcessed(int id)
    {
      return
        AllowProcessedLists &&
        _processedContainerIDs != null && _processedContainerIDs.Contains(id);
    }

    public void MarkArticleAsProcessed(int id)
    {
      // While processed lists are disallowed the ID is dropped, not kept for later, so turning
      // AllowProcessedLists back on will not report it. Adding the same ID twice is harmless
      // because the set ignores duplicates.
      if (!AllowProcessedLists)
        return;

      if (_processedArticleIDs == null)
        _processedArticleIDs = new HashSet<int>();
      _processedArticleIDs.Add(id);
    }

    public void MarkParagraphColumnAsProcessed(int id)
    {
      if (!AllowProcessedLists)
        return;

      if (_processedParagraphColumnIDs == null)
        _processedParagraphColumnIDs = new HashSet<int>();
      _processedParagraphColumnIDs.Add(id);
    }

    public void MarkParagraphAsProcessed(int id)
    {
      if (!AllowProcessedLists)
        return;

      if (_processedParagraphIDs == null)
        _processedParagraphIDs = new HashSet<int>();
      _processedParagraphIDs.Add(id);
    }

    public void MarkContainerAsProcessed(int id)
    {
      if (!AllowProcessedLists)
        return;

      if (_processedContainerIDs == null)
        _processedContainerIDs = new HashSet<int>();
      _processedContainerIDs.Add(id);
    }

    #endregion

    #region properties

    public bool EnableSymlinkDependencyChecking { get; set; } = true;

    /// <summary>
    /// Default is <c>true</c>.
    /// </summary>
    public bool WantFontUsageChecking { get; set; } = true;

    /// <summary>
    /// Default is <c>true</c>.
    /// </summary>
    public bool WantProjectColorCollecting { get; set; } = true;

    /// <summary>
    /// Default is <c>true</c>.
    /// </summary>
    public bool AllowProcessedLists { get; set; } = true;

    #endregion


    private void copyFrom(SymlinkRelatedStoreInformation other)
    {
      // Aggregate copies each element into a new HashSet, so source and target never share a set;
      // a null source set stays null.
      _processedArticleIDs = other._processedArticleIDs == null ? null :
        other._processedArticleIDs.Aggregate(new HashSet<int>(), (acc, x) => { acc.Add(x); return acc; });

      _processedParagraphColumnIDs = other._processedParagraphColumnIDs == null ? null :
        other._processedParagraphColumnIDs.Aggregate(new HashSet<int>(), (acc, x) => { acc.Add(x); return acc; });

      _processedParagraphIDs = other._processedParagraphIDs == null ? null :
        other._processedParagraphIDs.Aggregate(new HashSet<int>(), (acc, x) => { acc.Add(x); return acc; });

      _processedContainerIDs = other._processedContainerIDs == null ? null :
        other._processedContainerIDs.Aggregate(new HashSet<int>(), (acc, x) => { acc.Add(x); return acc; }
      );

      EnableSymlinkDependencyChecking = other.EnableSymlinkDependencyChecking;
      WantFontUsageChecking = other.WantFontUsageChecking;
      WantProjectColorCollecting = other.WantProjectColorCollecting;
      IsOrderPositionOrVisibilityOnly = other.IsOrderPositionOrVisibilityOnly;
      // Copies the nullable field rather than the property, because reading the property would
      // turn null into true and the clone would lose its unset state.
      _doWantTriggerSymlinkDependencyChecking = other._doWantTriggerSymlinkDependencyChecking;
      AllowProcessedLists = other.AllowProcessedLists;
      IsUnmodifiedStore = other.IsUnmodifiedStore;
    }
  }

  public sealed class SymlinkRelatedStoreInformationExtensions
  {
  }

}
