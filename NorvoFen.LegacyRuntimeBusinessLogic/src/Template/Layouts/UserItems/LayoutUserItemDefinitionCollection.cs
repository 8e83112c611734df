/*
 * Keeps the user's values for a layout's configuration items as an in-memory list, read from the
 * template project's text templates of type Layout and written back into the template XML. Load
 * clears the list and rebuilds it from the text template manager. The item indexer finds an entry
 * by configuration item ID, ignoring case, and appends one with the item's default value when none
 * exists; FillMissingUserItemDefinitionsWithDefaultValues relies on that to give every
 * configuration item an entry. Store runs that fill and a duplicate check, replaces the Layout
 * text elements in the XML and saves the project. Load, Store, the fill and the indexer all take
 * the same re-entrant lock.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Configuration;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.UserItems
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using Ralvenor.EnterpriseLibrary.Common.IO;

    /// <summary>
    /// User values for a layout's configuration items, stored as text templates of type Layout.
    /// Access to the list goes through a private lock.
    /// </summary>
    public class LayoutUserItemDefinitionCollection : List<LayoutUserItemDefinition>
    {
        /// <summary>
        /// Type key used for both reading and writing: Load asks the manager for templates of this
        /// type, and Store removes elements whose type attribute matches it ignoring case and
        /// writes it on each new element.
        /// </summary>
        private const string TextTemplateType = "Layout";

        #region constructors
        #region LayoutItemDefinitionCollection(layout)

        /// <summary>
        /// Loads at once, so a new collection already holds the stored values; layout must not be
        /// null, since Load reads its template project.
        /// </summary>
        public LayoutUserItemDefinitionCollection(Layout layout)
        {
            _layout = layout;
            Load();
        }

        #endregion
        #endregion

        #region Load()

        public void Load()
        {
            lock (_thisLock)
            {
                // Clearing first makes Load a full reload; values added in memory but not stored are
                // lost.
                Clear();

                // Each stored text template becomes one entry keyed by its ReferenceUniqueID, in
                // the order the manager returns them; duplicates are not filtered here and only
                // surface in the duplicate check.
                foreach (var text in Layout.TemplateProject.TextTemplateManager.GetTextTemplatesByType(TextTemplateType))
                {
                    Add(new LayoutUserItemDefinition(Layout, text.ReferenceUniqueID, text.Value) { ManuallyModified = text.ManuallyModified });
                }
            }
        }

        #endregion

        #region Store()

        /// <summary>
        /// Writes the values as the text templates of type Layout of the layout's template XML (as the
        /// template conversion writes the table rows: type and name as attributes, the other fields as
        /// CDATA elements) and saves the file.
        /// </summary>
        public void Store()
        {
            lock (_thisLock)
            {
                // Missing items get their default values before the rewrite, so every configuration
                // item has an entry after it.
                FillMissingUserItemDefinitionsWithDefaultValues();

                var templateProject = _layout.TemplateProject;
                var document = templateProject.TemplateXmlDocument;
                var textsNode = document.SelectSingleNode("template/texts") ??
                                document.DocumentElement.AppendChild(document.CreateElement("texts"));

                // ToList takes a snapshot first, because removing nodes while walking the live
                // ChildNodes list would skip the node after each removed one.
                foreach (var node in textsNode.ChildNodes.OfType<XmlElement>().Where(
                    node => string.Compare(node.GetAttribute("type"), TextTemplateType, StringComparison.OrdinalIgnoreCase) == 0).ToList())
                {
                    textsNode.RemoveChild(node);
                }

                foreach (LayoutUserItemDefinition item in this)
                {
                    var textNode = document.CreateElement("text");
                    textNode.SetAttribute("type", TextTemplateType);
                    textNode.SetAttribute("name", item.ItemUniqueID);
                    appendCData(textNode, "referenceuniqueid", item.ItemUniqueID);
                    // Invariant culture keeps the written value independent of the machine's
                    // locale, e.g. 1.5 is written as 1.5, not 1,5.
                    appendCData(textNode, "value", Convert.ToString(item.Value, CultureInfo.InvariantCulture));
                    appendCData(textNode, "manuallyModified", item.ManuallyModified.ToString());
                    textsNode.AppendChild(textNode);
                }

                templateProject.Store();
            }
        }

        /// <summary>
        /// Adds a child element with the given name to parent, holding value as a CDATA section;
        /// null is written as an empty section.
        /// </summary>
        private static void appendCData(XmlElement parent, string name, string value)
        {
            var node = parent.OwnerDocument.CreateElement(name);
            node.AppendChild(parent.OwnerDocument.CreateCDataSection(value ?? string.Empty));
            parent.AppendChild(node);
        }

        #endregion

        #region FillMissingUserItemDefinitionsWithDefaultValues()

        /// <summary>
        /// Reading the indexer for each configuration item is what does the filling: the getter
        /// appends a default-valued entry when none matches, so the unused local only triggers
        /// that.
        /// </summary>
        public void FillMissingUserItemDefinitionsWithDefaultValues()
        {
            lock (_thisLock)
            {
                foreach (LayoutConfigurationItem configItem in _layout.Configuration.GetAllItems(LayoutElementVisibility.All, false))
                {
                    LayoutUserItemDefinition itemDefinition = this[configItem];
                }

                // Runs after filling, so entries added from defaults are checked too; a duplicate
                // throws and, when called from Store, stops it before the XML is touched.
                CheckForDuplicateLayoutUserItemDefinitions();
            }
        }

        #endregion

        #region Properties
        #region Layout

        public Layout Layout
        {
            get { return _layout; }
        }

        #endregion

        #region DefinitionFilePath

        /// <summary>
        /// Builds a new FileInfo for definition.xml in the layout's meta folder on each read; Load
        /// and Store work through the template project instead.
        /// </summary>
        public FileInfo DefinitionFilePath
        {
            get { return new FileInfo(PathHelper.Combine(_layout.MetaFolderPath.FullName, "definition.xml")); }
        }

        #endregion
        #endregion

        #region others...
        #region this[index]

        /// <summary>
        /// Example: with entries Title and Footer, looking up an item with ID title returns the
        /// Title entry, while an item with ID Header is not found, so a new entry with that item's
        /// DefaultValue is appended and returned; a read can therefore grow the list.
        /// </summary>
        public LayoutUserItemDefinition this[LayoutConfigurationItem index]
        {
            get
            {
                lock (_thisLock)
                {
                    LayoutUserItemDefinition found =
                        this.Find(
                            delegate(LayoutUserItemDefinition item) {
                                                                        if (index != null)
                                                                        {
                                                                            return
                                                                                (item != null &&
                                                                                 string.Compare(item.ItemUniqueID,
                                                                                                index.UniqueID, true) ==
                                                                                 0);
                                                                        }
                                                                        return (false);
                                                                    });

                    if (found == null)
                    {
                        var foundObject = new LayoutUserItemDefinition(_layout, index.UniqueID, index.DefaultValue);
                        Add(foundObject);

                        return foundObject;
                    }
                    return (found);
                }
            }

            set
            {
                // Replaces the first entry whose ID matches index.UniqueID ignoring case at the
                // same position, keeping list order, and appends value when none matches.
                lock (_thisLock)
                {
                    bool found = false;
                    int counter = 0;

                    foreach (LayoutUserItemDefinition item in this)
                    {
                        if (item != null && index != null && string.Compare(item.ItemUniqueID, index.UniqueID, true) == 0)
                        {
                            this[counter] = value;

                            found = true;
                            // The break must follow the replacement, since continuing the foreach
                            // after assigning through the list indexer can throw for a changed
                            // collection.
                            break;
                        }

                        counter++;
                    }

                    if (!found)
                    {
                        Add(value);
                    }
                }
            }
        }

        #endregion
        #endregion

        #region events
        #region evtValueChanged

        public event LayoutUserItemDefinitionValueChangedEventHandler ValueChanged;

        #endregion

        #region NotifyValueChanged(item, previousValue)

        /// <summary>
        /// Wraps the item and its value before the change into event args and raises ValueChanged;
        /// this runs outside the lock.
        /// </summary>
        internal void NotifyValueChanged(LayoutUserItemDefinition item, Object previousValue)
        {
            var args = new LayoutUserItemDefinitionValueChangedEventArgs(item, previousValue);
            OnValueChanged(args);
        }

        #endregion
        #endregion

        /// <summary>
        /// Compares IDs lowercased with the invariant culture, so Header and HEADER count as the
        /// same; the first repeat throws a plain Exception naming the ID.
        /// </summary>
        private void CheckForDuplicateLayoutUserItemDefinitions()
        {
            var keys = new List<string>();
            foreach (var itemDef in this)
            {
                if (keys.Contains(itemDef.ItemUniqueID.ToLowerInvariant()))
                     throw new Exception(String.Format("Duplicate layout user item definition with unique ID '{0}'.", itemDef.ItemUniqueID));
                keys.Add(itemDef.ItemUniqueID.ToLowerInvariant());
            }
        }

        #region evtValueChanged(args)

        private void OnValueChanged(LayoutUserItemDefinitionValueChangedEventArgs args)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, args);
            }
        }

        #endregion

        #region fields
        private readonly Layout _layout;
        /// <summary>
        /// Private lock object, so no outside code can take this lock; Monitor locks are
        /// re-entrant, which lets Store call the fill and the fill call the indexer while already
        /// holding it.
        /// </summary>
        private readonly Object _thisLock = new Object();
        #endregion
    }
}
