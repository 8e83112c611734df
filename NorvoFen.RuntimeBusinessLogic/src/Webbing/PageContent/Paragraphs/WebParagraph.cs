/*
 * Represents one row of the Paragraph table, which belongs to a page and a container and owns
 * columns. Load fills the fields from a DataRow. Store writes all of them back through an updater,
 * while StoreOrderPosition writes only the position; both wrap the write in dependency checks.
 * Page, container and columns are not held as objects but resolved by ID through the project's
 * managers on each access. Column count and widths are filled into Values whenever it is read, and
 * Values is persisted as XML.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using ZetaAsync;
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
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs
{
    /// <summary>
    /// WebParagraph
    /// </summary>
    [ComVisible(true)]
    [DebuggerDisplay("ID = {_id}, order = {OrderPosition}, area = {AreaName}")]
    public sealed class WebParagraph : WebEntityBase, IUniqueStoreID, IOrderPosition, IComparable, IEquatable<WebParagraph>, IComparable<WebParagraph>, IWebParagraph, IDynamicDialogPartProvider, ISimpleNameValueStorage, IEditingModeCapable
    {
        #region Privates

        /// <summary>
        /// Free-form field values. They are persisted as a fields XML document in the FieldValues
        /// column, and each value is written through ConvertHelper.ToString.
        /// </summary>
        private StringObjectDictionary _values = new StringObjectDictionary();
        private string _areaName;
        private int _id;
        private int _orderPosition;
        private int _pageID;
        private int _containerID;
        private EditingMode _editingMode;
        private string _previousSelf;
        private string _editingOwnerUnique;
        /// <summary>
        /// Set only by Load and CopyFrom. Store writes a new Guid to the row but leaves this field
        /// at its loaded value.
        /// </summary>
        private string _uniqueStoreID;

        #endregion

        #region Constructor

        /// <summary>
        /// Erzeugt ein neues Objekt.
        /// </summary>
        /// <param name="webProject">WebProject</param>
        public WebParagraph(WebProject webProject)
            : base(webProject)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Die DynamicSettings
        /// </summary>
        public StringStringDictionary DynamicSettings { get; private set; } = new StringStringDictionary();

        /// <summary>
        /// Ermittelt bzw. bestimmt das Objekt Values.
        /// </summary>
        public StringObjectDictionary Values
        {
            get
            {
                // Every read rewrites the column defaults into _values, so even a read queries the
                // columns and may change the dictionary.
                applyArtificialDefaultValues();

                return _values;
            }
        }

        /// <summary>
        /// Sets column-count from the current columns and fills an unset width and unit for each
        /// column 1..count. With 3 columns and no stored widths, column-width-1 to column-width-3
        /// become 100/3, about 33.33, and each unit becomes %. Widths already set are kept, and
        /// keys for columns above the count are left as they are.
        /// </summary>
        private void applyArtificialDefaultValues()
        {
            int columnCountValue = Columns.Count;
            _values["column-count"] = columnCountValue;

            for (int index = 1; index <= columnCountValue; index++)
            {
                string widthName = string.Format("column-width-{0}", index);
                string widthUnitName = string.Format("column-width-unit-{0}", index);
                double width = ConvertHelper.ToDouble(_values[widthName], CultureInfo.InvariantCulture);
                string widthUnit = ConvertHelper.ToString(_values[widthUnitName]);

                // Any width within 0.001 of zero counts as unset, so a stored 0 gets the even
                // share.
                if (Math.Abs(width - 0) < 0.001)
                {
                    _values[widthName] = 100.0 / columnCountValue;
                }

                if (string.IsNullOrEmpty(widthUnit))
                {
                    _values[widthUnitName] = "%";
                }
            }
        }

        /// <summary>
        /// Ermittelt, ob das Objekt leer ist.
        /// </summary>
        public override bool IsEmpty => ID <= 0;

        /// <summary>
        /// Ermittelt bzw. bestimmt das Objekt Columns.
        /// </summary>
        public WebParagraphColumnCollection Columns => WebProject.ParagraphColumnManager.GetParagraphColumns(ID);

        /// <summary>
        /// Ermittelt bzw. bestimmt die Seite in der die Paragraph liegt.
        /// </summary>
        public WebPage Page
        {
            get => WebProject.PageManager.GetPageByID(_pageID);
            // Assigning null stores page ID 0.
            set => _pageID = value?.ID ?? 0;
        }

        /// <summary>
        /// Ermittelt bzw. bestimmt den Container in dem die Paragraph liegt.
        /// </summary>
        public WebContainer Container
        {
            // Resolved through the container manager on every read; assigning null stores
            // container ID 0.
            get => WebProject.ContainerManager.GetContainerByID(_containerID);
            set => _containerID = value?.ID ?? 0;
        }

        /// <summary>
        /// Ermittelt den PageID-Wert.
        /// </summary>
        public int PageID { get => _pageID; set => _pageID = value; }

        /// <summary>
        /// Ermittelt den ContainerID-Wert.
        /// </summary>
        public int ContainerID { get => _containerID; set => _containerID = value; }

        public EditingMode EditingMode { get => _editingMode; set => _editingMode = value; }
        public string PreviousSelf { get => _previousSelf; set => _previousSelf = value; }
        public string EditingOwnerUnique { get => _editingOwnerUnique; set => _editingOwnerUnique = value; }

        /// <summary>
        /// Ermittelt bzw. bestimmt den ID-Wert.
        /// </summary>
        public int ID => _id;

        /// <summary>
        /// Ermittelt bzw. bestimmt den AreaName-Wert.
        /// </summary>
        public string AreaName { get => _areaName; set => _areaName = value; }

        /// <summary>
        /// Ermittelt bzw. bestimmt den CssClass-Wert.
        /// </summary>
        public string CssClass
        {
            // Kept in DynamicSettings under cssClass, so it is persisted with the dynamic settings
            // rather than in a column of its own.
            get => DynamicSettings["cssClass"];
            set => DynamicSettings["cssClass"] = value;
        }

        /// <summary>
        /// Ermittelt bzw. bestimmt den InlineCss-Wert.
        /// </summary>
        public string InlineCss
        {
            // Stored under inlineCss in DynamicSettings, next to CssClass.
            get => DynamicSettings["inlineCss"];
            set => DynamicSettings["inlineCss"] = value;
        }

        #endregion

        #region Public functions

        #region IComparable

        /// <summary>
        /// Führt einen Vergleich mit dem WebParagraph aus.
        /// </summary>
        /// <param name="obj">WebParagraph</param>
        /// <returns>Vergleichsergebnis</returns>
        public int CompareTo(object obj)
        {
            // An argument that is not a WebParagraph becomes null through the as cast and
            // therefore compares as -1.
            return CompareTo(obj as WebParagraph);
        }

        #endregion

        #endregion

        #region IEquatable<WebParagraph>

        /// <summary>
        /// Prüft, ob die beiden Objekte gleich sind.
        /// </summary>
        /// <param name="other">das andere Objekt.</param>
        /// <returns>Gleichheit.</returns>
        public bool Equals(WebParagraph other)
        {
            // Equality is defined by CompareTo, so any pair that compares as 0 counts as equal.
            return CompareTo(other) == 0;
        }

        #endregion

        #region IComparable<WebParagraph>

        /// <summary>
        /// Führt einen Vergleich mit dem WebParagraph aus.
        /// </summary>
        /// <param name="other">WebParagraph</param>
        /// <returns>Vergleichsergebnis</returns>
        public int CompareTo(WebParagraph other)
        {
            if (other == null)
            {
                return -1;
            }

            // The same ID gives 0 whatever the positions are. Otherwise the order position
            // decides; positions 2 and 5 give -1.
            if (_id.CompareTo(other._id) == 0)
            {
                return 0;
            }

            return _orderPosition.CompareTo(other._orderPosition);
        }

        #endregion

        #region IOrderPosition

        /// <summary>
        /// Speichert die Positions-Information.
        /// </summary>
        /// <param name="information">Positions-Informationsobjekt.</param>
        public void StoreOrderPosition(OrderPositionStoreInformation information)
        {
            // UserValue must be null or a StoreInformation, since the cast throws for any other
            // type. Null makes storeOrderPosition run both dependency checks.
            OrderPositionHelper.SafeStoreOrderPosition(information, () =>
                                                                    {
                                                                        StoreInformation storeInformation = (StoreInformation)information.UserValue;
                                                                        storeOrderPosition(storeInformation);
                                                                    });
        }

        /// <summary>
        /// Ermittelt die Positions-Eigenschaft.
        /// </summary>
        public int OrderPosition { get => _orderPosition; set => _orderPosition = value; }

        #endregion

        #region IUniqueStoreID

        /// <summary>
        /// Die UniqueStoreID
        /// </summary>
        public string UniqueStoreID => _uniqueStoreID;

        #endregion

        #region IWebParagraph

        int IWebParagraph.DatabaseID => ID;

        /// <summary>
        /// Unlike Columns, this honours activeMode when asking the manager for the columns.
        /// </summary>
        IWebParagraphColumn[] IWebParagraph.GetColumns(ArticleActiveMode activeMode)
        {
            List<IWebParagraphColumn> result = new List<IWebParagraphColumn>();
            result.AddRange(WebProject.ParagraphColumnManager.GetParagraphColumns(ID, activeMode).ToArray());
            return result.ToArray();
        }

        #endregion

        /// <summary>
        /// Makes IsEmpty true, so StoreOrderPosition then throws and Store selects by ID 0. After
        /// Clone, which copies the ID, this stops the copy from addressing the source's row.
        /// </summary>
        public void ResetID()
        {
            _id = 0;
        }

        /// <summary>
        /// Writes only OrderPosition and a fresh UniqueStoreID to the existing row. The
        /// position-specific dependency checks run before and after unless storeInformation turns
        /// them off.
        /// </summary>
        private void storeOrderPosition(StoreInformation storeInformation)
        {
            // A paragraph without a database ID has no row to update, so this path refuses it
            // instead of adding one.
            if (IsEmpty)
            {
                throw new ZpRuntimeBusinessLogicException("This function should only be called for non-empty objects.");
            }

            if (storeInformation == null || storeInformation.MustCheckDependencies)
            {
                WebProject.DependencyManager.CheckDependenciesPosition(this, DependencyCheckMode.BeforeStore, storeInformation);
            }

            using (var updater = WebProject.DataQuerier.CreateUpdater())
            {
                updater.Open(new DataCacheInformation("Paragraph"), string.Format("SELECT * FROM [Paragraph] WHERE [ID]={0}", _id));
                DataRow row = updater.Row;
                // A new Guid is written on each position change, as in a full Store.
                row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
                row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
                updater.Update(IdentityControl.WhenFirstTime);
            }

            if (storeInformation == null || storeInformation.MustCheckDependencies)
            {
                WebProject.DependencyManager.CheckDependenciesPosition(this, DependencyCheckMode.AfterStore, storeInformation);
            }
        }

        /// <summary>
        /// Ermittelt die Artikel in dieser Paragraph.
        /// </summary>
        /// <param name="activeMode">Soll der Artikel aktiv sein?</param>
        /// <returns>Artikel-Liste.</returns>
        public List<WebArticle> GetArticles(ArticleActiveMode activeMode)
        {
            // The manager selects articles by ParagraphID across every column, ordered by Position
            // and then ID. Active mode keeps only active articles.
            return WebProject.ParagraphManager.GetArticlesForParagraph(ID, activeMode);
        }

        /// <summary>
        /// Lädt die Objektdaten aus einem <see cref="DataRow"/> Objekt.
        /// </summary>
        /// <param name="row"><see cref="DataRow"/> Objekt, aus welchem die Objektdaten geladen werden.</param>
        public override void Load(DataRow row)
        {
            base.Load(row);
            DBHelper.ReadField(out _id, row["ID"]);
            DBHelper.ReadField(out _uniqueStoreID, row["UniqueStoreID"]);
            DBHelper.ReadField(out _pageID, row["PageID"]);
            DBHelper.ReadField(out _containerID, row["ContainerID"]);
            // EditingMode is read as an integer, matching how Store writes it.
            _editingMode = DBHelper.ReadFieldEnum<EditingMode>(row["EditingMode"], EnumMode.EnumByValue);
            DBHelper.ReadField(out _previousSelf, row["PreviousSelf"]);
            DBHelper.ReadField(out _editingOwnerUnique, row["EditingOwnerUnique"]);
            DBHelper.ReadField(out _areaName, row["AreaName"]);
            DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
            string fieldValues;
            DBHelper.ReadField(out fieldValues, row["FieldValues"]);
            // An empty FieldValues keeps the existing _values; DynamicSettings below is replaced
            // in every case.
            loadFieldValues(fieldValues);
            string content;
            DBHelper.ReadField(out content, row["DynamicSettings"]);
            DynamicSettings = LoadDynamicSettings(content);
        }

        /// <summary>
        /// Speichert die Objektdaten in ein <see cref="DataRow"/> Objekt.
        /// </summary>
        /// <param name="row">
        /// <see cref="DataRow"/> Objekt, wohin die Objektdaten gespeichert werden.
        /// </param>
        protected override void Store(DataRow row, StoreInformation storeInformation)
        {
            // Each call writes a new Guid to UniqueStoreID. FieldValues comes from _values
            // directly, so the column defaults from Values are persisted only if Values was read
            // beforehand.
            base.Store(row, storeInformation);
            row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
            row["PageID"] = DBHelper.WriteFieldInteger(_pageID);
            row["ContainerID"] = DBHelper.WriteFieldInteger(_containerID);
            row["EditingMode"] = DBHelper.WriteFieldInteger((int)_editingMode);
            row["PreviousSelf"] = DBHelper.WriteField(_previousSelf);
            row["EditingOwnerUnique"] = DBHelper.WriteField(_editingOwnerUnique);
            row["PreviousSelf"] = DBHelper.WriteField(_previousSelf);
            row["AreaName"] = DBHelper.WriteField(_areaName);
            row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
            row["FieldValues"] = DBHelper.WriteField(storeFieldValues());
            row["DynamicSettings"] = DBHelper.WriteField(StoreDynamicSettings(DynamicSettings));
        }

        /// <summary>
        /// Speichert das Objekt ab.
        /// </summary>
        /// <param name="storeInformation">Optionen für das Speichern des Artikels.</param>
        public override void Store(StoreInformation storeInformation)
        {
            // In any other read-only mode the call returns without storing anything or running
            // dependency checks.
            if (WebProject.ReadOnlyMode == ReadOnlyMode.Writable)
            {
                base.Store(storeInformation);

                // The checks run when storeInformation is null and are skipped only when
                // MustCheckDependencies is false.
                if (storeInformation == null || storeInformation.MustCheckDependencies)
                {
                    WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeStore, storeInformation);
                }

                using (var updater = WebProject.DataQuerier.CreateUpdater())
                {
                    updater.Open(new DataCacheInformation("Paragraph"), string.Format("SELECT * FROM [Paragraph] WHERE [ID]={0}", _id));
                    DataRow row = updater.CheckGetOrAddNewRow();
                    Store(row, storeInformation);
                    // _id is passed by reference so the updater can write back the row's ID.
                    // WebParagraphHelper reads ID right after Store.
                    updater.Update(ref _id, "Paragraph");
                }

                if (storeInformation == null || storeInformation.MustCheckDependencies)
                {
                    WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterStore, storeInformation);
                }
            }
        }

        /// <summary>
        /// Löscht das Objekt.
        /// </summary>
        public override void Delete(StoreInformation storeInformation)
        {
            if (WebProject.ReadOnlyMode == ReadOnlyMode.Writable)
            {
                base.Delete(storeInformation);

                if (storeInformation == null || storeInformation.MustCheckDependencies)
                {
                    WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete, storeInformation);
                }

                // The columns are deleted before the paragraph row, each with the same
                // storeInformation, so their own deletion logic runs first.
                WebParagraphColumnCollection parasOfColumn = WebProject.ParagraphColumnManager.GetParagraphColumns(ID);
                if (parasOfColumn != null)
                {
                    foreach (WebParagraphColumn column in parasOfColumn)
                    {
                        column.Delete(storeInformation);
                    }
                }

                // This statement removes only the paragraph row itself.
                WebProject.DataQuerier.ExecuteNonQuery("DELETE FROM [Paragraph] WHERE [ID]=@ID",
                                                       WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", ID)),
                                                       new DataCacheInformation("Paragraph"));

                if (storeInformation == null || storeInformation.MustCheckDependencies)
                {
                    WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterDelete, storeInformation);
                }
            }
        }

        /// <summary>
        /// Copies every persisted field, including the ID, so the target addresses the same
        /// database row as the source. Both dictionaries are assigned new instances built from the
        /// source's, so the two objects no longer share dictionary references. Copying onto itself
        /// does nothing beyond the base copy.
        /// </summary>
        public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
        {
            base.CopyFrom(source, storeInformation);

            if (!ReferenceEquals(source, this))
            {
                WebParagraph typedSource = source as WebParagraph;
                if (typedSource != null)
                {
                    _id = typedSource._id;
                    _uniqueStoreID = typedSource._uniqueStoreID;
                    _areaName = typedSource._areaName;
                    _pageID = typedSource._pageID;
                    _containerID = typedSource._containerID;
                    _editingMode = typedSource._editingMode;
                    _previousSelf = typedSource._previousSelf;
                    _editingOwnerUnique = typedSource._editingOwnerUnique;
                    _orderPosition = typedSource._orderPosition;

                    DynamicSettings = new StringStringDictionary(typedSource.DynamicSettings);
                    _values = new StringObjectDictionary(typedSource._values);
                }
            }
        }

        /// <summary>
        /// A null or empty string keeps the current _values. Otherwise the text is cleaned of
        /// invalid XML characters and loaded with external resolution disabled. _values is then
        /// replaced by the name and text of each /fields/field node, and a repeated name keeps its
        /// last value.
        /// </summary>
        private void loadFieldValues(string values)
        {
            if (!string.IsNullOrEmpty(values))
            {
                XmlDocument doc = new XmlDocument { XmlResolver = null };
                doc.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));

                XmlNodeList nodes = doc.SelectNodes("/fields/field");

                if (nodes != null)
                {
                    _values = new StringObjectDictionary();
                    foreach (XmlNode node in nodes)
                    {
                        if (node.Attributes != null)
                        {
                            _values[node.Attributes["name"].Value] = // name
                                node.InnerText.CheckUnescapeForNestedCDataSection()
                                                                     ; // value
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a fields root with one field element per non-empty key, each holding its string
        /// value in a CDATA section. The nested-CDATA escape here pairs with the unescape in
        /// loadFieldValues.
        /// </summary>
        private string storeFieldValues()
        {
            XmlDocument doc = XmlHelper.CreateDocument();
            XmlElement root = doc.CreateElement("fields");
            doc.AppendChild(root);
            foreach (string key in _values.Keys)
            {
                if (!string.IsNullOrEmpty(key))
                {
                    XmlElement el = doc.CreateElement("field");
                    el.SetAttribute("name", key);

                    el.AppendChild(doc.CreateCDataSection(ConvertHelper.ToString(_values[key]).CheckEscapeForNestedCDataSection()));

                    root.AppendChild(el);
                }
            }

            return doc.OuterXml;
        }

        internal void AssignValues(StringObjectDictionary values)
        {
            // Replaces the value dictionary with a new instance built from values; nothing reaches
            // the database until Store.
            _values = new StringObjectDictionary(values);
        }

        #region IDynamicDialogPartProvider

        /// <summary>
        /// Looks up the paragraph style of this paragraph's area in the page template of its page,
        /// so both Page and the area must resolve.
        /// </summary>
        IArticleStyleLike IDynamicDialogPartProvider.ArticleStyle => PageTemplateFileManager.GetPageTemplateInfo(Page).GetAreaInfo(_areaName).ParagraphStyle;

        /// <summary>
        /// A paragraph supplies no article to the dialog.
        /// </summary>
        WebArticle IDynamicDialogPartProvider.Article => null;

        bool IDynamicDialogPartProvider.IsNew => ID <= 0;

        #endregion

        /// <summary>
        /// Creates a new object in the same project and copies every field into it through
        /// CopyFrom, including the ID.
        /// </summary>
        public WebParagraph Clone()
        {
            WebParagraph target = new WebParagraph(WebProject);
            target.CopyFrom(this, StoreInformation.All);
            return target;
        }
    }
}
