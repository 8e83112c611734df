/*
 * Represents one stored page container: a row of the Container table that sits in a named area of
 * a page, owns paragraphs, and carries two XML-serialized dictionaries, one of field values and
 * one of dynamic settings. Load fills the fields from a DataRow. Store writes them back through an
 * updater that adds a row when the ID is zero and edits the existing row otherwise, with
 * dependency checks before and after unless the StoreInformation turns them off. Delete removes
 * the container's paragraphs first and then its row. Paragraphs, articles and the parent page are
 * fetched through the project's managers on each access rather than held by the object.
 */
using System;
using System.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.Editing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs;
using System.Xml;
using ZetaAsync;
using Ralvenor.VoyagerLibrary.Common;
using System.Collections.Generic;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers
{
    /// <summary>
    /// Equality uses only the database ID, while ordering uses OrderPosition unless the IDs match,
    /// so sorting and Equals can disagree for different containers that share a position.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("ID = {_id}, order = {OrderPosition}, area = {AreaName}")]
    public sealed class WebContainer
        : WebEntityBase, IUniqueStoreID, IOrderPosition, IComparable, IEquatable<WebContainer>, IComparable<WebContainer>,
        IWebContainer,
        IDynamicDialogPartProvider, ISimpleNameValueStorage, IEditingModeCapable
    {
        private string _areaName;
        private int _id;
        private int _orderPosition;
        private int _pageID;

        /// <summary>
        /// Field values keyed by name, saved to the FieldValues column as a fields/field XML
        /// document with one CDATA value per entry.
        /// </summary>
        private StringObjectDictionary _values = new StringObjectDictionary();
        
        private EditingMode _editingMode;
        private string _previousSelf;

        private string _editingOwnerUnique;

        /// <summary>
        /// Dynamic settings specific for the current container.
        /// </summary>
        public StringStringDictionary DynamicSettings { get; private set; } = new StringStringDictionary();
        /// <summary>
        /// Set only by Load and CopyFrom; the new GUIDs that Store and storeOrderPosition write go
        /// to the row alone, so this field changes only on the next Load.
        /// </summary>
        private string _uniqueStoreID;

        /// <summary>
        /// Übernimmt eine Kopie der übergebenen Container-Einstellungen.
        /// </summary>
        internal void AssignDynamicSettings(StringStringDictionary dynamicSettings)
        {
            DynamicSettings = new StringStringDictionary(dynamicSettings);
        }

        internal void AssignValues(StringObjectDictionary values)
        {
            // Keeps a new dictionary built from values, not the caller's instance.
            _values = new StringObjectDictionary(values);
        }

        /// <summary>
        /// CssClass aus DynamicSettings.
        /// </summary>
        public string CssClass
        {
            get
            {
                // Kept inside DynamicSettings, so it is saved with the DynamicSettings column
                // rather than in a column of its own.
                return DynamicSettings["cssClass"];
            }
            set
            {
                DynamicSettings["cssClass"] = value;
            }
        }

        /// <summary>
        /// InlineCss aus DynamicSettings.
        /// </summary>
        public string InlineCss
        {
            get
            {
                // Also kept in DynamicSettings, under its own key.
                return DynamicSettings["inlineCss"];
            }
            set
            {
                DynamicSettings["inlineCss"] = value;
            }
        }

        /// <summary>
        /// Read-only.
        /// </summary>
        public StringObjectDictionary Values
        {
            get
            {
                // There is no setter, but the dictionary returned here is the one that
                // storeFieldValues serializes, so entries added through it are saved by the next
                // Store.
                applyArtificialDefaultValues();

                return _values;
            }
        }

        /// <summary>
        /// Ruft die Paragraphen dieses Containers ab.
        /// </summary>
        public WebParagraphCollection Paragraphs
        {
            get
            {
                // Queries through the container manager on every access and returns a new
                // collection each time, so edits to it are not kept by the container.
                return WebProject.ContainerManager.GetParagraphsForContainer(this.ID);
            }
        }

        /// <summary>
        /// Die ElternSeite dieses Containers.
        /// </summary>
        public WebPage Page
        {
            get
            {
                // Looked up by _pageID on every access. Setting a null page stores 0, and the
                // PageID setter writes the same field.
                return WebProject.PageManager.GetPageByID(_pageID);
            }
            set
            {
                _pageID = (value == null) ? 0 : value.ID;
            }
        }
        /// <summary>
        /// Die ID der ElternSeite dieses Containers.
        /// </summary>
        public int PageID
        {
            get
            {
                return _pageID;
            }
            set
            {
                _pageID = value;
            }
        }

        /// <summary>
        /// Ctor.
        /// </summary>
        public WebContainer(WebProject webProject)
            : base(webProject)
        { }

        /// <summary>
        /// True, solange dieser Container noch nicht gespeichert wurde.
        /// </summary>
        public override bool IsEmpty
        {
            get
            {
                // The ID is zero after construction or ResetID until Store receives the generated
                // key from the updater.
                return this.ID <= 0;
            }
        }
        /// <summary>
        /// Eindeutige ID (Primary Key in der DB).
        /// </summary>
        public int ID
        {
            get
            {
                return _id;
            }
        }

        /// <summary>
        /// Name des Internen Container-Field-Areas in dem der Container sitzt (z.B. "centerArea").
        /// </summary>
        public string AreaName
        {
            get
            {
                return _areaName;
            }
            set
            {
                _areaName = value;
            }
        }

        /// <summary>
        /// If not EditingMode.Normal, this container is an artificial dynamic one.
        /// </summary>
        public EditingMode EditingMode
        {
            get { return _editingMode; }
            set { _editingMode = value; }
        }

        /// <summary>
        /// Only relevant if EditingMode is something different from normal, show a link to the previous container, if the current container was dynamically injected into this area.
        /// </summary>
        public string PreviousSelf
        {
            get { return _previousSelf; }
            set { _previousSelf = value; }
        }

        /// <summary>
        /// To which paragraph / paragraph column does this container belong to.
        /// </summary>
        public string EditingOwnerUnique
        {
            get { return _editingOwnerUnique; }
            set { _editingOwnerUnique = value; }
        }

        private void applyArtificialDefaultValues()
        {
        }

        /// <summary>
        /// IComparable.CompareTo(object).
        /// </summary>
        public int CompareTo(object obj)
        {
            // A null or a non-container argument becomes null here, which the typed overload
            // answers with -1.
            return this.CompareTo(obj as WebContainer);
        }

        /// <summary>
        /// IComparable&lt;T&gt;.CompareTo().
        /// </summary>
        public int CompareTo(WebContainer other)
        {
            // Returning -1 for null sorts this container before null entries.
            if (other == null)
            {
                return -1;
            }

            // if same "object", return zero
            if (this._id.CompareTo(other._id) == 0)
            {
                return 0;
            }

            // Otherwise only OrderPosition decides, so different containers with the same position
            // compare as 0; Equals compares IDs instead.
            return this._orderPosition.CompareTo(other._orderPosition);
        }

        /// <summary>
        /// IEquatable&lt;T&gt;.Equals().
        /// </summary>
        public bool Equals(WebContainer other)
        {
            // Two unsaved containers, both with ID 0, compare equal.
            return other != null && this._id == other._id;
        }

        /// <summary>
        /// En-bloc update async-order-positions.
        /// </summary>
        public void StoreOrderPosition(OrderPositionStoreInformation information)
        {
            // information.UserValue is cast directly, so it must be a StoreInformation or null;
            // any other type throws InvalidCastException.
            OrderPositionHelper.SafeStoreOrderPosition(information, () =>
            {
                storeOrderPosition((StoreInformation)information.UserValue);
            });
        }

        /// <summary>
        /// Resetet den Entry-ID-Wert (z.B. bei Copy).
        /// </summary>
        public void ResetID()
        {
            // Used together with ResetUnique when cloning, so that Store adds a new row rather
            // than updating the source row.
            _id = 0;
        }

        private void storeOrderPosition(StoreInformation storeInformation)
        {
            // Only an existing row can be updated here, because this path reads updater.Row
            // instead of adding a row when none is found.
            if (this.IsEmpty)
            {
                throw new ZpRuntimeBusinessLogicException("This function should only be called for non-empty objects.");
            }

            // check dependencies
            if (storeInformation == null || storeInformation.MustCheckDependencies)
            {
                WebProject.DependencyManager.CheckDependenciesPosition(this, DependencyCheckMode.BeforeStore, storeInformation);
            }

            // Only UniqueStoreID and OrderPosition are written, so other in-memory changes are not
            // saved by this path.
            using (var updater = WebProject.DataQuerier.CreateUpdater())
            {
                // Store raw data
                updater.Open(new DataCacheInformation("Container"),
                    string.Format(@"SELECT * FROM [Container] WHERE [ID]={0}", this._id));

                var row = updater.Row;

                // Each position write also gets a new GUID in the row.
                row["UniqueStoreID"] = DBHelper.WriteField(System.Guid.NewGuid());
                row["OrderPosition"] = DBHelper.WriteField(this._orderPosition);

                updater.Update();
            }

            if (storeInformation == null || storeInformation.MustCheckDependencies)
            {
                WebProject.DependencyManager.CheckDependenciesPosition(this, DependencyCheckMode.AfterStore, storeInformation);
            }
        }

        /// <summary>
        /// Lädt ein Objekt aus einer DataRow.
        /// </summary>
        public override void Load(DataRow row)
        {
            base.Load(row);

            DBHelper.ReadField(out _id, row["ID"]);
            DBHelper.ReadField(out _uniqueStoreID, row["UniqueStoreID"]);
            DBHelper.ReadField(out _pageID, row["PageID"]);
            // Store writes the enum as its integer value, and that value is read back here.
            _editingMode = DBHelper.ReadFieldEnum<EditingMode>(row["EditingMode"], EnumMode.ValueStrict);
            DBHelper.ReadField(out _previousSelf, row["PreviousSelf"]);
            DBHelper.ReadField(out _editingOwnerUnique, row["EditingOwnerUnique"]);
            DBHelper.ReadField(out _areaName, row["AreaName"]);
            DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);

            string fieldValuesWebXml;

            DBHelper.ReadField(out fieldValuesWebXml, row["FieldValues"]);

            // Replaces _values only when the column holds text; an empty or null column leaves the
            // current dictionary as it was.
            loadFieldValues(fieldValuesWebXml);
            

            string dynamicSettingsWebXml;

            DBHelper.ReadField(out dynamicSettingsWebXml, row["DynamicSettings"]);

            DynamicSettings = LoadDynamicSettings(dynamicSettingsWebXml);
        }


        /// <summary>
        /// Update a (possibly new) DataRow.
        /// </summary>
        protected override void Store(DataRow row, StoreInformation storeInformation)
        {
            base.Store(row, storeInformation);

            // Every full store writes a new GUID into the row.
            row["UniqueStoreID"] = DBHelper.WriteField(System.Guid.NewGuid());

            row["PageID"] = DBHelper.WriteFieldInteger(_pageID);
            // Saved as its integer value, which Load reads back as the enum.
            row["EditingMode"] = DBHelper.WriteFieldInteger((int)_editingMode);
            row["PreviousSelf"] = DBHelper.WriteField(_previousSelf);
            row["EditingOwnerUnique"] = DBHelper.WriteField(_editingOwnerUnique);
            row["PreviousSelf"] = DBHelper.WriteField(_previousSelf);
            row["AreaName"] = DBHelper.WriteField(_areaName);
            row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
            // The same shape that loadFieldValues parses.
            row["FieldValues"] = DBHelper.WriteField(storeFieldValues());

            row["DynamicSettings"] = DBHelper.WriteField(StoreDynamicSettings(DynamicSettings));
        }

        /// <summary>
        /// Update/Insert this Container in/to the Database.
        /// </summary>
        public override void Store(StoreInformation storeInformation)
        {
            // In read-only projects the call does nothing: no exception is thrown and the ID stays
            // as it was.
            if (WebProject.ReadOnlyMode != ReadOnlyMode.ReadOnly)
            {
                base.Store(storeInformation);

                // check dependencies
                if (storeInformation == null || storeInformation.MustCheckDependencies)
                {
                    WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeStore, storeInformation);
                }

                using (var updater = WebProject.DataQuerier.CreateUpdater())
                {
                    // Store raw data
                    updater.Open(new DataCacheInformation("Container"),
                        string.Format(@"SELECT * FROM [Container] WHERE [ID]={0}", this._id));

                    // With ID 0 the query finds no row, so a row is added; Update then writes the
                    // generated key back into _id.
                    var row = updater.CheckGetOrAddNewRow();

                    Store(row, storeInformation);

                    updater.Update(ref this._id, "Container");
                }

                if (storeInformation == null || storeInformation.MustCheckDependencies)
                {
                    WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterStore, storeInformation);
                }
            }
        }

        /// <summary>
        /// Removes the object from the database.
        /// </summary>
        public override void Delete(StoreInformation storeInformation)
        {
            if (WebProject.ReadOnlyMode != ReadOnlyMode.ReadOnly)
            {
                base.Delete(storeInformation);

                // check dependencies
                if (storeInformation == null || storeInformation.MustCheckDependencies)
                {
                    WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete, storeInformation);
                }

                // Paragraphs are deleted before the container row, each with the same
                // StoreInformation, so their own dependency checks run first.
                WebParagraphCollection paragraphs = WebProject.ContainerManager.GetParagraphsForContainer(this.ID);

                if (paragraphs != null)
                {
                    foreach (WebParagraph paragraph in paragraphs)
                    {
                        paragraph.Delete(storeInformation);
                    }
                }

                // The ID is passed as a parameter here, unlike the formatted queries in the store
                // paths.
                WebProject.DataQuerier.ExecuteNonQuery(@"DELETE FROM [Container] WHERE [ID]=@ID",
                    WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", this.ID)),
                    new DataCacheInformation("Container"));

                if (storeInformation == null || storeInformation.MustCheckDependencies)
                {
                    WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterDelete, storeInformation);
                }
            }
        }

        public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
        {
            base.CopyFrom(source, storeInformation);

            // Copying from itself is skipped, and a source that is not a container gets only the
            // base fields copied.
            if (!ReferenceEquals(source, this))
            {
                var container = (source as WebContainer);
                if (container != null)
                {
                    // The ID is copied as well, so a clone must call ResetID before Store or it
                    // will update the source row, as ContainerCloneController does.
                    this._id = container._id;
                    this._uniqueStoreID = container._uniqueStoreID;
                    this._areaName = container._areaName;
                    this._pageID = container._pageID;
                    this._editingMode = container._editingMode;
                    this._previousSelf = container._previousSelf;
                    this._editingOwnerUnique = container._editingOwnerUnique;
                    this._orderPosition = container._orderPosition;

                    // Both dictionaries are rebuilt, so the two containers do not share dictionary
                    // instances.
                    this.DynamicSettings = new StringStringDictionary(container.DynamicSettings);
                    this._values = new StringObjectDictionary(container._values);
                }
            }
        }

        private void loadFieldValues(string values)
        {
            if (!string.IsNullOrEmpty(values))
            {
                // With a null XmlResolver, external resources referenced by the stored text are
                // not fetched while parsing.
                var doc = new XmlDocument { XmlResolver = null };

                doc.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));

                var nodes = doc.SelectNodes("/fields/field");

                if (nodes != null)
                {
                    // A new dictionary replaces the old one, so fields missing from the XML are
                    // dropped rather than merged.
                    _values = new StringObjectDictionary();

                    foreach (XmlNode node in nodes)
                    {
                        if (node.Attributes != null)
                        {
                            // A later field with the same name overwrites an earlier one. A field
                            // without a name attribute throws NullReferenceException, because the
                            // indexer gives null.
                            _values[node.Attributes["name"].Value] = ProducerStringHelper.CheckUnescapeForNestedCDataSection(node.InnerText);
                        }
                    }
                }
            }
        }

        private string storeFieldValues()
        {
            // Builds one field element per entry, with the key in the name attribute and the value
            // converted to a string inside CDATA; loadFieldValues reads the same shape back.
            var doc = XmlHelper.CreateDocument();

            var fieldsNode = doc.CreateElement("fields");

            doc.AppendChild(fieldsNode);

            foreach (string key in _values.Keys)
            {
                // Entries whose key is null or empty are left out of the stored XML and are lost
                // on the next Load.
                if (!string.IsNullOrEmpty(key))
                {
                    var fieldNode = doc.CreateElement("field");

                    fieldNode.SetAttribute("name", key);

                    fieldNode.AppendChild(
                        doc.CreateCDataSection(
                            ProducerStringHelper.CheckEscapeForNestedCDataSection(ConvertHelper.ToString(_values[key]))));

                    fieldsNode.AppendChild(fieldNode);
                }
            }

            return
                doc.OuterXml;
        }

        /// <summary>
        /// Retrieve list of articles in this container.
        /// </summary>
        public List<WebArticle> GetArticles(ArticleActiveMode activeMode)
        {
            // The list comes from the manager in Position-then-ID order.
            return WebProject.ContainerManager.GetArticlesForContainer(ID, activeMode);
        }

        /// <summary>
        /// Retrieve list of paragraphs in this container.
        /// </summary>
        IWebParagraph[] IWebContainer.GetParagraphs(ArticleActiveMode activeMode)
        {
            // Mode All returns every paragraph; any other mode keeps only paragraphs with at least
            // one article in that mode, so Active drops paragraphs whose articles are all
            // inactive.
            if (activeMode == ArticleActiveMode.All)
            {
                return WebProject.ContainerManager.GetParagraphsForContainer(this.ID).Cast<IWebParagraph>().ToArray();

            }

            return WebProject.ContainerManager.GetParagraphsForContainer(this.ID).Where(p => p.GetArticles(activeMode).Any()).Cast<IWebParagraph>().ToArray();
        }

        /// <summary>
        /// Order-position, to sort id-objects by position.
        /// </summary>
        public int OrderPosition
        {
            get
            {
                return _orderPosition;
            }
            set
            {
                _orderPosition = value;
            }
        }

        /// <summary>
        /// A server-side-unique id for this object.
        /// </summary>
        public string UniqueStoreID
        {
            get { return _uniqueStoreID; }
        }

        IArticleStyleLike IDynamicDialogPartProvider.ArticleStyle
        {
            // Resolved on every access from the page template's info for this container's area.
            get { return PageTemplateFileManager.GetPageTemplateInfo(this.Page).GetAreaInfo(this.AreaName).ContainerStyle; }
        }

        /// <summary>
        /// A container has no article of its own.
        /// </summary>
        WebArticle IDynamicDialogPartProvider.Article { get { return null; } }

        bool IDynamicDialogPartProvider.IsNew
        {
            // Checks only for exactly zero, whereas IsEmpty also treats negative IDs as unsaved.
            get { return this.ID == 0; }
        }

        int IWebContainer.DatabaseID
        {
            get { return this.ID; }
        }

        int IWebContainer.OrderPosition
        {
            get { return this.OrderPosition; }
        }
    }
}
