/*
 * Describes what a wait should cover: no groups, all groups, the main group, or named groups, plus
 * an optional cancel source. The static presets return a new instance on each access, so the
 * chainable Set overloads, which change and return the same object, never alter a shared value.
 * WaitLoopDelay is fixed at one second and sets how often a cancelable wait checks the cancel.
 */
using System;

namespace NorvoFen.RuntimeBase.ThreadPooling
{
  public sealed class WaitFinishedInfo
  {
    public WaitFinishedInfo(WaitFinishedMode waitMode, IAsynchronousCancel? cancel = null)
    {
      Cancel = cancel;
      WaitMode = waitMode;
    }

    public static WaitFinishedInfo None
    {
      get
      {
        return new(WaitFinishedMode.None);
      }
    }

    public static WaitFinishedInfo All
    {
      get
      {
        return new(WaitFinishedMode.All);
      }
    }

    public static WaitFinishedInfo MainGroup
    {
      get
      {
        return new(WaitFinishedMode.MainGroup);
      }
    }

    public WaitFinishedInfo(params string[] groupNames)
      : this(WaitFinishedMode.CertainGroups)
    {
      // Passing names selects CertainGroups mode; the mode-only constructor leaves GroupNames
      // null.
      GroupNames = groupNames;
    }

    public WaitFinishedInfo(IAsynchronousCancel? cancel, params string[] groupNames)
      : this(WaitFinishedMode.CertainGroups, cancel)
    {
      GroupNames = groupNames;
    }

    /// <summary>
    /// Cancel
    /// </summary>
    public WaitFinishedInfo Set(IAsynchronousCancel? cancelIt)
    {
      Cancel = cancelIt;
      return this;
    }

    /// <summary>
    /// All or main group?
    /// </summary>
    public WaitFinishedInfo Set(WaitFinishedMode waitModeIt)
    {
      WaitMode = waitModeIt;
      return this;
    }

    /// <summary>
    /// Group names
    /// </summary>
    public WaitFinishedInfo Set(params string[] groupNames)
    {
      // Replaces the names but leaves WaitMode as it was.
      GroupNames = groupNames;
      return this;
    }

    public IAsynchronousCancel? Cancel { get; private set; }
    public WaitFinishedMode WaitMode { get; private set; }
    public string[]? GroupNames { get; private set; }
    /// <summary>
    /// ThreadPoolWorkItemGroup.WaitForFinished uses this as the slice length between cancel checks.
    /// </summary>
    public TimeSpan WaitLoopDelay { get; } = TimeSpan.FromMilliseconds(1000);
  }
}
