/*
 * Holds a manager's work-item groups as a list and looks them up by name, ignoring case. The
 * string indexer hands a name with no matching group to the manager's CreateWorkItemGroup, whereas
 * HasGroup only tests for a group and never calls the manager.
 */
using System.Collections.Generic;
using System.Linq;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBase.ThreadPooling
{
  public sealed class ThreadPoolWorkItemGroupCollection : List<ThreadPoolWorkItemGroup>
  {
    private readonly ThreadPoolManager _manager;

    internal ThreadPoolWorkItemGroupCollection(ThreadPoolManager manager)
    {
      _manager = manager;
    }

    internal ThreadPoolWorkItemGroupCollection(ThreadPoolManager manager, IEnumerable<ThreadPoolWorkItemGroup>? items)
    {
      _manager = manager;

      if (items is not null)
      {
        AddRange(items);
      }
    }

    public ThreadPoolWorkItemGroup? this[string name] =>
      this.FirstOrDefault(g => g is not null && g.GroupName.EqualsNoCase(name)) ?? _manager.CreateWorkItemGroup(name);

    /// <summary>
    /// Shallow copy: the new list holds the same group objects and shares the same manager.
    /// </summary>
    internal ThreadPoolWorkItemGroupCollection Clone()
    {
      return new(_manager, ToArray());
    }

    public bool HasGroup(string name)
    {
      return this.Any(g => g is not null && g.GroupName.EqualsNoCase(name));
    }
  }
}
