/*
 * A named attribute in the [Attribute] table that is global or bound to a page, with one text
 * value kept under the "value" key of a value dictionary. Load reads the row columns and then
 * unpacks the DynamicSettings string into edit and delete flags, a description and optional field
 * style XML. Store(row) packs these back into the settings before writing the columns. Store()
 * writes through an updater, logs the change and clears the attribute manager's cache. The value
 * dictionary and FieldStyle are also handed to dialogs through IDynamicDialogPartProvider, and
 * comparison and equality look only at the name.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBusinessLogic.Code.Scripting;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.ChangeLog;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Qualification;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Script;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Automation;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Properties;
using Zeta.EnterpriseLibrary;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Common;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBase.Code.App;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Caching;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Automation.Actions;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Attributes
{
	[ComVisible(true)]
	public class WebAttribute : WebEntityBase, IComparable, IComparable<WebAttribute>, IEquatable<WebAttribute>, ICloneable, ISimpleNameValueStorage, IDynamicDialogPartProvider
	{
		private WebPage _page;
		private int _id;
		private int _pageID;
		private string _categoryName;
		private string _name;
		/// <summary>
		/// Holds the attribute's value under the key "value", the same name given to the default
		/// field in checkCreateFieldStyle; dialogs read and write this instance directly through
		/// ElementValues.
		/// </summary>
		private StringObjectDictionary _values = new StringObjectDictionary();
		private bool _entail = true;
		/// <summary>
		/// These four flags live only in _dynamicSettings in the database; loadFromDynamicSettings
		/// sets them and storeToDynamicSettings writes them back.
		/// </summary>
		private bool _canEditName;
		private bool _canEditValue;
		private bool _canEditDescription;
		private bool _canDelete;
		private string _description;
		private WebArticleStyle _fieldStyle;
		/// <summary>
		/// String map persisted whole in the DynamicSettings column; it also carries the
		/// description and the field style XML.
		/// </summary>
		private StringStringDictionary _dynamicSettings = new StringStringDictionary();

		public WebAttribute(WebProject webProject): base(webProject)
		{
		}
		/// <summary>
		/// Taking the page's ID here makes Mode report Page even before the page is stored.
		/// </summary>
		public WebAttribute(WebPage page): base(page.WebProject)
		{
			_page = page;
			_pageID = page.ID;
		}

		public override void Load(System.Data.DataRow row)
		{
			base.Load(row);

			DBHelper.ReadField(out _id, row["ID"]);
			DBHelper.ReadField(out _pageID, row["PageID"]);
			DBHelper.ReadField(out _name, row["Name"]);
			DBHelper.ReadField(out _entail, row["Entail"]);
			DBHelper.ReadField(out _categoryName, row["Category"]);
			string value;
			DBHelper.ReadField(out value, row["Value"]);
			// Goes through the Value setter so the text lands under the "value" key that Value and
			// the dialog read.
			Value = value;
			string dynamicSettings;
			DBHelper.ReadField(out dynamicSettings, row["DynamicSettings"]);
			// The settings dictionary must be replaced before loadFromDynamicSettings runs, or the
			// flags would come from the previous settings.
			_dynamicSettings = LoadDynamicSettings(dynamicSettings);
			this.loadFromDynamicSettings();
		}

		/// <summary>
		/// A missing key gives null, and true is passed as the fallback, so an attribute without
		/// saved settings is fully editable and deletable. If StyleXml is missing or empty,
		/// _fieldStyle keeps its current value, which is null on a newly built attribute.
		/// </summary>
		private void loadFromDynamicSettings()
		{
			_canEditName = ConvertHelper.ToBoolean(_dynamicSettings.ContainsKey("CanEditName") ? _dynamicSettings["CanEditName"] : null, true);
			_canEditValue = ConvertHelper.ToBoolean(_dynamicSettings.ContainsKey("CanEditValue") ? _dynamicSettings["CanEditValue"] : null, true);
			_canEditDescription = ConvertHelper.ToBoolean(_dynamicSettings.ContainsKey("CanEditDescription") ? _dynamicSettings["CanEditDescription"] : null, true);
			_canDelete = ConvertHelper.ToBoolean(_dynamicSettings.ContainsKey("CanDelete") ? _dynamicSettings["CanDelete"] : null, true);
			_description = _dynamicSettings.ContainsKey("Description") ? _dynamicSettings["Description"] : null;
			string styleXml = _dynamicSettings.ContainsKey("StyleXml") ? _dynamicSettings["StyleXml"] : null;
			if (!string.IsNullOrEmpty(styleXml))
			{
				_fieldStyle = new WebArticleStyle(WebProject);
				XmlDocument document = XmlHelper.CreateDocument();
				// Strips characters XML does not allow, because XmlDocument.LoadXml throws on
				// them.
				string cleaned = NorvoFen.RuntimeBusinessLogic.Code.Template.NorvoFenXmlHelper.CleanInvalidXmlCharacters(styleXml);
				document.LoadXml(cleaned);
				_fieldStyle.LoadFromXml(document);
			}
		}

		/// <summary>
		/// Ensures FieldStyle is never null and always has at least one field. A style with no
		/// definitions gets an HTML source code editor named "value", so a dialog built from the
		/// style edits the same key that Value uses.
		/// </summary>
		private void checkCreateFieldStyle()
		{
			if (_fieldStyle == null)
			{
				_fieldStyle = new WebArticleStyle(WebProject);
			}
			if (_fieldStyle.FieldDefinitions.Length <= 0)
			{
				var fieldDefinition = new NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions.WebStyleFieldDefinitionHtmlSourceCodeEditor(_fieldStyle);
				fieldDefinition.Name = "value";
				_fieldStyle.AddFieldDefinition(fieldDefinition);
			}
		}

		public override void Store(System.Data.DataRow row)
		{
			base.Store(row);

			// Also sets the field, so after storing, the attribute keeps the standard category
			// name instead of an empty one.
			if (string.IsNullOrEmpty(_categoryName))
			{
				_categoryName = StandardCategoryName;
			}
			int pageID = _pageID;
			// Covers a page that had ID 0 when the attribute was built; if that page was later
			// stored as ID 17, the row gets 17.
			if ((pageID == 0) && (Page != null))
			{
				pageID = Page.ID;
			}

			// Must run before the DynamicSettings column is written, so the flags, description and
			// style saved are the current ones.
			this.storeToDynamicSettings();

			// A new GUID is written on every store, including updates.
			row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
			row["PageID"] = DBHelper.WriteFieldInteger(pageID, 0, DBNull.Value);
			row["Name"] = DBHelper.WriteField(_name);
			row["Value"] = DBHelper.WriteField(this.Value);
			row["Entail"] = DBHelper.WriteField(_entail);
			row["Category"] = DBHelper.WriteField(_categoryName);
			row["DynamicSettings"] = DBHelper.WriteField(StoreDynamicSettings(_dynamicSettings));
		}

		/// <summary>
		/// Flags are written with Convert.ToString, giving "True" or "False". Reading FieldStyle
		/// creates the default style when none exists, so StyleXml is always written.
		/// </summary>
		private void storeToDynamicSettings()
		{
			_dynamicSettings["CanEditName"] = Convert.ToString(_canEditName);
			_dynamicSettings["CanEditValue"] = Convert.ToString(this.CanEditValue);
			_dynamicSettings["CanEditDescription"] = Convert.ToString(this.CanEditDescription);
			_dynamicSettings["CanDelete"] = Convert.ToString(this.CanDelete);
			_dynamicSettings["Description"] = this.Description;
			_dynamicSettings["StyleXml"] = this.FieldStyle.StoreToXml().OuterXml;
		}

		[ProducerScripting]
		public override void Store()
		{
			base.Store();

			using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
			{
				// For an attribute not yet stored, _id is 0 here; the row then comes from
				// CheckGetOrAddNewRow.
				updater.Open(new DataCacheInformation("Attribute"),
					string.Format(
@"SELECT * 
						FROM [Attribute] 
						WHERE [ID]={0}"
						,
					_id));
				System.Data.DataRow row = updater.CheckGetOrAddNewRow();
				Store(row);

				// Read before Update because IsEmpty depends on _id, which Update receives by
				// reference.
				bool isNew = IsEmpty;

				updater.Update(ref _id, "Attribute");
				WriteChangeLogEntry(isNew ? WebChangeLogOperationType.New : WebChangeLogOperationType.Update);
			}
			((IActivatableCache)WebProject.AttributeManager).ClearCache();
			NotifyWebEntityStored();
		}

		[ProducerScripting]
		public override void Delete()
		{
			base.Delete();

			WebProject.DataQuerier.ExecuteNonQuery(
@"DELETE FROM [Attribute] 
				WHERE [ID]=@ID",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@ID", ID)
					),
				new DataCacheInformation("Attribute"));
			WriteChangeLogEntry(WebChangeLogOperationType.Delete);
		}

		/// <summary>
		/// Matching is exact and case-sensitive; null, "Page" or any other text gives Global.
		/// </summary>
		public static AttributeMode GetModeFromString(string mode)
		{
			if (mode == "global")
			{
				return AttributeMode.Global;
			}
			else if (mode == "page")
			{
				return AttributeMode.Page;
			}
			else
			{
				return AttributeMode.Global;
			}
		}

		/// <summary>
		/// Returns the symbolic name attached to the enum member rather than the member's
		/// identifier.
		/// </summary>
		public static string GetStringFromMode(AttributeMode mode)
		{
			return SymbolicNameAttribute.GetSymbolicName(mode);
		}

		public static string StandardCategoryName
		{
			get
			{
				return Resources.Str_WebAttribute_StandardCategoryName;
			}
		}

		public static string TeaserCategoryName
		{
			get
			{
				return Resources.Str_WebAttribute_TeaserCategoryName;
			}
		}

		[ProducerScripting]
		public AttributeMode Mode
		{
			// Page when either a page ID above zero or a page object is present: _pageID 5 with no
			// page gives Page, _pageID 0 with no page gives Global.
			get
			{
				if (_pageID <= 0 && _page == null)
				{
					return AttributeMode.Global;
				}
				else if (_pageID > 0 || _page != null)
				{
					return AttributeMode.Page;
				}
				else
				{
					return AttributeMode.Global;
				}
			}
		}

		[ProducerScripting]
		public override bool IsEmpty
		{
			// An ID of zero or less means the attribute was never stored, or ResetID cleared its
			// ID.
			get
			{
				return _id <= 0;
			}
		}

		[ProducerScripting]
		public WebPage Page
		{
			get
			{
				return _page;
			}
		}

		public StringStringDictionary DynamicSettings
		{
			get
			{
				return _dynamicSettings;
			}
		}
		[ProducerScripting]
		public int ID
		{
			get
			{
				return _id;
			}
		}
		[ProducerScripting]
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
		[ProducerScripting]
		public string CategoryName
		{
			get
			{
				// An empty category reads as the standard name, but the field stays empty until
				// Store fills it in.
				if (string.IsNullOrEmpty(_categoryName))
				{
					return StandardCategoryName;
				}
				return _categoryName;
			}
			set
			{
				_categoryName = value;
			}
		}
		[ProducerScripting]
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}
		[ProducerScripting]
		public string Value
		{
			get
			{
				// Null when no value was ever set; ConvertHelper.ToString covers non-string
				// objects a dialog may have put under "value".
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
		[ProducerScripting]
		public bool Entail
		{
			// A stored global attribute always reports true here. Store writes the raw _entail
			// field, not this result.
			get
			{
				//Hack-Impl, to assure that attr with id exists are always stored. 
				return _entail || (!IsEmpty && (Mode == AttributeMode.Global));
			}
			set
			{
				_entail = value;
			}
		}

		public bool CanEditValue
		{
			get
			{
				return _canEditValue;
			}
			set
			{
				_canEditValue = value;
			}
		}
		public bool CanEditDescription
		{
			get
			{
				return _canEditDescription;
			}
			set
			{
				_canEditDescription = value;
			}
		}
		public bool CanDelete
		{
			get
			{
				return _canDelete;
			}
			set
			{
				_canDelete = value;
			}
		}
		[ProducerScripting]
		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}
		/// <summary>
		/// Creates the style and its default "value" field on first access, so callers never get
		/// null.
		/// </summary>
		public WebArticleStyle FieldStyle
		{
			get
			{
				this.checkCreateFieldStyle();
				return _fieldStyle;
			}
		}

		public string ValueExcerptForDisplay
		{
			// Line breaks become spaces, and each double-space pass halves a run of spaces: four
			// spaces become two, then one. Text longer than 200 characters is cut to 200 and "..."
			// is added, giving at most 203.
			get
			{
				// A value that was never set is null here and is treated as an empty string.
				string ret = this.Value ?? string.Empty;
				ret = ret.Replace("\r\n", " ");
				ret = ret.Replace("\r", " ");
				ret = ret.Replace("\n", " ");
				ret = ret.Replace("  ", " ");
				ret = ret.Replace("  ", " ");
				if (ret.Length > 200)
				{
					ret = ret.Substring(0, 200) + "...";
				}
				return ret;
			}
		}

		public override void Validate()
		{
			// The name is required before base validation runs, because comparison and equality
			// depend on it.
			if (string.IsNullOrEmpty(_name))
			{
				throw new ValidationException(
					Resources.Str_WebAttribute_TheAttributeMustHaveAName);
			}

			base.Validate();
		}

		public void ResetID()
		{
			// Makes IsEmpty true, so the next Store() selects by ID 0 and logs the change as New.
			_id = 0;
		}

		#region IComparable Members

		public int CompareTo(object obj)
		{
			// Any object that is not a WebAttribute becomes null and compares as -1.
			return CompareTo(obj as WebAttribute);
		}

		#endregion

		#region IComparable<WebAttribute> Members

		public int CompareTo(WebAttribute other)
		{
			// A null other sorts after this attribute; this attribute's own name must not be null,
			// or _name.CompareTo throws NullReferenceException.
			if (other == null)
			{
				return -1;
			}

			int ret = _name.CompareTo(other._name);
			return ret;
		}

		#endregion

		#region IEquatable<WebAttribute> Members

		/// <summary>
		/// Two attributes with the same name are equal even when their IDs, pages or values differ.
		/// </summary>
		public bool Equals(WebAttribute other)
		{
			return this.CompareTo(other) == 0;
		}

		#endregion

		#region ICloneable Members

		public object Clone()
		{
			// CopyFrom also copies the ID and page, so storing the clone updates the source's row
			// unless ResetID is called first.
			var ret = new WebAttribute(WebProject);
			ret.CopyFrom(this);
			return ret;
		}

		public override void CopyFrom(DBObjectBase source)
		{
			base.CopyFrom(source);
			var src = source as WebAttribute;
			if (src != null)
			{
				// Clearing the style and refreshing the source's settings lets
				// loadFromDynamicSettings rebuild this attribute's own style from the source's
				// current XML instead of sharing the source's style object. This also writes into
				// the source's settings and may create its default style.
				_fieldStyle = null;
				src.storeToDynamicSettings();
				this._page = src._page;
				this._id = src._id;
				this._pageID = src._pageID;
				this._categoryName = src._categoryName;
				this._name = src._name;
				this._entail = src._entail;
				this._canEditName = src._canEditName;
				this._canEditValue = src._canEditValue;
				this._canEditDescription = src._canEditDescription;
				this._canDelete = src._canDelete;
				this._description = src._description;
				// New dictionary instances are built from the source's, rather than taking the
				// source's own instances.
				this._values = new StringObjectDictionary(src._values);
				this._dynamicSettings = new StringStringDictionary(src._dynamicSettings);
				this.loadFromDynamicSettings();
			}
		}

		#endregion

		#region IDynamicDialogPartProvider Members

		WebStyleBase IDynamicDialogPartProvider.ElementStyle
		{
			// The dialog gets FieldStyle, including its default "value" field, paired with _values
			// below, so edits go straight into Value.
			get { return this.FieldStyle; }
		}

		StringObjectDictionary IDynamicDialogPartProvider.ElementValues
		{
			get { return _values; }
		}

		WebPageItem IDynamicDialogPartProvider.PageItem
		{
			get { return null;  }
		}

		#endregion
	}
}
