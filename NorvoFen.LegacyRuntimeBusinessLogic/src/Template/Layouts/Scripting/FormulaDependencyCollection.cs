/*
 * Records, for each item unique ID, the IDs of the items its formula depends upon.
 * FormulaDependencyCollection is a plain list searched linearly with ordinal string equality.
 * SetDependency keeps one entry per dependent item and avoids duplicate targets, while
 * GetDependenciesForItem reads the first matching entry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting
{
    [DebuggerDisplay("Item unique ID= {_itemUniqueID}, depends upon {_dependsUponItemUniqueIDs.Length} # of items.")]
    public class FormulaDependency
    {
        private readonly string _itemUniqueID;
        /// <summary>
        /// Mutable list shared internally through DependsUponItemUniqueIDsList; the public property
        /// exposes only copies.
        /// </summary>
        private readonly List<string> _dependsUponItemUniqueIDs = new List<string>();

        internal FormulaDependency(string itemUniqueID)
        {
            _itemUniqueID = itemUniqueID;
        }

        public string ItemUniqueID
        {
            get { return _itemUniqueID; }
        }

        internal List<string> DependsUponItemUniqueIDsList
        {
            get { return _dependsUponItemUniqueIDs; } 
        }

        /// <summary>
        /// Returns a new array on each call, so callers cannot change the stored dependencies.
        /// </summary>
        public string[] DependsUponItemUniqueIDs
        {
            get { return _dependsUponItemUniqueIDs.ToArray(); }
        }
    }

    public class FormulaDependencyCollection : List<FormulaDependency>
    {
        /// <summary>
        /// An unknown name yields an empty array rather than null.
        /// </summary>
        public String[] GetDependenciesForItem(String name)
        {
            foreach (FormulaDependency fd in this)
            {
                if (fd.ItemUniqueID == name)
                {
                    return fd.DependsUponItemUniqueIDs;
                }
            }
            return new String[] { };
        }

        /// <summary>
        /// Appends to an existing entry, or creates one. For example, SetDependency("a","b") twice
        /// and then SetDependency("a","c") leaves one entry "a" depending on ["b","c"].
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
            {
                var fd = new FormulaDependency(dependentItem);
                fd.DependsUponItemUniqueIDsList.Add(dependsUpon);
                Add(fd);                
            }
        }
    }
}
