/*
 * Records, for each item unique ID, the IDs of the items its formula depends on. The collection is
 * a plain list searched linearly by ID. SetDependency adds an edge to an existing entry or appends
 * a new one, and GetDependenciesForItem returns a copy of an entry's list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting
{
  [DebuggerDisplay("Item unique ID= {_itemUniqueID}, depends upon {_dependsUponItemUniqueIDs.Length} # of items.")]
  public class FormulaDependency
  {
    #region Variables

    readonly string _itemUniqueID;
    readonly List<string> _dependsUponItemUniqueIDs = new List<string>();

    #endregion


    #region Construction

    internal FormulaDependency(string itemUniqueID)
    {
      _itemUniqueID = itemUniqueID;
    }
    #endregion


    #region Properties

    public string ItemUniqueID
    {
      get { return _itemUniqueID; }
    }


    /// <summary>
    /// The mutable list that SetDependency writes into; the public DependsUponItemUniqueIDs returns
    /// a new array on each read.
    /// </summary>
    internal List<string> DependsUponItemUniqueIDsList
    {
      get { return _dependsUponItemUniqueIDs; }
    }


    public string[] DependsUponItemUniqueIDs
    {
      get { return _dependsUponItemUniqueIDs.ToArray(); }
    }

    #endregion
  }


  public class FormulaDependencyCollection : List<FormulaDependency>
  {
    #region Methods

    /// <summary>
    /// Returns the first entry whose ID equals the name by ordinal string equality. An unknown name
    /// gives an empty array, never null.
    /// </summary>
    public string[] GetDependenciesForItem(string name)
    {
      foreach (FormulaDependency fd in this)
      {
        if (fd.ItemUniqueID == name)
        {
          return fd.DependsUponItemUniqueIDs;
        }
      }

      return new string[0];
    }


    /// <summary>
    /// Duplicate edges are ignored. For example, calling ("a","b") twice leaves a depending on [b],
    /// and ("a","c") then makes it [b, c].
    /// </summary>
    public void SetDependency(string dependentItem, string dependsUpon)
    {
      foreach (FormulaDependency fd in this)
      {
        if (fd.ItemUniqueID == dependentItem)
        {
          if (!fd.DependsUponItemUniqueIDsList.Contains(dependsUpon))
          {
            fd.DependsUponItemUniqueIDsList.Add(dependsUpon);
          }
          return;
        }
      }

      var newFD = new FormulaDependency(dependentItem);
      newFD.DependsUponItemUniqueIDsList.Add(dependsUpon);

      Add(newFD);
    }
    #endregion
  }
}
