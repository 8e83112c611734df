/*
 * Base class for template entities that belong to a TemplateProject. The generic helpers create
 * entities through the parameterless constructor, set the owning project directly and then load
 * each row. They drop entities whose IsEmpty is true. LoadValues and StoreValues convert an
 * entity's values to and from an XML document whose top element is "root", through node-based
 * overloads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using Zeta.EnterpriseLibrary.Common;
using NorvoFen.RuntimeBase.Code.Model;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.Entities
{
    public abstract class TemplateEntityBase : DBObjectBase
    {
        private TemplateProject _templateProject;

        #region Construction

        public TemplateEntityBase(TemplateProject templateProject)
        {
            _templateProject = templateProject;
        }

        /// <summary>
        /// Leaves the project null. This constructor exists for the new() constraint in the static
        /// helpers, which set the project right after construction.
        /// </summary>
        public TemplateEntityBase()
        {
        }

        #endregion

        #region Cross operations

        public TemplateProject TemplateProject
        {
            get { return _templateProject; }
        }

        #endregion

        #region Static Helpers

        public static T[] LoadArrayFromTable<T>(TemplateProject templateProject, DataTable table) where T : TemplateEntityBase, new()
        {
            // A null table, a table with no rows, or a table whose rows all load as empty returns
            // null, not an empty array, so callers must check for null.
            if (table == null || table.Rows.Count <= 0)
            {
                return null;
            }
            var list = new List<T>();
            foreach (DataRow row in table.Rows)
            {
                var item = new T();
                // The project is assigned before Load so that the entity already has its project
                // while it loads.
                item._templateProject = templateProject;
                item.Load(row);
                if (item.IsEmpty == false)
                {
                    list.Add(item);
                }
            }
            if (list.Count <= 0)
            {
                return null;
            }
            return list.ToArray();
        }

        public static T LoadObjectFromRow<T>(TemplateProject templateProject, DataRow row) where T : TemplateEntityBase, new()
        {
            if (row == null)
            {
                return default(T);
            }
            var item = new T();
            item._templateProject = templateProject;
            item.Load(row);
            if (item.IsEmpty)
            {
                return default(T);
            }
            return item;
        }

        protected void LoadValues(string values)
        {
            if (string.IsNullOrEmpty(values) == false)
            {
                var document = new XmlDocument();
                // Characters that are invalid in XML are removed before parsing. Input without a
                // /root element is ignored.
                document.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));
                XmlNode rootNode = document.SelectSingleNode("/root");
                if (rootNode != null)
                {
                    LoadValues(rootNode);
                }
            }
        }

        protected string StoreValues()
        {
            XmlDocument document = XmlHelper.CreateDocument();
            var rootElement = document.CreateElement("root");
            document.AppendChild(rootElement);
            StoreValues(rootElement);
            // The output is always wrapped in a single root element, which LoadValues looks for
            // through /root.
            return document.OuterXml;
        }

        #endregion

        public abstract string UniqueKey { get; }
    }
}
