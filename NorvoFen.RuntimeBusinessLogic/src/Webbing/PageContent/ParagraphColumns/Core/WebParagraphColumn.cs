/*
 * Represents one column of a paragraph as a saved entity. Load fills the fields from a
 * ParagraphColumn row, and Store and Delete write them back through the project's data querier.
 * Both are wrapped in before and after dependency checks unless the store information turns them
 * off. The page, container and paragraph are held only as IDs and are looked up through the
 * project's managers on each access. Field values travel as an XML fields document and dynamic
 * settings as a separate string. The order position has its own narrow update path, used by the
 * renumbering helper. The copy, clone and deep-copy paths carry symlink data so that a copy can
 * point back at the column it came from.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;
using ZetaAsync;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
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
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core
{
    /// <summary>
    /// The debugger shows the ID and the order position, the two values CompareTo uses.
    /// </summary>
    [DebuggerDisplay("ID = {_id}, order = {OrderPosition}")]
    public sealed class WebParagraphColumn : WebEntityBase,
                                             IUniqueStoreID,
                                             IOrderPosition,
                                             IComparable,
                                             IEquatable<WebParagraphColumn>,
                                             IComparable<WebParagraphColumn>,
                                             IWebParagraphColumn, IDynamicDialogPartProvider,
                                             ISimpleNameValueStorage,
                                             IEditingModeCapable,
                                             IArticleLike,
                                             ICssProps,
                                             ISymlinkableEntity
    {
        private string _areaName;
        private int _id;
        private int _orderPosition;
        private int _pageID;
        private int _paragraphID;
        private int _containerID;
        private EditingMode _editingMode;
        private string _previousSelf;
        private string _editingOwnerUnique;
        private string _uniqueStoreID;
        /// <summary>
        /// Column field values as loaded from the FieldValues XML. The Values getter adds width
        /// entries from the paragraph on every read.
        /// </summary>
        private StringObjectDictionary _values = new StringObjectDictionary();
        /// <summary>
        /// ID of the column this one was copied from. CopyFrom sets it to the source column's own
        /// ID.
        /// </summary>
        private int _wasCopiedFromParagraphColumnID;
        /// <summary>
        /// ID of the column that this symlink points at. Zero or less means this column is not a
        /// symlink, and such values are stored as DB null.
        /// </summary>
        private int _targetParagraphColumnID;

        /// <summary>
        /// Free-form settings such as cssClass and inlineCss, saved in the DynamicSettings column
        /// of the row.
        /// </summary>
        [ItemNotNull]
        public StringStringDictionary DynamicSettings { get; private set; } = new StringStringDictionary();

        public WebParagraphColumn([NotNull] WebProject project)
            : base(project)
        {
        }

        /// <summary>
        /// Re-reads this column's row by ID and reloads every field. An unsaved column, with an ID
        /// of zero or less, is left as it is. Without a project or querier the row is null, so only
        /// the base load runs.
        /// </summary>
        public void Reload()
        {
            if (!IsEmpty)
            {
                var row =
                    WebProject?.DataQuerier?.ExecuteRow(
                        @"SELECT *
                    FROM [ParagraphColumn]
                    WHERE [ID]=@ID",
                        WebProject.DataQuerier.CreateParameterCollection(
                            WebProject.DataQuerier.CreateParameter("@ID", _id)),
                        new DataCacheInformation("ParagraphColumn"));

                Load(row);
            }
        }

        /// <summary>
        /// Stores a copy, so later changes to the caller's dictionary do not reach this column.
        /// </summary>
        internal void AssignDynamicSettings([ItemNotNull] StringStringDictionary dynamicSettings)
        {
            DynamicSettings = new StringStringDictionary(dynamicSettings);
        }

        /// <summary>
        /// Takes a copy, in the same way as AssignDynamicSettings.
        /// </summary>
        internal void AssignValues([NotNull] StringObjectDictionary values)
        {
            _values = new StringObjectDictionary(values);
        }

        string IArticleLike.TypeName => "ParagraphColumn";

        IArticleStyleLike IArticleLike.Style => ((IDynamicDialogPartProvider) this).ArticleStyle;

        /// <summary>
        /// Uses the same lookup as the dialog ArticleStyle further down, but passes false instead
        /// of true to GetAreaInfo. An area that is not found gives null.
        /// </summary>
        IArticleStyleLike IArticleLike.StyleSafe
            => PageTemplateFileManager.GetPageTemplateInfo(Page)
                .GetAreaInfo(_areaName, false)
                ?.ParagraphColumnStyle;

        /// <summary>
        /// Every read first refreshes width and width-unit from the paragraph. These two keys
        /// therefore mirror the paragraph's settings whenever the column is found in it.
        /// </summary>
        [ItemNotNull]
        public StringObjectDictionary Values
        {
            get
            {
                applyArtificialDefaultValues();
                return _values;
            }
        }

        /// <summary>
        /// Finds this column's zero-based index in its paragraph and copies the matching one-based
        /// column-width-N and column-width-unit-N values. For example, the third column, at index
        /// 2, gets column-width-3. Nothing changes if there is no paragraph or if the column is not
        /// in its list. Because this writes into _values, Store saves the width entries only after
        /// Values has been read.
        /// </summary>
        private void applyArtificialDefaultValues()
        {
            var paragraph = Paragraph;
            if (paragraph == null)
            {
                return;
            }

            var columns = paragraph.Columns;
            var paragraphValues = paragraph.Values;
            for (int i = 0; i < columns.Count; i++)
            {
                if (columns[i].ID == ID)
                {
                    var widthName = $"column-width-{i + 1}";
                    var widthUnitName = $"column-width-unit-{i + 1}";
                    _values["width"] = paragraphValues[widthName];
                    _values["width-unit"] = paragraphValues[widthUnitName];
                    return;
                }
            }
        }

        /// <summary>
        /// An ID of zero or less marks a column that has not been saved yet. Store fills in the
        /// real ID.
        /// </summary>
        public override bool IsEmpty => ID <= 0;

        /// <summary>
        /// Paragraph, Container and Page each hold only an ID and resolve it through the project's
        /// managers on every get. Setting null stores 0.
        /// </summary>
        [JsonIgnore]
        [CanBeNull]
        public WebParagraph Paragraph
        {
            get => WebProject?.ParagraphManager.GetParagraphByID(_paragraphID);
            set => _paragraphID = value?.ID ?? 0;
        }

        [JsonIgnore]
        [CanBeNull]
        public WebContainer Container
        {
            get => WebProject?.ContainerManager.GetContainerByID(_containerID);
            set => _containerID = value?.ID ?? 0;
        }

        [JsonIgnore]
        [CanBeNull]
        public WebPage Page
        {
            get => WebProject?.PageManager.GetPageByID(_pageID);
            set => _pageID = value?.ID ?? 0;
        }

        public int ID => _id;

        public string AreaName
        {
            get { return _areaName; }
            set { _areaName = value; }
        }

        [CanBeNull]
        public string CssClass
        {
            // Both CSS properties read and write keys of DynamicSettings, so they are saved along
            // with it.
            get => DynamicSettings?["cssClass"];
            set
            {
                var x = DynamicSettings;
                if (x == null) return;
                x["cssClass"] = value;
            }
        }

        [CanBeNull]
        public string InlineCss
        {
            get => DynamicSettings?["inlineCss"];
            set
            {
                var x = DynamicSettings;
                if (x == null) return;
                x["inlineCss"] = value;
            }
        }

        public int PageID
        {
            get { return _pageID; }
            set { _pageID = value; }
        }

        public int ContainerID
        {
            get { return _containerID; }
            set { _containerID = value; }
        }

        public EditingMode EditingMode
        {
            get { return _editingMode; }
            set { _editingMode = value; }
        }

        [CanBeNull]
        public string PreviousSelf
        {
            get { return _previousSelf; }
            set { _previousSelf = value; }
        }

        [CanBeNull]
        public string EditingOwnerUnique
        {
            get { return _editingOwnerUnique; }
            set { _editingOwnerUnique = value; }
        }

        public int ParagraphID
        {
            get { return _paragraphID; }
            set { _paragraphID = value; }
        }

        /// <summary>
        /// Any object that is not a column is treated as null, so this column sorts first (-1).
        /// </summary>
        public int CompareTo(object obj)
            => CompareTo(obj as WebParagraphColumn);

        /// <summary>
        /// Equal IDs compare as 0 whatever the positions; otherwise the order position decides,
        /// then the ID, and null sorts after any column.
        /// </summary>
        public int CompareTo(WebParagraphColumn other)
        {
            if (other == null)
            {
                return -1;
            }
            if (_id.CompareTo(other._id) == 0)
            {
                return 0;
            }
            int compare = _orderPosition.CompareTo(other._orderPosition);
            return compare != 0 ? compare : _id.CompareTo(other._id);
        }

        /// <summary>
        /// Equality follows CompareTo, so only columns with the same ID count as equal.
        /// </summary>
        public bool Equals(WebParagraphColumn other)
            => CompareTo(other) == 0;

        /// <summary>
        /// Runs the order-only update through OrderPositionHelper. The nested StoreInformation is
        /// cast and may be null, and a null value turns dependency checks on.
        /// </summary>
        public void StoreOrderPosition(OrderPositionStoreInformation information)
        {
            OrderPositionHelper.SafeStoreOrderPosition(information,
                () => { storeOrderPosition((StoreInformation) information.StoreInformation); });
        }

        public int OrderPosition
        {
            get { return _orderPosition; }
            set { _orderPosition = value; }
        }

        [CanBeNull]
        public string UniqueStoreID => _uniqueStoreID;

        public List<WebArticle> GetArticles(ArticleActiveMode activeMode)
        {
            var x = WebProject?.ParagraphColumnManager.GetArticlesForParagraphColumn(ID, activeMode);
            return x ?? new List<WebArticle>();
        }

        IWebParagraph IWebParagraphColumn.Paragraph => Paragraph;
        int IWebParagraphColumn.DatabaseID => ID;

        public void ResetID()
        {
            _id = 0;
        }

        /// <summary>
        /// Writes only OrderPosition and a fresh UniqueStoreID and leaves the rest of the row
        /// alone. Dependency checks wrap the update unless MustCheckDependencies is false.
        /// </summary>
        private void storeOrderPosition(StoreInformation storeInformation)
        {
            // The update needs a saved row, so a column that has not been saved throws here.
            if (IsEmpty) throw new ZpRuntimeBusinessLogicException("This function should only be called for non-empty objects.");

            if (storeInformation == null || storeInformation.MustCheckDependencies)
            {
                WebProject?.DependencyManager.CheckDependenciesPosition(this,
                    DependencyCheckMode.BeforeStore, storeInformation);
            }

            // The GUID uses format N, which gives 32 hex digits without hyphens. Only the integer
            // fields are interpolated into the SQL text.
            WebProject?.DataQuerier?.ExecuteNonQuery(
                $@"UPDATE [ParagraphColumn] SET [UniqueStoreID]=@U, [OrderPosition]={_orderPosition} WHERE [ID]={_id}",
                WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@U",
                    Guid.NewGuid().ToString("N"))),
                new DataCacheInformation("ParagraphColumn"));

            if (storeInformation == null || storeInformation.MustCheckDependencies)
            {
                WebProject?.DependencyManager.CheckDependenciesPosition(this,
                    DependencyCheckMode.AfterStore, storeInformation);
            }
        }

        /// <summary>
        /// Loads all saved fields from a row. A null row runs only the base load and leaves the
        /// fields as they were.
        /// </summary>
        public override void Load(DataRow row)
        {
            base.Load(row);

            if (row != null)
            {
                DBHelper.ReadField(out _id, row["ID"]);
                DBHelper.ReadField(out _uniqueStoreID, row["UniqueStoreID"]);
                DBHelper.ReadField(out _pageID, row["PageID"]);
                DBHelper.ReadField(out _containerID, row["ContainerID"]);
                DBHelper.ReadField(out _paragraphID, row["ParagraphID"]);
                _editingMode = DBHelper.ReadFieldEnum<EditingMode>(row["EditingMode"], EnumMode.IntegerValue);
                DBHelper.ReadField(out _previousSelf, row["PreviousSelf"]);
                DBHelper.ReadField(out _editingOwnerUnique, row["EditingOwnerUnique"]);
                DBHelper.ReadField(out _areaName, row["AreaName"]);
                DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);

                loadSymlinkValues(row);

                // FieldValues holds the XML that loadFieldValues parses. An empty value keeps the
                // current values.
                DBHelper.ReadField(out string temp, row["FieldValues"]);
                loadFieldValues(temp);

                DBHelper.ReadField(out string temp2, row["DynamicSettings"]);
                DynamicSettings = LoadDynamicSettings(temp2, null);
            }
        }

        /// <summary>
        /// Copies the fields into the updater's row. UniqueStoreID gets a new GUID on every store,
        /// while _uniqueStoreID in memory keeps its previous value until the next Load or CopyFrom.
        /// </summary>
        protected override void Store(DataRow row, StoreInformation storeInformation)
        {
            base.Store(row, storeInformation);

            row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
            row["PageID"] = DBHelper.WriteFieldInteger(_pageID);
            row["ParagraphID"] = DBHelper.WriteFieldInteger(_paragraphID);
            row["ContainerID"] = DBHelper.WriteFieldInteger(_containerID);
            row["EditingMode"] = DBHelper.WriteFieldInteger((int) _editingMode);
            row["PreviousSelf"] = DBHelper.WriteField(_previousSelf);
            row["EditingOwnerUnique"] = DBHelper.WriteField(_editingOwnerUnique);
            row["AreaName"] = DBHelper.WriteField(_areaName);
            row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
            row["FieldValues"] = DBHelper.WriteField(storeFieldValues());
            row["DynamicSettings"] = DBHelper.WriteField(StoreDynamicSettings(DynamicSettings));
            storeSymlinkValues(row);
        }

        /// <summary>
        /// Saves the whole column only when the project is writable. Otherwise the call does
        /// nothing.
        /// </summary>
        public override void Store(StoreInformation storeInformation)
        {
            if (WebProject?.ReadOnlyMode == ReadOnlyMode.Writable)
            {
                base.Store(storeInformation);

                if (storeInformation == null || storeInformation.MustCheckDependencies)
                {
                    WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeStore,
                        storeInformation);
                }

                // Opens the row selected by this ID and fills it. _id is passed by reference to
                // Update, which lets the updater write the ID back to this object.
                using (var editor = WebProject.DataQuerier?.CreateUpdater())
                {
                    editor?.Open(new DataCacheInformation("ParagraphColumn"),
                        $@"SELECT * FROM [ParagraphColumn] WHERE [ID]={_id}");

                    var row = editor?.CheckGetOrAddNewRow();
                    Store(row, storeInformation);

                    editor?.Update(ref _id, "ParagraphColumn");
                }

                if (storeInformation == null || storeInformation.MustCheckDependencies)
                {
                    WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterStore,
                        storeInformation);
                }
            }
        }

        /// <summary>
        /// Deletes each of the column's articles first, with the same store information, and then
        /// the column row. Nothing happens when the project is not writable.
        /// </summary>
        public override void Delete(StoreInformation storeInformation)
        {
            if (WebProject?.ReadOnlyMode == ReadOnlyMode.Writable)
            {
                base.Delete(storeInformation);

                if (storeInformation == null || storeInformation.MustCheckDependencies)
                {
                    WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete,
                        storeInformation);
                }

                var articles = GetArticles(ArticleActiveMode.All);
                if (articles != null)
                {
                    foreach (var t in articles)
                    {
                        t.Delete(storeInformation);
                    }
                }

                WebProject.DataQuerier?.ExecuteNonQuery(
                    @"DELETE FROM [ParagraphColumn] WHERE [ID]=@ID",
                    WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID",
                        ID)),
                    new DataCacheInformation("ParagraphColumn"));

                if (storeInformation == null || storeInformation.MustCheckDependencies)
                {
                    WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterDelete,
                        storeInformation);
                }
            }
        }

        /// <summary>
        /// Copies every saved field, including the ID, so the copy refers to the same row until
        /// ResetID is called. Copying onto itself does only the base copy.
        /// </summary>
        public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
        {
            base.CopyFrom(source, storeInformation);

            if (!ReferenceEquals(source, this))
            {
                if (source is WebParagraphColumn copyFromParagraphColumn)
                {
                    _id = copyFromParagraphColumn._id;
                    _uniqueStoreID = copyFromParagraphColumn._uniqueStoreID;
                    _pageID = copyFromParagraphColumn._pageID;
                    _paragraphID = copyFromParagraphColumn._paragraphID;
                    _containerID = copyFromParagraphColumn._containerID;
                    _editingMode = copyFromParagraphColumn._editingMode;
                    _previousSelf = copyFromParagraphColumn._previousSelf;
                    _editingOwnerUnique = copyFromParagraphColumn._editingOwnerUnique;
                    _areaName = copyFromParagraphColumn._areaName;
                    _orderPosition = copyFromParagraphColumn._orderPosition;

                    // Keeps the source's symlink target and records the source's ID as the
                    // copied-from ID.
                    copyInheritanceValues(copyFromParagraphColumn);

                    // Creates new dictionaries, so later edits to either column do not affect the
                    // other.
                    DynamicSettings = new StringStringDictionary(copyFromParagraphColumn.DynamicSettings);
                    _values = new StringObjectDictionary(copyFromParagraphColumn._values);
                }
            }
        }

        /// <summary>
        /// Parses fields/field XML into a fresh dictionary, keyed by each element's name attribute;
        /// a missing name gives an empty key. Invalid XML characters are stripped first. The second
        /// lambda supplies the length and ID for the out-of-memory guard's message.
        /// </summary>
        private void loadFieldValues(string values)
        {
            if (!string.IsNullOrEmpty(values))
            {
                NorvoFenXmlHelper.ProtectOutOfMemoryException(
                    () =>
                    {
                        var xmlDocument = new System.Xml.XmlDocument();
                        xmlDocument.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));

                        var xmlNodeList = xmlDocument.SelectNodes("/fields/field");
                        if (xmlNodeList != null)
                        {
                            _values = new StringObjectDictionary();

                            foreach (System.Xml.XmlNode xmlNode in xmlNodeList)
                            {
                                if (xmlNode.Attributes != null)
                                {
                                    _values[xmlNode.Attributes["name"]?.Value ?? string.Empty] =
                                        ProducerStringHelper.CheckUnescapeForNestedCDataSection(xmlNode.InnerText);
                                }
                            }
                        }
                    },
                    () => $"XML length {values.Length}, paragraph column ID {ID}.");
            }
        }

        /// <summary>
        /// Builds the reverse of loadFieldValues: one field element per key. Each value is turned
        /// into a string and wrapped in CDATA after nested CDATA markers are escaped. Keys are
        /// copied to an array first. Empty keys are skipped, so an entry loaded without a name is
        /// dropped on the next store.
        /// </summary>
        private string storeFieldValues()
        {
            var xmlDocument = XmlHelper.CreateDocument();
            var xmlFieldsElement = xmlDocument.CreateElement("fields");
            xmlDocument.AppendChild(xmlFieldsElement);

            var valueNames = _values.Keys.ToArray();
            foreach (var valueName in valueNames)
            {
                if (!string.IsNullOrEmpty(valueName))
                {
                    var xmlFieldElement = xmlDocument.CreateElement("field");
                    xmlFieldElement.SetAttribute("name", valueName);

                    xmlFieldElement.AppendChild(
                        xmlDocument.CreateCDataSection(
                            ProducerStringHelper.CheckEscapeForNestedCDataSection(
                                ConvertHelper.ToString(_values[valueName]))));

                    xmlFieldsElement.AppendChild(xmlFieldElement);
                }
            }

            return xmlDocument.OuterXml;
        }

        IArticleStyleLike IDynamicDialogPartProvider.ArticleStyle
            => PageTemplateFileManager.GetPageTemplateInfo(Page)
                .GetAreaInfo(_areaName, true)
                ?.ParagraphColumnStyle;

        /// <summary>
        /// A column has no single article for the dialog, so this returns null. IsNew follows the
        /// same rule as IsEmpty.
        /// </summary>
        WebArticle IDynamicDialogPartProvider.Article => null;

        bool IDynamicDialogPartProvider.IsNew => ID <= 0;

        /// <summary>
        /// Creates a copy in another project through CopyFrom. The copy keeps the source's ID and
        /// records the source as copied-from.
        /// </summary>
        public WebParagraphColumn Clone([CanBeNull] StoreInformation storeInformation,
                                        [NotNull] WebProject destinationWebProject)
        {
            var clonedParagraphColumn = new WebParagraphColumn(destinationWebProject);
            clonedParagraphColumn.CopyFrom(this, storeInformation);
            return clonedParagraphColumn;
        }

        /// <summary>
        /// Makes this column a copy of the source on the destination page and saves it as a new
        /// row. ResetID and ResetUnique clear the identity that CopyFrom brought over before Store
        /// runs.
        /// </summary>
        public void CopyAndStoreDeepFrom([NotNull] WebParagraphColumn sourceParagraphColumn,
                                         [NotNull] WebPage destinationPage,
                                         [CanBeNull] WebParagraph destinationParagraph,
                                         [CanBeNull] StoreInformation storeInformation,
                                         bool asSymlink)
        {
            CopyFrom(sourceParagraphColumn, storeInformation);
            _pageID = destinationPage.ID;

            ResetID();
            ResetUnique();

            if (destinationParagraph != null)
            {
                _paragraphID = destinationParagraph.ID;
                _containerID = destinationParagraph.ContainerID;
                _areaName = destinationParagraph.AreaName;
            }
            else
            {
                _paragraphID = 0;
                _containerID = 0;
            }

            // A symlink copy points at the source's own target when the source is already a
            // symlink, so links never chain. Copying column 20, which is a symlink to 10, gives
            // target 10, and copying 10 itself also gives 10. Without asSymlink, the target copied
            // by CopyFrom stays as it is.
            if (asSymlink)
            {
                _targetParagraphColumnID = sourceParagraphColumn.IsSymlink
                    ? sourceParagraphColumn._targetParagraphColumnID
                    : sourceParagraphColumn.ID;
            }

            Store(storeInformation);
        }

        public int WasCopiedFromParagraphColumnID
        {
            get { return _wasCopiedFromParagraphColumnID; }
            set { _wasCopiedFromParagraphColumnID = value; }
        }

        public int TargetParagraphColumnID
        {
            get { return _targetParagraphColumnID; }
            set { _targetParagraphColumnID = value; }
        }

        /// <summary>
        /// Any positive target ID makes this column a symlink.
        /// </summary>
        public bool IsSymlink => _targetParagraphColumnID > 0;

        public bool IsTarget => ParagraphColumnSymlinkHelper.AreParagraphColumnsPointingToParagraphColumn(WebProject, ID);

        /// <summary>
        /// A column that other columns point to is its own target. Otherwise the helper resolves
        /// the effective target.
        /// </summary>
        [JsonIgnore]
        ISymlinkableEntity ISymlinkableEntity.Target => IsTarget ? this : ParagraphColumnSymlinkHelper.GetEffectiveTargetParagraphColumn(this);

        int ISymlinkableEntity.ID => ID;
        int ISymlinkableEntity.WasCopiedFromEntityID => WasCopiedFromParagraphColumnID;
        int ISymlinkableEntity.TargetEntityID => TargetParagraphColumnID;
        SymlinkElementType ISymlinkableEntity.ElementType => SymlinkElementType.Column;
        [JsonIgnore]
        ISymlinkableEntity ISymlinkableEntity.Parent => Paragraph;
        [JsonIgnore]
        ISymlinkableEntity[] ISymlinkableEntity.Children => GetArticles(ArticleActiveMode.All).Cast<ISymlinkableEntity>().ToArray();

        private void loadSymlinkValues([NotNull] DataRow row)
        {
            DBHelper.ReadField(out _targetParagraphColumnID, row["TargetParagraphColumnID"]);
            DBHelper.ReadField(out _wasCopiedFromParagraphColumnID, row["WasCopiedFromParagraphColumnID"]);
        }

        /// <summary>
        /// Zero or negative IDs are written as DB null, which matches the IsSymlink rule.
        /// </summary>
        private void storeSymlinkValues([NotNull] DataRow row)
        {
            row["TargetParagraphColumnID"] =
                DBHelper.WriteField(_targetParagraphColumnID, NullBehaviour.DBNullWhenZeroOrNegative);

            row["WasCopiedFromParagraphColumnID"] = DBHelper.WriteField(_wasCopiedFromParagraphColumnID,
                NullBehaviour.DBNullWhenZeroOrNegative);
        }

        private void copyInheritanceValues(WebParagraphColumn other)
        {
            _targetParagraphColumnID = other._targetParagraphColumnID;
            _wasCopiedFromParagraphColumnID = other._id;
        }
    }
}
