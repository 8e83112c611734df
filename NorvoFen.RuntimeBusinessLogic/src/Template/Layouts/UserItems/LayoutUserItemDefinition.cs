using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Configuration;
using System;
using System.Xml;
using System.Globalization;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Template.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Import;


namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.UserItems
{
    #region LayoutUserItemDefinition

    /// <summary>
    /// Represents a layout user item definition.
    /// </summary>
    [DebuggerDisplay("Item unique ID = {ItemUniqueID}")]
    public class LayoutUserItemDefinition
    {
        /// <summary>
        /// Gets the unique ID of the layout user item definition.
        /// </summary>
        public string ItemUniqueID { get; private set; }

        /// <summary>
        /// Gets or sets the value of the layout user item definition.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Gets or sets a value indicating wheater the user has manually
        /// modified the value or not.
        /// </summary>
        public bool ManuallyModified { get; set; }


        /// <summary>
        /// Creates an instance of the LayoutUserItemDefinition class.
        /// </summary>
        /// <param name="itemUniqueID">The unique ID of the item.</param>
        /// <param name="value">The value of the item.</param>
        /// <param name="manuallyModified">Indicates wheater the value has
        /// already been re-defined or not.</param>
        public LayoutUserItemDefinition(string itemUniqueID, object value,
            bool manuallyModified)
        {
            // The ID is fixed once the object is created. Value and ManuallyModified can change
            // afterwards.
            ItemUniqueID = itemUniqueID;
            ManuallyModified = manuallyModified;
            Value = value;
        }
    }

    #region LayoutUserItemDefinitionCollection

    /// <summary>
    /// Represents a layout user item definition collection.
    /// </summary>
    public class LayoutUserItemDefinitionCollection : List<LayoutUserItemDefinition>
    {
        /// <summary>
        /// Serializes access through this collection's own members only. Methods inherited from
        /// List bypass the lock.
        /// </summary>
        private readonly object _thisLock = new object();

        /// <summary>
        /// Represents the layout owning the user item definitions.
        /// </summary>
        private readonly Layout _layout;


        /// <summary>
        /// Gets a <see cref="LayoutUserItemDefinition"/> instance having
        /// the specified item option.
        /// </summary>
        /// <param name="index">The item option to look up.</param>
        /// <returns>A <see cref="LayoutUserItemDefinition"/> instance.</returns>
        public LayoutUserItemDefinition this[LayoutConfigurationItem index]
        {
            // Gets or adds. A missing item is created with the item's default value, marked not
            // modified, and stored, so even a read grows the list. A null index throws when a new
            // item is created.
            get
            {
                lock (_thisLock)
                {
                    LayoutUserItemDefinition definition = Find(
                        delegate(LayoutUserItemDefinition item)
                        {
                            // IDs are matched ignoring case, which agrees with the duplicate check
                            // below.
                            return index != null && item != null &&
                                string.Compare(item.ItemUniqueID, index.UniqueID,
                                StringComparison.OrdinalIgnoreCase) == 0;
                        });

                    if (definition == null)
                    {
                        definition = new LayoutUserItemDefinition(index.UniqueID, 
                            index.DefaultValue, false);

                        Add(definition);
                    }

                    return definition;
                }
            }
        }


        /// <summary>
        /// Creates an instance of the LayoutUserItemDefinitionCollection class.
        /// </summary>
        /// <param name="layout">The layout owning the user item
        /// definitions.</param>
        public LayoutUserItemDefinitionCollection(Layout layout)
        {
            _layout = layout;

            // Loads from the project's XML immediately, so the layout's TemplateProject must
            // already be usable when this runs.
            load();
        }


        /// <summary>
        /// Rebuilds the list from the project's "Layout" text templates. With no project, the list
        /// stays empty.
        /// </summary>
        private void load()
        {
            lock (_thisLock)
            {
                // Clear
                Clear();

                // Has project?
                if (_layout.TemplateProject != null)
                {
                    // Load all layout user item definitions
                    IEnumerable<TextTemplate> textTemplates =
                        _layout.TemplateProject.TextTemplateManager.GetTextTemplatesByType(
                        "Layout");

                    foreach (TextTemplate textTemplate in textTemplates)
                    {
                        LayoutUserItemDefinition definition =
                            new LayoutUserItemDefinition(textTemplate.ReferenceUniqueID,
                            textTemplate.Value, textTemplate.ManuallyModified);

                        Add(definition);
                    }
                }
            }
        }

        /// <summary>
        /// Stores all layout user item definitions.
        /// </summary>
        public void Store()
        {
            // Order matters here. Defaults are filled first and duplicates checked first, so a
            // duplicate throws before the XML is touched.
            lock (_thisLock)
            {
                // Fill with missing default values
                fillMissingUserItemDefinitionsWithDefaultValues();

                XmlDocument document = _layout.TemplateProject.TemplateXmlDocument;

                // Delete all existing ones
                XmlNodeList layoutTextTemplateNodes = document.SelectNodes(
                    "template/texts/text[@type='Layout']");

                // Removes every stored Layout text before rewriting them, so entries that are no
                // longer in the list disappear from the file.
                if (layoutTextTemplateNodes != null)
                {
                    foreach (XmlNode layoutTextTemplateNode in
                        layoutTextTemplateNodes.Cast<XmlNode>().ToList())
                    {
                        XmlNode layoutTextTemplateParentNode = layoutTextTemplateNode.ParentNode;
                        if (layoutTextTemplateParentNode != null)
                        {
                            layoutTextTemplateParentNode.RemoveChild(layoutTextTemplateNode);
                        }
                    }
                }

                // Select texts root node
                XmlNode textsRootNode = document.SelectSingleNode("template/texts");
                // If there is no texts node, the old entries are still removed but nothing is
                // written back.
                if (textsRootNode != null)
                {
                    // Insert all user item definitions
                    foreach (LayoutUserItemDefinition userItemDefinition in this)
                    {
                        XmlElement textNode = document.CreateElement("text");
                        textsRootNode.AppendChild(textNode);

                        // Create attributes
                        XmlAttribute attribute = document.CreateAttribute("name");
                        attribute.InnerText = userItemDefinition.ItemUniqueID;
                        textNode.Attributes.Append(attribute);

                        attribute = document.CreateAttribute("type");
                        attribute.InnerText = "Layout";
                        textNode.Attributes.Append(attribute);

                        attribute = document.CreateAttribute("manuallyModified");
                        // The invariant culture gives "True" or "False" regardless of the user's
                        // locale.
                        attribute.InnerText = userItemDefinition.ManuallyModified.
                            ToString(CultureInfo.InvariantCulture);
                        textNode.Attributes.Append(attribute);

                        // Create text value node
                        XmlElement textValue = document.CreateElement("value");
                        // A null value is stored as an empty string, so it reads back as "" rather
                        // than null.
                        XmlCDataSection textValueCData = document.CreateCDataSection(
                            userItemDefinition.Value == null ? 
                            string.Empty : userItemDefinition.Value.ToString());

                        textValue.AppendChild(textValueCData);
                        textNode.AppendChild(textValue);

                        // Create reference unique id node
                        XmlElement referenceUniqueId = document.CreateElement(
                            "referenceuniqueid");
                        XmlCDataSection referenceUniqueIdCData =
                            document.CreateCDataSection(userItemDefinition.ItemUniqueID);

                        referenceUniqueId.AppendChild(referenceUniqueIdCData);
                        textNode.AppendChild(referenceUniqueId);
                    }
                }

                // Store content
                _layout.TemplateProject.Store();
            }
        }

        /// <summary>
        /// Fills all missing user item definitions that are not already set with
        /// default values.
        /// </summary>
        private void fillMissingUserItemDefinitionsWithDefaultValues()
        {
            lock (_thisLock)
            {
                foreach (LayoutConfigurationItem configItem in
                    _layout.Configuration.GetAllItems(LayoutElementVisibility.All, false))
                {
                    // Only the indexer's side effect is wanted here: it adds any item that is
                    // missing, with its default value.
                    LayoutUserItemDefinition definition = this[configItem];
                }

                // Check for duplicates
                CheckForDuplicateLayoutUserItemDefinitions();
            }
        }

        /// <summary>
        /// Fills all user item definitions with default values (deletes all existing ones,
        /// too.
        /// </summary>
        public void FillAllUserItemDefinitionsWithDefaultValues()
        {
            // Drops all user values, including manually modified ones, then rebuilds the list from
            // the configuration defaults.
            lock (_thisLock)
            {
                // Clear existing ones
                Clear();

                fillMissingUserItemDefinitionsWithDefaultValues();
            }
        }

        /// <summary>
        /// Checks for duplicate layout user item definitions. Raises an exception
        /// if duplicates are found.
        /// </summary>
        private void CheckForDuplicateLayoutUserItemDefinitions()
        {
            // Compares lowercased IDs. Example: "Color" and "color" count as duplicates. A null ID
            // throws a NullReferenceException.
            List<string> uniqueIds = new List<string>();

            foreach (LayoutUserItemDefinition layoutUserItemDefinition in this)
            {
                if (uniqueIds.Contains(layoutUserItemDefinition.ItemUniqueID.ToLowerInvariant()))
                {
                    // Duplicate item found!
                    throw new Exception(string.Format(
                        WebProjectImportResources.
                        LayoutUserItemDefinitionCollection_CheckForDuplicateLayoutUserItemDefinitions_Duplicate_layout_user_item_definition_with_unique_ID___0___,
                        layoutUserItemDefinition.ItemUniqueID));
                }

                uniqueIds.Add(layoutUserItemDefinition.ItemUniqueID.ToLowerInvariant());
            }
        }

        #region Events

        public event LayoutUserItemDefinitionValueChangedEventHandler ValueChanged;

        /// <summary>
        /// Raises ValueChanged with empty arguments. Handlers get no detail about which item
        /// changed.
        /// </summary>
        public void NotifyValueChanged()
        {
            LayoutUserItemDefinitionValueChangedEventArgs args = new
                    LayoutUserItemDefinitionValueChangedEventArgs();

            OnValueChanged(args);
        }

        #endregion

        private void OnValueChanged(LayoutUserItemDefinitionValueChangedEventArgs args)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, args);
            }
        }
    }

    public class LayoutUserItemDefinitionValueChangedEventArgs : EventArgs
    {
    }

    #endregion

    #endregion
}
