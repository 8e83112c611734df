using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Data;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Data.Caching;
using Ralvenor.EnterpriseLibrary.Data.Common;
using Ralvenor.EnterpriseLibrary.Data;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Localization;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBusinessLogic.Code.Licensing;
using NorvoFen.RuntimeBusinessLogic.Code.Template;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.ChangeLog;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using System.Drawing;
using System.Windows.Forms;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles
{
	/// <summary>
	/// Equality and ordering go by Name alone (case-sensitive CompareTo), while field lookups and
	/// rename detection compare names case-insensitively.
	/// </summary>
	[DebuggerDisplay("Name = {Name}, ID = {ID}")]
	public abstract class WebStyleBase : WebEntityBase, IComparable, IComparable<WebStyleBase>, IEquatable<WebStyleBase>, ISimpleNameValueStorage, ICloneable
	{
		#region ClassMembers

		private string _name;
		/// <summary>
		/// Name as last read from or written to the database; CheckEnsureNamesAdjusted compares it
		/// with _name to detect a rename, so it must only follow _name at load, after the rename
		/// has been propagated, or via ResetLoadedName.
		/// </summary>
		private string _loadedName;
		private string _categoryName;
		private string _description;
		private List<WebStyleFieldDefinitionBase> _fieldDefinitions = new List<WebStyleFieldDefinitionBase>();
		private bool _isUserSelectable = true;
		private bool _includePageItemInRssFeed;
		private string _defaultViewName;
		private PageItemMetaInfo _pageItemMetaInfo;
		/// <summary>
		/// Free-form key/value store persisted as one column; overflow settings and the base64 PNG
		/// icons live here, so key names are part of the stored format.
		/// </summary>
		private StringStringDictionary _dynamicSettings = new StringStringDictionary();
		private WebStyleVisibilityKind _visibilityKind;
		/// <summary>
		/// Kept as int because it is read from and written to the XML attribute directly;
		/// RequiredLicense casts it to and from LicenseCodes.
		/// </summary>
		private int _requiredLicense;
		/// <summary>
		/// Like _requiredLicense, this is not a column of its own but an attribute on the root of
		/// the FieldDefs XML.
		/// </summary>
		private bool _dontCachePageItem;

		#endregion

		#region constructors

		#region WebPropertySettings


		/// <summary>
		/// Initializes a new instance of the <see cref="WebStyleBase"/> class.
		/// </summary>
		protected WebStyleBase(WebProject webProject)
			: base(webProject)
		{
		}

		#endregion

		#endregion

		#region public methods

		public enum OverflowYType
		{
			[LocalizableDescription("SR_OverflowYType_Pixel", typeof(Resources))]
			Pixel = 0,

			[LocalizableDescription("SR_OverflowYType_Percentage", typeof(Resources))]
			Percentage = 1,
		}

		/// <summary>
		/// Binds data into a class
		/// </summary>
		/// <param name="row">The row which is to bind</param>
		public override void Load(DataRow row)
		{
			base.Load(row);

			DBHelper.ReadField(out _name, row["Name"]);
			// Records the name as stored so a later rename can be found and applied to pages and
			// templates.
			_loadedName = _name;
			DBHelper.ReadField(out _categoryName, row["CategoryName"]);
			DBHelper.ReadField(out _description, row["Description"]);
			DBHelper.ReadField(out _isUserSelectable, row["IsUserSelectable"]);
			DBHelper.ReadField(out _includePageItemInRssFeed, row["IncludePageItemInRssFeed"]);
			DBHelper.ReadField(out _defaultViewName, row["DefaultItemTemplateName"]);
			string values;
			DBHelper.ReadField(out values, row["FieldDefs"]);
			// Also fills _requiredLicense and _dontCachePageItem from the same XML, and may mark
			// the object dirty if order positions had to be repaired.
			loadFieldDefinitions(values);
			string pageItemMetaInfo;
			DBHelper.ReadField(out pageItemMetaInfo, row["PageItemMetaInfo"]);
			// Enum.Parse throws if the stored text is empty or not a PageItemMetaInfo member, so a
			// bad row fails the whole load.
			_pageItemMetaInfo = (PageItemMetaInfo)Enum.Parse(typeof(PageItemMetaInfo), pageItemMetaInfo);
			int visibilityKind;
			DBHelper.ReadField(out visibilityKind, row["Type"]);
			_visibilityKind = (WebStyleVisibilityKind)visibilityKind;
			// Empty or null category is normalised to the standard category on both load and
			// store, so callers never see an empty category after either.
			if (string.IsNullOrEmpty(_categoryName))
				_categoryName = WebStyleManager.StandardCategoryName;

			string dynamicSettings;
			DBHelper.ReadField(out dynamicSettings, row["DynamicSettings"]);
			_dynamicSettings = LoadDynamicSettings(dynamicSettings);
		}

		/// <summary>
		/// Binds winform values into a class
		/// </summary>
		/// <param name="row">the row which contains the updated values</param>
		public override void Store(DataRow row)
		{
			base.Store(row);
			if (string.IsNullOrEmpty(_categoryName))
				_categoryName = WebStyleManager.StandardCategoryName;

			row["Name"] = DBHelper.WriteField(_name);
			// A fresh GUID is written on every store, so the value changes with each save even
			// when nothing else did.
			row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
			row["CategoryName"] = DBHelper.WriteField(_categoryName);
			row["Description"] = DBHelper.WriteField(_description);
			row["PageItemMetaInfo"] = DBHelper.WriteField(_pageItemMetaInfo);
			row["FieldDefs"] = DBHelper.WriteField(storeFieldDefinitions());
			row["IsUserSelectable"] = DBHelper.WriteField(_isUserSelectable);
			row["IncludePageItemInRssFeed"] = DBHelper.WriteField(_includePageItemInRssFeed);
			row["DefaultItemTemplateName"] = DBHelper.WriteField(_defaultViewName);
			row["DynamicSettings"] = DBHelper.WriteField(StoreDynamicSettings(_dynamicSettings));
			row["Type"] = DBHelper.WriteField((int)_visibilityKind);
		}

		/// <summary>
		/// Get a field definition by its position (starting at 0);
		/// </summary>
		/// <param name="position"></param>
		/// <returns></returns>
		public WebStyleFieldDefinitionBase GetFieldByPosition(int position)
		{
			// Walks the list instead of indexing so an out-of-range position, including a negative
			// one, returns null rather than throwing.
			int pos = 0;
			foreach (WebStyleFieldDefinitionBase field in _fieldDefinitions) {
				if (pos == position)
					return field;
				pos++;
			}
			return null;
		}
		/// <summary>
		/// Searches the WebstyleFieldDefinitionCollection for a specefic element. If nothing was found null is returned.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public WebStyleFieldDefinitionBase GetFieldByName(string name)
		{
			foreach (WebStyleFieldDefinitionBase field in _fieldDefinitions) {
				// Case-insensitive match; with duplicate names differing only in case, the first
				// in sort order wins.
				if (string.Compare(field.Name, name, true) == 0)
					return field;
			}
			return null;
		}

		/// <summary>
		/// Get a field definition by its position (starting at 0);
		/// </summary>
		/// <param name="position"></param>
		/// <returns></returns>
		public T GetFieldByPosition<T>(int position) where T : WebStyleFieldDefinitionBase
		{
			// Returns null both when no field exists at the position and when it is not of type T.
			return GetFieldByPosition(position) as T;
		}
		/// <summary>
		/// Searches the WebstyleFieldDefinitionCollection for a specefic element. If nothing was found null is returned.
		/// </summary>
		/// <param name="theName"></param>
		/// <returns></returns>
		public T GetFieldByName<T>(string theName) where T : WebStyleFieldDefinitionBase
		{
			return GetFieldByName(theName) as T;
		}
		/// <summary>
		/// Get a field definition by its id;
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public WebStyleFieldDefinitionBase GetFieldByID(int id)
		{
			foreach (WebStyleFieldDefinitionBase field in _fieldDefinitions) {
				if (field.ID == id)
					return field;
			}
			return null;
		}
		/// <summary>
		/// Get a field definition by its id;
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public T GetFieldByID<T>(int id) where T : WebStyleFieldDefinitionBase
		{
			return GetFieldByID(id) as T;
		}
		/// <summary>
		/// Adds a new field definition to the collection of field definitions
		/// </summary>
		/// <param name="fieldDefinition"></param>
		public void AddFieldDefinition(WebStyleFieldDefinitionBase fieldDefinition)
		{
			if (fieldDefinition != null) {
				// A definition without an ID gets one before insertion, so lookups by ID work for
				// new fields.
				if (fieldDefinition.IsEmpty)
					fieldDefinition.GenerateID();
				// Places the new field after the existing ones, e.g. with three fields it gets
				// position 4; the sort keeps the list ordered by position.
				fieldDefinition.OrderPosition = _fieldDefinitions.Count + 1;
				_fieldDefinitions.Add(fieldDefinition);
				SortFieldDefinitions();
			}
		}
		/// <summary>
		/// Removes a field definition from the collection of field definitions
		/// </summary>
		/// <param name="fieldDefinition"></param>
		public void DeleteFieldDefinitions(WebStyleFieldDefinitionBase fieldDefinition)
		{
			WebStyleFieldDefinitionBase toRemove = null;
			foreach (WebStyleFieldDefinitionBase field in _fieldDefinitions) {
				// Matches by ID, not by reference, so a copy of a field removes the instance held
				// here; a null argument throws.
				if (field.ID == fieldDefinition.ID) {
					toRemove = field;
					break;
				}
			}
			if (toRemove != null)
				_fieldDefinitions.Remove(toRemove);
		}
		/// <summary>
		/// Removes all field definitions in the collection
		/// </summary>
		public void DeleteAllFieldDefinitions()
		{
			_fieldDefinitions.Clear();
		}
		/// <summary>
		/// Sorts the fielddefinitons in place
		/// </summary>
		public void SortFieldDefinitions()
		{
			_fieldDefinitions.Sort(delegate(WebStyleFieldDefinitionBase x, WebStyleFieldDefinitionBase y) {
				// Ties on OrderPosition are broken by name so the order is stable across loads; a
				// null Name on the left throws.
				if (x.OrderPosition.CompareTo(y.OrderPosition) == 0)
					return x.Name.CompareTo(y.Name);
				else
					return x.OrderPosition.CompareTo(y.OrderPosition);
			});
		}
		/// <summary>
		/// Ensures the loaded name of the object gets reset to its current name.
		/// </summary>
		public void ResetLoadedName()
		{
			_loadedName = _name;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns if the object is empty, meaning it has never been stored
		/// </summary>
		public override bool IsEmpty {
			get {
				// True when the name is null or empty; Store in the database style uses this to
				// choose between an insert and an update change-log entry.
				return !(!string.IsNullOrEmpty(_name));
			}
		}
		/// <summary>
		/// Gets or sets the Name
		/// </summary>
		public string Name {
			get { return _name; }
			set { _name = value; }
		}
		/// <summary>
		/// Gets or sets the Category
		/// </summary>
		public string CategoryName {
			get { return _categoryName; }
			set { _categoryName = value; }
		}
		/// <summary>
		/// Gets or sets the Description
		/// </summary>
		public string Description {
			get { return _description; }
			set { _description = value; }
		}
		/// <summary>
		/// Gets or sets wether to include the page item in RSS feeds when rendering a RSS page item;
		/// </summary>
		public bool IncludePageItemInRssFeed {
			get { return _includePageItemInRssFeed; }
			set { _includePageItemInRssFeed = value; }
		}
		/// <summary>
		/// Gets or sets the DefaultItemTemplateName property
		/// </summary>
		public string DefaultItemTemplateName {
			get { return _defaultViewName; }
			set { _defaultViewName = value; }
		}
		/// <summary>
		/// Gets or sets the PageItemMetaInfo property
		/// </summary>
		public PageItemMetaInfo PageItemMetaInfo {
			get { return _pageItemMetaInfo; }
			set { _pageItemMetaInfo = value; }
		}
		/// <summary>
		/// Gets all fielddefinitions in a ordered Array list. If no field definitions can be found an empty array is returned
		/// </summary>
		public WebStyleFieldDefinitionBase[] FieldDefinitions {
			// Returns a copy, so callers cannot add or remove fields except through
			// AddFieldDefinition and DeleteFieldDefinitions.
			get { return _fieldDefinitions.ToArray(); }
		}
		/// <summary>
		/// Gets or sets flag if the object is user selectable in the controleditor;
		/// </summary>
		public bool IsUserSelectable {
			get { return _isUserSelectable; }
			set { _isUserSelectable = value; }
		}
		/// <summary>
		/// Gets name value dictionary for dynamic settings
		/// </summary>
		public StringStringDictionary DynamicSettings {
			get { return _dynamicSettings; }
		}
		/// <summary>
		/// Gets or sets visibility kind;
		/// </summary>
		public WebStyleVisibilityKind VisibilityKind {
			get { return _visibilityKind; }
			set { _visibilityKind = value; }
		}
		/// <summary>
		/// Gets or sets required license;
		/// </summary>
		public LicenseCodes RequiredLicense {
			get { return (LicenseCodes)_requiredLicense; }
			set { _requiredLicense = (int)value; }
		}
		/// <summary>
		/// Gets or sets do not cache pageitem
		/// </summary>
		public bool DontCachePageItem {
			get { return _dontCachePageItem; }
			set { _dontCachePageItem = value; }
		}
		/// <summary>
		/// Gets flag if currently displayed site is a smart object site;
		/// </summary>
		public bool IsSmartObject {
			get { return WebProject.IsSmartObjectWebProject; }
		}
		/// <summary>
		/// Gets or sets type for overflow y (scrollbar in textareas);
		/// </summary>
		public OverflowYType OverflowYValueType {
			// Missing or unparsable values fall back to 0, which is Pixel.
			get { return (OverflowYType)ConvertHelper.ToInt32(DynamicSettings["OverflowYType"], 0); }
			set { DynamicSettings["OverflowYType"] = ((int)value).ToString(); }
		}
		/// <summary>
		/// Gets or sets size for overflow y (scrollbar in textareas);
		/// </summary>
		public int OverflowYValue {
			get { return ConvertHelper.ToInt32(DynamicSettings["OverflowYValue"]); }
			set { DynamicSettings["OverflowYValue"] = value.ToString(); }
		}
		/// <summary>
		/// Gets or sets flag if scrollbar will be used for overflow y (scrollbar in textareas);
		/// </summary>
		public bool UseOverflowYScrolling {
			get { return ConvertHelper.ToBoolean(DynamicSettings["UseOverflowYScrolling"]); }
			set { DynamicSettings["UseOverflowYScrolling"] = value.ToString(); }
		}
		/// <summary>
		/// Gets or sets the image of the style. If null the default image will be used
		/// </summary>
		public Image CoreSmallImage {
			get { return getImageFromDynamicSettings("smallImage"); }
			set { setImageToDynamicSettings(value, "smallImage"); }
		}
		/// <summary>
		/// Gets or sets the image of the style. If null the default image will be used
		/// </summary>
		public Image CoreLargeImage {
			get { return getImageFromDynamicSettings("largeImage"); }
			set { setImageToDynamicSettings(value, "largeImage"); }
		}
		/// <summary>
		/// Gets or sets the image of the style. If null the default image will be used
		/// </summary>
		public Image SmallImage {
			// Setting null clears the stored image, after which the getter returns the default
			// image for the project kind.
			get { return CoreSmallImage ?? DefaultSmallImage; }
			set { CoreSmallImage = value; }
		}
		/// <summary>
		/// Gets or sets the image of the style. If null the default image will be used
		/// </summary>
		public Image LargeImage {
			get { return CoreLargeImage ?? DefaultLargeImage; }
			set { CoreLargeImage = value; }
		}
		/// <summary>
		/// Gets the default image for the style
		/// </summary>
		public Image DefaultSmallImage {
			get {
				if (IsSmartObject) {
					return Resources.Img_SmallStyleActiveObject;
				} else {
					return Resources.Img_SmallStyleNormal;
				}
			}
		}

		/// <summary>
		/// Gets the default image for the style
		/// </summary>
		public Image DefaultLargeImage {
			get {
				if (IsSmartObject) {
					return Resources.Img_LargeStyleActiveObject;
				} else {
					return Resources.Img_LargeStyleNormal;
				}
			}
		}
		/// <summary>
		/// Gets if the current style is an onlinemodule style
		/// </summary>
		public bool IsOnlineModuleStyle {
			get {
				// FieldDefinitions builds a new array on each access; it is never null, so only
				// the length check matters.
				if (FieldDefinitions == null || FieldDefinitions.Length <= 0)
					return false;
				foreach (WebStyleFieldDefinitionBase style in FieldDefinitions) {
					if (style is WebStyleFieldDefinitionWebBrowser && ((WebStyleFieldDefinitionWebBrowser)style).SendOnlineModuleEvents)
						return true;
				}
				return false;
			}
		}

		#endregion

		#region helperfunctions

		private Image getImageFromDynamicSettings(string key)
		{
			if (DynamicSettings.ContainsKey(key)) {
				string base64String = DynamicSettings[key];
				if (string.IsNullOrEmpty(base64String)) {
					return null;
				}
				// Image.FromStream expects its stream to stay open for the image's lifetime; here
				// the stream is left open for the image to keep.
				MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64String));
				return Image.FromStream(ms);
			} else {
				return null;
			}
		}
		private void setImageToDynamicSettings(Image image, string key)
		{
			if (image == null) {
				// Stores null rather than removing the key, which the getter treats the same as a
				// missing key.
				DynamicSettings[key] = null;
			} else {
				using (MemoryStream ms = new MemoryStream()) {
					image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
					ms.Seek(0, System.IO.SeekOrigin.Begin);
					byte[] bytes = new byte[ms.Length];
					ms.Read(bytes, 0, (int)bytes.Length);
					// Line breaks are inserted every 76 characters; Convert.FromBase64String
					// accepts them on the way back.
					string base64String = Convert.ToBase64String(bytes, Base64FormattingOptions.InsertLineBreaks);
					DynamicSettings[key] = base64String;
				}
			}
		}

		/// <summary>
		/// Load field definitions from certain values
		/// </summary>
		/// <param name="values">An xml value string</param>
		private void loadFieldDefinitions(string values)
		{
			XmlDocument doc = new XmlDocument();

			// Invalid XML characters are removed first so LoadXml does not throw on stored text
			// containing them; empty text still throws.
			doc.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));
			XmlNode styles = doc.SelectSingleNode("/styles");
			if (styles != null) {
				// Style-level settings are read from the root element; without it they keep their
				// current values.
				XmlHelper.ReadAttribute(out _requiredLicense, styles.Attributes["requiredLicense"]);
				XmlHelper.ReadAttribute(out _dontCachePageItem, styles.Attributes["dontCachePageItem"]);
			}

			XmlNodeList styleAttributes = doc.SelectNodes("/styles/style");
			if (styleAttributes != null) {
				foreach (XmlNode attribs in styleAttributes) {
					string styleTypeString;
					XmlHelper.ReadAttribute(out styleTypeString, attribs.Attributes["type"]);
					// Each child element's type attribute picks the concrete field definition
					// class that reads the rest of the element.
					StyleFieldType type = WebStyleFieldDefinitionBase.XmlAttributeStringToFieldType(styleTypeString);
					WebStyleFieldDefinitionBase newField =
						StyleFieldTypeInformationAttribute.GetStyleFieldType(type).CreateWebStyleFieldDefinitionInstance(this);
					newField.LoadValues(attribs);
					// Fields are appended to the existing list, so loading into an object that
					// already has fields keeps them alongside the new ones.
					_fieldDefinitions.Add(newField);
				}
			}
			_fieldDefinitions.Sort();
			// Repairs duplicate or descending positions after sorting, e.g. positions 1,1,3 become
			// 1,2,3 and the style is marked dirty so it gets saved.
			ensureOrderPositionsSet();
		}

		public override void CopyFrom(DBObjectBase source)
		{
			base.CopyFrom(source);

			// The base copy runs first, then self-copy returns early so the lists are not replaced
			// with copies of themselves.
			if (source == this)
				return;

			WebStyleBase other = source as WebStyleBase;
			if (other == null)
				return;

			_name = other._name;
			_loadedName = other._loadedName;
			_categoryName = other._categoryName;
			_description = other._description;
			_includePageItemInRssFeed = other._includePageItemInRssFeed;
			_defaultViewName = other._defaultViewName;
			_pageItemMetaInfo = other._pageItemMetaInfo;
			_isUserSelectable = other._isUserSelectable;
			_visibilityKind = other._visibilityKind;
			_requiredLicense = other._requiredLicense;
			_dontCachePageItem = other._dontCachePageItem;
			_dynamicSettings = new StringStringDictionary(other._dynamicSettings);
			// New list, but the same field definition instances are shared with the source, so
			// editing a field affects both.
			_fieldDefinitions = new List<WebStyleFieldDefinitionBase>(other._fieldDefinitions);
		}

		private void ensureOrderPositionsSet()
		{
			// Starting at -1 lets a first position of 0 stand as is; only values not above their
			// predecessor are raised.
			int lastOrderPosition = -1;
			int currentOrderPosition;
			int correctOrderPosition;
			foreach (WebStyleFieldDefinitionBase field in _fieldDefinitions) {
				currentOrderPosition = field.OrderPosition;
				if (currentOrderPosition <= lastOrderPosition) {
					correctOrderPosition = lastOrderPosition + 1;
					if (field.OrderPosition != correctOrderPosition) {
						field.OrderPosition = correctOrderPosition;
						CommitState = CommitState.Dirty;
					}
					lastOrderPosition = correctOrderPosition;
				} else {
					lastOrderPosition = currentOrderPosition;
				}
			}
		}

		/// <summary>
		/// Create an XML based value string
		/// </summary>
		/// <returns>String value with xml values</returns>
		private string storeFieldDefinitions()
		{
			XmlDocument doc = XmlHelper.CreateDocument();

			XmlElement styles = doc.CreateElement("styles");
			doc.AppendChild(styles);
			styles.SetAttribute("requiredLicense", Convert.ToString(_requiredLicense));
			styles.SetAttribute("dontCachePageItem", Convert.ToString(_dontCachePageItem));

			foreach (WebStyleFieldDefinitionBase field in _fieldDefinitions) {
				XmlElement fieldXml = doc.CreateElement("style");
				field.StoreValues(fieldXml);
				styles.AppendChild(fieldXml);
			}
			return doc.OuterXml;
		}
		protected void CheckEnsureNamesAdjusted()
		{
			// Runs only for a loaded style whose name changed other than by letter case; a
			// case-only rename updates nothing here.
			if (!string.IsNullOrEmpty(_loadedName) && string.Compare(_name, _loadedName, true) != 0) {
				// The rename is applied in this project, the smart objects project and the current
				// project; if two of these are the same project its update simply runs twice.
				List<WebProject> tmpWebProjects = new List<WebProject>() { WebProject, WebProject.SmartObjectsWebProject, WebProject.CurrentWebProject};
				foreach (WebProject tmpWebProject in tmpWebProjects) {
					WebProject.DataQuerier.ExecuteNonQuery(tmpWebProject.ConnectionString, @"UPDATE [PageItem] 
						SET [Style]=@NewStyleName 
						WHERE [Style]=@OldStyleName",
						WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@NewStyleName", _name), WebProject.DataQuerier.CreateParameter("@OldStyleName", _loadedName)),
						new DataCacheInformation("PageItem"));

					WebSettingsTemplateLink[] templateLinks = tmpWebProject.Settings.TemplateLinks;
					if (templateLinks != null) {
						foreach (WebSettingsTemplateLink templateLink in templateLinks) {
							// Item templates that refer to the style by name live in each linked
							// template project, so each is updated separately.
							doAdjustNameTemplate(templateLink.TemplateProject.ConnectionString);
						}
					}
					doAdjustNameTemplate(tmpWebProject.TemplateProjectsManager.SmartObjectsTemplateProject.ConnectionString);
				}
				// Only after every update has run is the new name accepted as loaded; an exception
				// before this leaves the rename pending for the next store.
				_loadedName = _name;
			}
		}

		private void doAdjustNameTemplate(SmartConnectionString connectionString)
		{
			WebProject.DataQuerier.ExecuteNonQuery(connectionString, @"UPDATE [ItemTemplate] 
				SET [ArticleStyle]=@NewStyleName 
				WHERE [ArticleStyle]=@OldStyleName",
				WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@NewStyleName", _name), WebProject.DataQuerier.CreateParameter("@OldStyleName", _loadedName)),
				new DataCacheInformation("ItemTemplate"));
		}

		#endregion

		/// <summary>
		/// Compares the current object to another object of same type.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public int CompareTo(object obj)
		{
			return CompareTo(obj as WebStyleBase);
		}
		/// <summary>
		/// Compares the current object to another object of same type.
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public int CompareTo(WebStyleBase other)
		{
			// A null or non-style object sorts as greater; a null _name on this side throws.
			if (other == null)
				return -1;
			int returnValue = _name.CompareTo(other._name);
			return returnValue;
		}

		public bool Equals(WebStyleBase other)
		{
			return this.CompareTo(other) == 0;
		}

		#region ICloneable Members

		public abstract object Clone();

		#endregion
	}
}
