/*
 * Keeps one user value per layout configuration item, stored in the owning template project's XML
 * as text templates of type "Layout". The constructor loads them from the project's
 * TextTemplateManager. The indexer returns the definition for an item, adding one with the item's
 * default value when none exists. Store fills in missing definitions and rejects duplicate IDs. It
 * then replaces every Layout text node with one node per definition and saves the whole template
 * project. Members take _thisLock, which is reentrant, so Store can call the other locked methods
 * on the same thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts
{
    using Ralvenor.EnterpriseLibrary.Common;
    using Entities;

    public class LayoutUserItemDefinitionCollection : List<LayoutUserItemDefinition>
    {
        private readonly Layout _layout;

        #region Lock object

        /// <summary>
        /// Per-collection lock; calls made directly to the inherited List methods do not take it.
        /// </summary>
        private readonly Object _thisLock = new Object();

        #endregion

        public LayoutUserItemDefinitionCollection(Layout layout)
        {
            _layout = layout;
            Load();
        }

        private void Load()
        {
            lock (_thisLock)
            {
                // Cleared first, and without a template project the collection stays empty.
                Clear();

                if (_layout.TemplateProject == null)
                    return;

                var textTemplates = _layout.TemplateProject.TextTemplateManager
                    .GetTextTemplatesByType("Layout");

                foreach (var textTemplate in textTemplates)
                {
                    var itemDefinition = new LayoutUserItemDefinition(textTemplate.ReferenceUniqueID, textTemplate.Value);
                    Add(itemDefinition);
                }
            }
        }

        public void Store()
        {
            lock (_thisLock)
            {
                FillMissingUserItemDefinitionsWithDefaultValues();

                XmlDocument document = _layout.TemplateProject.TemplateXmlDocument;

                XmlNodeList nodes = document.SelectNodes(
                    "template/texts/text[@type='Layout']");

                if (nodes != null)
                    foreach (XmlNode node in nodes.Cast<XmlNode>().ToList())
                    {
                        XmlNode parent = node.ParentNode;

                        if (parent == null)
                            continue;

                        parent.RemoveChild(node);
                    }

                // Without a template/texts element, the old Layout nodes are still removed but no
                // new ones are written.
                var parentNode = document.SelectSingleNode("template/texts");

                if (parentNode != null)
                    foreach (var userItemDefinition in this)
                    {
                        var newTextNode = document.CreateElement("text");
                        parentNode.AppendChild(newTextNode);

                        XmlAttribute newAttribute = document.CreateAttribute("name");
                        newAttribute.InnerText = userItemDefinition.ItemUniqueID;
                        newTextNode.Attributes.Append(newAttribute);

                        newAttribute = document.CreateAttribute("type");
                        newAttribute.InnerText = "Layout";
                        newTextNode.Attributes.Append(newAttribute);

                        XmlElement newElement = document.CreateElement("value");
                        // A null value is stored as an empty CDATA section; other values are
                        // stored through ToString.
                        XmlCDataSection newCDataSection = document.CreateCDataSection(userItemDefinition.Value == null ? string.Empty : userItemDefinition.Value.ToString());
                        newElement.AppendChild(newCDataSection);
                        newTextNode.AppendChild(newElement);

                        newElement = document.CreateElement("referenceuniqueid");
                        newCDataSection = document.CreateCDataSection(userItemDefinition.ItemUniqueID);
                        newElement.AppendChild(newCDataSection);
                        newTextNode.AppendChild(newElement);
                    }

                // Saving the project also writes its settings into the document and rewrites the
                // whole XML file.
                _layout.TemplateProject.Store();
            }
        }

        private void FillMissingUserItemDefinitionsWithDefaultValues()
        {
            lock (_thisLock)
            {
                // Reading through the indexer adds a default definition for each configuration
                // item that lacks one; the returned value itself is not used.
                foreach (var configurationItem in _layout.Configuration.AllItems)
                {
                    var userItemDefinition = this[configurationItem];
                }

                CheckForDuplicateLayoutUserItemDefinitions();
            }
        }

        private Layout Layout
        {
            get { return _layout; }
        }

        /// <summary>
        /// Matches on the item's UniqueID ignoring case, and adds a new definition from the item's
        /// UniqueID and DefaultValue when none matches. The index must not be null, since its
        /// UniqueID is read when no match is found.
        /// </summary>
        public LayoutUserItemDefinition this[LayoutConfigurationItem index]
        {
            get
            {
                lock (_thisLock)
                {
                    var userItemDefinition = Find(item => index != null &&
                        item != null && string.Compare(item.ItemUniqueID, index.UniqueID, true) == 0);

                    if (userItemDefinition == null)
                    {
                        userItemDefinition = new LayoutUserItemDefinition(index.UniqueID, index.DefaultValue);
                        Add(userItemDefinition);

                        return userItemDefinition;
                    }

                    return userItemDefinition;
                }
            }
        }

        #region ValueChanged

        public event LayoutUserItemDefinitionValueChangedEventHandler ValueChanged;

        /// <summary>
        /// Raises ValueChanged with empty arguments.
        /// </summary>
        internal void NotifyValueChanged()
        {
            var args = new LayoutUserItemDefinitionValueChangedEventArgs();
            OnValueChanged(args);
        }

        #endregion

        /// <summary>
        /// IDs are compared in lower case, so "Color" and "color" count as duplicates and cause an
        /// exception.
        /// </summary>
        private void CheckForDuplicateLayoutUserItemDefinitions()
        {
            List<string> list = new List<string>();

            foreach (var userItemDefinition in this)
            {
                if (list.Contains(userItemDefinition.ItemUniqueID.ToLowerInvariant()))
                {
                    throw new Exception(string.Format(
                        "Duplicate layout user item definition with unique ID '{0}'.",
                        userItemDefinition.ItemUniqueID));
                }

                list.Add(userItemDefinition.ItemUniqueID.ToLowerInvariant());
            }
        }

        private void OnValueChanged(LayoutUserItemDefinitionValueChangedEventArgs args)
        {
            // Handlers are invoked only when at least one is attached.
            if (ValueChanged != null)
                ValueChanged(this, args);
        }
    }
}
