using System;
using System.Data;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.LegacyRuntimeBase.App;
using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;
using ICloneableExtended = Ralvenor.EnterpriseLibrary.Common.ICloneableExtended;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes
{
	/// <summary>
	/// Represents an attribute.
	/// </summary>
	/// <remarks>
	/// 	<para>If an attribute belongs to a page, it is called non-global attribute.</para>
	/// 	<para>
	/// If an attribute has the boolean flag <see cref="Entail"/> set to true, 
	/// the <see cref="WebObjectBase.Inherits"/> flag is also automatically set to true.
	/// </para>
	/// </remarks>
	public class WebAttribute : WebEntityBase, IComparable, IComparable<WebAttribute>, IEquatable<WebAttribute>, ICloneableExtended, ISimpleNameValueStorage, IDynamicDialogPartProvider
	{
		/// <summary>
		/// Defaults to true, so new attributes are inherited unless told otherwise.
		/// </summary>
		private bool _entail = true;
		private string _categoryName;
		private NorvoFen.CommonInterfaces.StringStringDictionary _dynamicSettings;
		private WebArticleStyle _fieldStyle;
		private int _id;
		private bool _loadedFromDynamicSettings;
		private string _name;
		private NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages.WebPage _page;
		private int _pageID;
		private string _rawDynamicSettingsString;
		private string _uiName;
		private StringObjectDictionary _values = new StringObjectDictionary();
		
		

		public WebAttribute(NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.WebProject webProject)
			: base(webProject)
		{
			// The widget flag comes from the project and is copied at construction.
			this.IsWidgetAttribute = webProject.IsWidgetWebProject;
		}

		public WebAttribute(NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages.WebPage page)
			: base(page.WebProject)
		{
			this.IsWidgetAttribute = page.WebProject.IsWidgetWebProject;
			this._page = page;
			this._pageID = page.ID;
		}

		/// <summary>
		/// Gets a flag indicating if the attribute is meant to be a widget attribute.
		/// </summary>
		/// <value>True if the specified attribute is a widget attribute.</value>
		public bool IsWidgetAttribute
		{
			get;
			set;
		}

		public static string StandardCategoryName
		{
			get { return Properties.Resources.Str_WebAttribute_StandardCategoryName; }
		}
		#region Overrides of WebObjectBase

		

		/// <summary>
		/// Gets the attribute mode.
		/// </summary>
		/// <value>The attribute mode.</value>
		public AttributeMode Mode
		{
			get
			{
				// Having either a positive page ID or a page object makes the attribute
				// page-bound; the final return is reached only if neither holds.
				if (this._pageID <= 0 && this._page == null)
				{
					return AttributeMode.Global;
				}
				if (this._pageID > 0 || this._page != null)
				{
					return AttributeMode.Page;
				}
				return AttributeMode.Global;
			}
		}

		#endregion

		#region Overrides of WebEntityBase




		/// <summary>
		/// Gets a flag indicating if the object is empty.
		/// </summary>
		/// <value><b>True</b> when the <see cref="ID"/> is zero or less; <b>False</b> otherwise.</value>
		public override bool IsEmpty
		{
			get
			{
				return this._id <= 0;
			}
		}
		#endregion

		/// <summary>
		/// Gets the <see cref="WebPage"/> to which this attribute belongs to.
		/// </summary>
		/// <value>The <see cref="WebPage"/> to which this attribute belongs to.</value>
		public NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages.WebPage Page
		{
			get
			{
				// The page is fetched lazily by ID the first time it is needed and then kept.
				if ((this._page == null) && (this._pageID >= 1))
				{
					this._page = this.WebProject.PageManager.GetPageByID(this._pageID, default(DataCacheUsage));
				}
				return this._page;
			}
		}

		public NorvoFen.CommonInterfaces.StringStringDictionary DynamicSettings
		{
			get
			{
				return this._dynamicSettings;
			}
		}

		/// <summary>
		/// Gets the ID of the attribute.
		/// </summary>
		/// <value>The ID.</value>
		/// <remarks>The ID is read-only and is automatically set when the attribute is stored.</remarks>
		public int ID
		{
			get { return _id; }
		}

		

		

		/// <summary>
		/// Gets or sets the ID of the page to which the attribute belongs to.
		/// </summary>
		/// <value>The ID of the page to which the attribute belongs to.</value>
		public int PageID
		{
			get { return _pageID; }
			set { _pageID = value; }
		}

		/// <summary>
		/// Gets or sets the name of the category of the attribute.
		/// </summary>
		/// <value>The name of the category of the attribute.</value>
		public string CategoryName
		{
			get
			{
				if (string.IsNullOrEmpty(this._categoryName))
				{
					return StandardCategoryName;
				}
				return _categoryName;
			}
			set { _categoryName = value; }
		}

		/// <summary>
		/// Gets or sets the name of the attribute.
		/// </summary>
		/// <value>The name of the attribute.</value>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// Gets or sets the name for the user interface of the attribute.
		/// </summary>
		/// <value>The name for the user interface of the attribute.</value>
		public string UIName
		{
			get { return _uiName; }
			set { _uiName = value; }
		}

		/// <summary>
		/// Gets the name for the user interface of the attribute
		/// or the name, if no UI name is available.
		/// </summary>
		/// <value>The name for the user interface of the attribute
		/// or the name, if no UI name is available.</value>
		public string UINameIntelligent
		{
			get
			{
				var ret = UIName;
				if (!string.IsNullOrEmpty(ret))
				{
					return ret;
				}
				return Name;
			}
		}
		
		/// <summary>
		/// Gets the filter search string.
		/// </summary>
		/// <value>The filter search string.</value>
		public string FilterSearchString
		{
			get { return string.Format("{0} {1}", UINameIntelligent, CategoryName); }
		}

		/// <summary>
		/// Gets or sets the value of the attribute.
		/// </summary>
		/// <value>The value of the attribute.</value>
		public string Value
		{
			get
			{
				// The value is kept in _values under the key "value", the same key the default
				// field definition uses, so dialog edits and this property share one slot.
				if (!_values.ContainsKey("value"))
				{
					return null;
				}
				return ConvertHelper.ToString(_values["value"]);
			}
			set
			{
				_values["value"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a flag determining whether the attribute should be inherited to all
		/// direct and indirect child pages of the <see cref="Page"/> to which this attribute
		/// belongs to, in addition to the <see cref="Page"/> itself.
		/// </summary>
		/// <value>When true, the attribute should be inherited to all
		/// direct and indirect child pages of the <see cref="Page"/> to which this attribute
		/// belongs to, in addition to the <see cref="Page"/> itself; otherwise false.</value>
		/// <remarks>
		/// 	<para>
		/// If the attribute is a global attribute (i.e. <see cref="WebAttribute.Page"/> is not set),
		/// <b>this property is ignored</b>; i.e. global attributes are always inherited,
		/// no matter if this flag has been specified or not.
		/// </para>
		/// 	<para>
		/// 	<note type="inheritinfo">Attributes inherit the dependencies of the
		/// corresponding pages. For attributes which are not inherited, i.e.
		/// <see cref="Entail"/> is false, the page dependencies which are modified if the
		/// attribute is modified or created or deleted are:
		/// <list type="bullet">
		/// <item><term>Inherits</term></item>
		/// <item><term>Pages.Attribute</term></item>
		/// </list>
		/// Otherwise, if <see cref="Entail"/> is true, only
		/// <list type="bullet">
		/// <item><term>Inherits</term></item>
		/// </list>
		/// is added to the page dependencies on modification, creation, deletion.
		/// </note>
		/// </para>
		/// </remarks>
		public bool Entail
		{
			get
			{
				// A stored global attribute always reports true, whatever _entail holds; an
				// unsaved one (ID zero or less) reports its own flag.
				return _entail || (!IsEmpty && Mode == AttributeMode.Global);
			}
			set
			{
                _entail = value;
			}
		}

		/// <summary>
		/// Gets the field style.
		/// </summary>
		/// <value>The field style.</value>
		public WebArticleStyle FieldStyle
		{
			get
			{
				this.checkCreateFieldStyle();
				return this._fieldStyle;
			}
			internal set
			{
				// The lazy load runs before assigning, so it cannot later overwrite the assigned
				// style.
				this.checkCreateFieldStyle();
				this._fieldStyle = value;
			}
		}

		/// <summary>
		/// Compares the current instance with another object of the same type and returns an
		/// integer that indicates whether the current instance precedes, follows, or occurs
		/// in the same position in the sort order as the other object.
		/// </summary>
		/// <returns>
		/// A value that indicates the relative order of the objects being compared. The return
		/// value has these meanings: Value Meaning Less than zero This instance precedes <paramref name="obj"/> in the sort order. Zero This instance occurs in the same position in the sort order as <paramref name="obj"/>. Greater than zero This instance follows <paramref name="obj"/> in the sort order. 
		/// </returns>
		/// <param name="obj">An object to compare with this instance. </param>
		public int CompareTo(object obj)
		{
			return this.CompareTo(obj as WebAttribute);
		}

		/// <summary>
		/// Compares the current instance with another object of the same type and returns an
		/// integer that indicates whether the current instance precedes, follows, or occurs
		/// in the same position in the sort order as the other object.
		/// </summary>
		/// <returns>
		/// A value that indicates the relative order of the objects being compared. The return
		/// value has these meanings: Value Meaning Less than zero This instance precedes <paramref name="other"/> in the sort order. Zero This instance occurs in the same position in the sort order as <paramref name="other"/>. Greater than zero This instance follows <paramref name="other"/> in the sort order. 
		/// </returns>
		/// <param name="other">An object to compare with this instance. </param>
		public int CompareTo(WebAttribute other)
		{
			if (other == null)
			{
				// Null sorts after every attribute. Order and equality use only the name, compared
				// by ordinal, so two attributes with the same name on different pages are Equal.
				return -1;
			}
			var ret = string.CompareOrdinal(this._name, other._name);
			return ret;
		}

		#region IDynamicDialogPartProvider Members

		StringObjectDictionary IDynamicDialogPartProvider.ElementValues
		{
			get
			{
				return this._values;
			}
		}

		WebStyleBase IDynamicDialogPartProvider.ElementStyle
		{
			get
			{
				return this.FieldStyle;
			}
		}

		WebPageItem IDynamicDialogPartProvider.PageItem
		{
			get
			{
				return null;
			}
		}

		#endregion

		#region Implementation of IEquatable<WebAttribute>

		/// <summary>
		/// Indicates whether the current object is equal to another object of the same type.
		/// </summary>
		/// <returns>
		/// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
		/// </returns>
		/// <param name="other">An object to compare with this object.</param>
		public bool Equals(WebAttribute other)
		{
			return CompareTo(other) == 0;
		}
		#endregion

		#region Overrides of WebObjectBase

		/// <summary>
		/// Loads all attributes of an object.
		/// </summary>
		/// <param name="row">A <see cref="DataRow"/> to load the attributes from.
		/// Must not be null.</param>
		public override void Load(DataRow row)
		{
			base.Load(row);
			// Dynamic settings are kept raw here and parsed only when the field style is first
			// needed.
			DBHelper.ReadField(out this._id, row["ID"]);
			DBHelper.ReadField(out this._pageID, row["PageID"]);
			DBHelper.ReadField(out this._name, row["Name"]);
			DBHelper.ReadField(out this._entail, row["Entail"]);
			DBHelper.ReadField(out this._categoryName, row["Category"]);
			DBHelper.ReadField(out this._uiName, row["UIName"]);
			string v;
			DBHelper.ReadField(out v, row["Value"]);
			this.Value = v;
			DBHelper.ReadField(out this._rawDynamicSettingsString, row["DynamicSettings"]);
			// Clearing the flag makes the next style access parse the newly loaded raw settings.
			this._loadedFromDynamicSettings = false;
		}

		private void checkLoadFromDynamicSettings()
		{
			if (!this._loadedFromDynamicSettings)
			{
				this.loadFromDynamicSettings();
			}
		}

		private void loadFromDynamicSettings()
		{
			// Settings that were already parsed are kept, so in-memory edits are not replaced by
			// the raw string.
			if (this._dynamicSettings == null)
			{
				this._dynamicSettings = WebEntityBase.LoadDynamicSettings(this._rawDynamicSettingsString);
			}

			var xml = this._dynamicSettings.ContainsKey("StyleXml") ? this._dynamicSettings["StyleXml"] : null;
			if (!string.IsNullOrEmpty(xml))
			{
				this._fieldStyle = new WebArticleStyle(this.WebProject);
				var doc = XmlHelper.CreateDocument();
				// Characters that XML does not allow are removed first so LoadXml does not throw
				// on stored text.
				doc.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(xml));
				this._fieldStyle.LoadFromXml(doc);
			}
			this._loadedFromDynamicSettings = true;
		}

		private void checkCreateFieldStyle()
		{
			this.checkLoadFromDynamicSettings();
			if (this._fieldStyle == null)
			{
				this._fieldStyle = new WebArticleStyle(this.WebProject);
			}
			// A style with no field definitions gets one HTML editor field named "value", which
			// ties it to the Value slot in _values.
			if (this._fieldStyle.FieldDefinitions.Length <= 0)
			{
				var fd = new WebStyleFieldDefinitionHtmlSourceCodeEditor(this._fieldStyle);
				fd.Name = "value";
				this._fieldStyle.AddFieldDefinition(fd);
			}
			// The first field always shows the current UI name, or the name if that is empty.
			this._fieldStyle.FieldDefinitions[0].DisplayName = this.UINameIntelligent;
		}

		/// <summary>
		/// Stores the object to the data row.
		/// </summary>
		/// <param name="row">A <see cref="DataRow"/> to store the object into. May not be null.</param>
		/// <param name="storeInformation">The store information. May be null.</param>
		protected override void Store(DataRow row, StoreInformation storeInformation)
		{
			base.Store(row, storeInformation);
			if (string.IsNullOrEmpty(this._categoryName))
			{
				this._categoryName = WebAttribute.StandardCategoryName;
			}
			// A page ID of 0 with a page object attached takes the page's ID; a page ID still 0 is
			// written as DBNull, which makes the row global.
			var pageID = this._pageID;
			if (pageID == 0 && this.Page != null)
			{
				pageID = this.Page.ID;
			}
			// This must run before DynamicSettings is written below, so the current style XML is
			// part of what gets saved.
			this.storeToDynamicSettings(storeInformation);
			// A new GUID is written on every store, not only when the row is first inserted.
			row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
			row["PageID"] = DBHelper.WriteFieldInteger(pageID, 0, DBNull.Value);
			row["Name"] = DBHelper.WriteField(this._name);
			row["Value"] = DBHelper.WriteField(this.Value);
			row["Entail"] = DBHelper.WriteField(this._entail);
			row["Category"] = DBHelper.WriteField(this._categoryName);
            row["UIName"] = DBHelper.WriteField(this._uiName);
            row["DynamicSettings"] = DBHelper.WriteField(WebEntityBase.StoreDynamicSettings(this._dynamicSettings ?? WebEntityBase.LoadDynamicSettings(this._rawDynamicSettingsString)));
		}

		private void storeToDynamicSettings(StoreInformation storeInformation)
		{
			// The style is written back only if it was parsed, so raw settings that were never
			// touched are left unchanged.
			if (this._loadedFromDynamicSettings)
			{
				if (this._dynamicSettings == null)
				{
					this._dynamicSettings = WebEntityBase.LoadDynamicSettings(this._rawDynamicSettingsString);
				}
				this._dynamicSettings["StyleXml"] = this.FieldStyle.StoreToXml(storeInformation).OuterXml;
			}
		}

		/// <summary>
		/// Stores the object to data storage.
		/// </summary>
		/// <param name="storeInformation">The store information. May be null.</param>
		public override void Store(StoreInformation storeInformation)
		{
			if (this.WebProject.IsReadOnly)
			{
				return;
			}
			base.Store(storeInformation);
			if (storeInformation == null || storeInformation.MustCheckDependencies)
			{
				this.WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeStore, storeInformation);
			}

			var sql = @"SELECT * FROM [Attribute] WHERE [ID]={0}";
			// _id is an int, so formatting it into the SQL inserts only digits. An ID of 0 matches
			// no row, so a new row is added.
			sql = string.Format(sql, this._id);
			using (var updater = this.WebProject.DataQuerier.CreateUpdater())
			{
				updater.Open(new DataCacheInformation("Attribute"), sql);
				var row = updater.CheckGetOrAddNewRow();
				this.Store(row, storeInformation);
				// Update passes _id by ref, so a newly inserted row gives this attribute its
				// generated ID.
				updater.Update(ref this._id, "Attribute");
			}

			if (storeInformation == null || storeInformation.MustCheckDependencies)
			{
				this.WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterStore, storeInformation);
			}
			((IActivatableCache)this.WebProject.AttributeManager).ClearCache();
		}

		/// <summary>
		/// Deletes the object from data storage.
		/// </summary>
		/// <param name="storeInformation">The store information. May be null.</param>
		public override void Delete(StoreInformation storeInformation)
		{
			if (this.WebProject.IsReadOnly)
			{
				return;
			}
			base.Delete(storeInformation);
			if (storeInformation == null || storeInformation.MustCheckDependencies)
			{
				this.WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete, storeInformation);
			}
			var sql = @"DELETE FROM [Attribute] 
				WHERE [ID]=@ID";
			var parameters = this.WebProject.DataQuerier.CreateParameterCollection(this.WebProject.DataQuerier.CreateParameter("@ID", ID));
			this.WebProject.DataQuerier.ExecuteNonQuery(sql, parameters, new DataCacheInformation("Attribute"));

			if (storeInformation == null || storeInformation.MustCheckDependencies)
			{
				this.WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterDelete, storeInformation);
			}
		}

		/// <summary>
		/// Validates the object before storing.
		/// </summary>
		/// <exception cref="ValidationException">Will be thrown when the validation fails.</exception>
		public override void Validate()
		{
			if (string.IsNullOrEmpty(this._name))
			{
				throw new ValidationException(Properties.Resources.Str_WebAttribute_TheAttributeMustHaveAName);
			}
			base.Validate();
		}
		#endregion

		/// <summary>
		/// Resets the ID of the attribute to zero.
		/// </summary>
		public void ResetID()
		{
			this._id = 0;
		}

		/// <summary>
		/// Copies the properties of the source object to the current object.
		/// </summary>
		/// <param name="source">The object that serves as the source; i.e. the object to clone the properties from.</param>
		/// <param name="storeInformation">A <see cref="StoreInformation"/> about external modifications.</param>
		public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			base.CopyFrom(source, storeInformation);
			var other = source as WebAttribute;
			if (other != null)
			{
				this._fieldStyle = null;
				// Writes the source's current style into its settings first, so the copied raw
				// string is up to date.
				other.storeToDynamicSettings(storeInformation);
				this._rawDynamicSettingsString = other._rawDynamicSettingsString;
				this._page = other._page;
				this._id = other._id;
				this._pageID = other._pageID;
				this._categoryName = other._categoryName;
				this._uiName = other._uiName;
				this._name = other._name;
				this._entail = other._entail;
				// The dictionaries are copied, so edits to the clone do not change the source.
				this._values = new StringObjectDictionary(other._values);
				this._dynamicSettings = other._dynamicSettings == null ? null : new StringStringDictionary(other._dynamicSettings);
				this.IsWidgetAttribute = other.IsWidgetAttribute;
				this._loadedFromDynamicSettings = false;
				// Parses the copied settings at once, rebuilding a separate field style for this
				// instance.
				this.loadFromDynamicSettings();
			}
		}

		public object Clone(StoreInformation storeInformation)
		{
			var clone = new WebAttribute(this.WebProject);
			clone.CopyFrom(this, storeInformation);
			return clone;
		}

		/// <summary>
		/// Mark this attribute as not empty.
		/// </summary>
		public void MarkAsNonEmpty()
		{
			// Any positive ID makes IsEmpty false, which for a global attribute also forces Entail
			// to true; int.MaxValue - 1 is used as the marker value here.
			this._id = int.MaxValue - 1;
		}
	}
}
