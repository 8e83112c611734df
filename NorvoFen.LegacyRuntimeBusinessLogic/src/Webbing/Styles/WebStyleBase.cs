/*
 * Abstract base for a style entity persisted as one DataRow, with typed properties layered over a
 * few scalar fields and a string dictionary of dynamic settings. Load reads the row, parses the
 * FieldDefs XML into a sorted, position-normalized list of field definitions, and records the
 * loaded name. Store writes the row back, rebuilding that XML. Field-definition helpers edit,
 * renumber and flatten the list, where groups nest their own children. CheckEnsureNamesAdjusted
 * compares the current name with the loaded one and rewrites page items and template references
 * after a rename.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.LicensingV12;
using NorvoFen.LegacyRuntimeBase.Images;
using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Styles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Common.Collections;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using ICloneableExtended = Ralvenor.EnterpriseLibrary.Common.ICloneableExtended;


namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles
{
	/// <summary>
	/// Styles order by NormalOrderPosition, then by ordinal name, and Equals(WebStyleBase) is
	/// defined as CompareTo returning 0, so two styles with the same position and name count as
	/// equal whatever their IDs.
	/// </summary>
	[DebuggerDisplay("Name = {Name}, ID = {ID}")]
	public abstract class WebStyleBase : WebEntityBase, IComparable, IComparable<WebStyleBase>, IEquatable<WebStyleBase>, ISimpleNameValueStorage, ICloneableExtended
	{
		#region Fields

		private string _name;
		/// <summary>
		/// Name as read by Load or last reset; CheckEnsureNamesAdjusted uses it as the old name to
		/// detect a rename and to find the rows and template attributes to rewrite.
		/// </summary>
		private string _loadedName;
		private string _childCategoryInternalName;
		private string _description;
		private bool _includePageItemInRssFeed;
		private bool _isExplicitInlineEditingStyle;
		private string _defaultViewName;
		private PageItemMetaInfo _pageItemMetaInfo;
		/// <summary>
		/// Backing store for most properties below; Load and CopyFrom replace the whole dictionary,
		/// so a reference taken earlier from DynamicSettings stops reflecting this style
		/// afterwards.
		/// </summary>
		private StringStringDictionary _dynamicSettings = new StringStringDictionary();
		/// <summary>
		/// Holds only top-level definitions; group definitions keep their own children, reached
		/// through GetChildren.
		/// </summary>
		private List<WebStyleFieldDefinitionBase> _fieldDefinitions = new List<WebStyleFieldDefinitionBase>();
		private bool _isUserSelectable = true;
		private WebStyleVisibilityKind _visibilityKind;
		/// <summary>
		/// Kept as an int so XmlHelper can fill it; it is read from and written to the root element
		/// of the FieldDefs XML, not a column of its own.
		/// </summary>
		private int _requiredFeature;
		/// <summary>
		/// Like _requiredFeature, this travels as an attribute on the FieldDefs root element rather
		/// than in its own column.
		/// </summary>
		private bool _dontCachePageItem;
		#endregion

		#region Constructors

		protected WebStyleBase(WebProject webProject) : base(webProject) { }
		
		#endregion

		#region Properties

		public override bool IsEmpty { get { return string.IsNullOrEmpty(_name); } }

		public string Name { get { return _name; } set { _name = value; } }

		public string RootCategoryInternalName
		{
			// Unlike ChildCategoryInternalName, which has its own CategoryName column, this value
			// exists only inside the dynamic settings.
			get { return _dynamicSettings["RootCategoryInternalName"]; }
			set { _dynamicSettings["RootCategoryInternalName"] = value; }
		}

		public string ChildCategoryInternalName { get { return _childCategoryInternalName; } set { _childCategoryInternalName = value; } }

		public string UIName
		{
			get { return _dynamicSettings["UIName"]; }
			set { _dynamicSettings["UIName"] = value; }
		}

		public string[] AllowedAreaNames
		{
			get
			{
				// Stored as one semicolon-joined string; "Main;;Side" reads back as ["Main",
				// "Side"] because empty entries are dropped, and an empty array is written as ""
				// and reads back as an empty array.
				var v = _dynamicSettings["AllowedAreaNames"];
				if (!string.IsNullOrEmpty(v))
					return v.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
				return new string[0];
			}
			set { _dynamicSettings["AllowedAreaNames"] = value == null ? null : string.Join(";", value); }
		}

		public string UINameIntelligent
		{
			get
			{
				// Falls back to Name when UIName is null or empty.
				var result = UIName;
				if (!string.IsNullOrEmpty(result)) return result;
				return Name;
			}
		}

		public string Description { get { return _description; } set { _description = value; } }

		public bool IncludePageItemInRssFeed { get { return _includePageItemInRssFeed; } set { _includePageItemInRssFeed = value; } }

		public bool CanEntail
		{
			get
			{
				// true is passed as the default here, unlike flags such as TreatAsWidget; values
				// are written with the invariant culture as "True" or "False".
				return ConvertHelper.ToBoolean(DynamicSettings["CanEntail"], true);
			}
			set { DynamicSettings["CanEntail"] = value.ToString(CultureInfo.InvariantCulture); }
		}

		public bool IsExplicitInlineEditingStyle { get { return _isExplicitInlineEditingStyle; } set { _isExplicitInlineEditingStyle = value; } }

		public bool TreatAsWidget
		{
			get
			{
				return ConvertHelper.ToBoolean(DynamicSettings["TreatAsWidget"]);
			}
			set { DynamicSettings["TreatAsWidget"] = value.ToString(CultureInfo.InvariantCulture); }
		}

		public string DefaultItemTemplateName
		{
			get { return _defaultViewName; }
			set
			{
				_defaultViewName = value;
			}
		}

		public PageItemMetaInfo PageItemMetaInfo
		{
			get { return _pageItemMetaInfo; }
			set
			{
				_pageItemMetaInfo = value;
			}
		}

		public string PageItemMetaInfoInternalInformation
		{
			get
			{
				// Looks up the details attribute attached to the current enum value.
				return PageItemMetaInfoDetailsAttribute.Get(_pageItemMetaInfo).InternalInformation;
			}
		}

		public PageItemMetaInfoDetailsAttribute PageItemMetaInfoDetails
		{
			get
			{
				return PageItemMetaInfoDetailsAttribute.Get(PageItemMetaInfo);
			}
		}

		public WebStyleFieldDefinitionBase[] FieldDefinitions
		{
			get
			{
				// Returns a copy of the list, so changing the array does not change the style; use
				// AddFieldDefinition or DeleteFieldDefinition instead.
				return _fieldDefinitions.ToArray();
			}
		}

		public bool IsUserSelectable { get { return _isUserSelectable; } set { _isUserSelectable = value; } }

		public bool IncludeInSearchIndex
		{
			get { return ConvertHelper.ToBoolean(DynamicSettings["IncludeInSearchIndex"], true); }
			set { DynamicSettings["IncludeInSearchIndex"] = value.ToString(CultureInfo.InvariantCulture); }
		}

		public StringStringDictionary DynamicSettings { get { return _dynamicSettings; } }

		public WebStyleVisibilityKind VisibilityKind { get { return _visibilityKind; } set { _visibilityKind = value; } }

		public FeatureTypes RequiredFeature { get { return (FeatureTypes)_requiredFeature; } set { _requiredFeature = (int)value; } }

		public bool DontCachePageItem { get { return _dontCachePageItem; } set { _dontCachePageItem = value; } }

		public DialogSizeType DialogWidthType
		{
			// Stored as the enum's integer in text; 0, the default, is Pixel.
			get { return (DialogSizeType)ConvertHelper.ToInt32(DynamicSettings["DialogWidthType"], 0); }
			set { DynamicSettings["DialogWidthType"] = ((int)value).ToString(CultureInfo.InvariantCulture); }
		}

		public int DialogWidthValue
		{
			get { return ConvertHelper.ToInt32(DynamicSettings["DialogWidthValue"]); }
			set { DynamicSettings["DialogWidthValue"] = value.ToString(CultureInfo.InvariantCulture); }
		}

		public bool UseDialogWidth
		{
			get { return ConvertHelper.ToBoolean(DynamicSettings["UseDialogWidth"]); }
			set { DynamicSettings["UseDialogWidth"] = value.ToString(CultureInfo.InvariantCulture); }
		}

		public DialogSizeType DialogHeightType
		{
			get { return (DialogSizeType)ConvertHelper.ToInt32(DynamicSettings["DialogHeightType"], 0); }
			set { DynamicSettings["DialogHeightType"] = ((int)value).ToString(CultureInfo.InvariantCulture); }
		}

		public int DialogHeightValue
		{
			get { return ConvertHelper.ToInt32(DynamicSettings["DialogHeightValue"]); }
			set { DynamicSettings["DialogHeightValue"] = value.ToString(CultureInfo.InvariantCulture); }
		}

		public bool UseDialogHeight
		{
			get { return ConvertHelper.ToBoolean(DynamicSettings["UseDialogHeight"]); }
			set { DynamicSettings["UseDialogHeight"] = value.ToString(CultureInfo.InvariantCulture); }
		}

		public bool LimitArticleUsageCount
		{
			get { return ConvertHelper.ToBoolean(DynamicSettings["LimitArticleUsageCount"]); }
			set { DynamicSettings["LimitArticleUsageCount"] = value.ToString(CultureInfo.InvariantCulture); }
		}

		public int MaxArticleUsageCount
		{
			get { return ConvertHelper.ToInt32(DynamicSettings["MaxArticleUsageCount"]); }
			set { DynamicSettings["MaxArticleUsageCount"] = value.ToString(CultureInfo.InvariantCulture); }
		}

		public string AlternativeDialogCaption
		{
			get { return DynamicSettings["AlternativeDialogCaption"]; }
			set { DynamicSettings["AlternativeDialogCaption"] = value; }
		}

		public string RawDefaults
		{
			get { return DynamicSettings["RawDefaults"]; }
			set { DynamicSettings["RawDefaults"] = value; }
		}

		public StyleDefault[] Defaults
		{
			// Parsed again from RawDefaults on every access, so GetDefault and GetDefaultList
			// reparse each time they are called.
			get { return StyleDefaultHelper.MakeDefaults(StyleDefaultHelper.MakeDefaultLines(RawDefaults)); }
		}

		public bool UserCanResizeDialog
		{
			get { return ConvertHelper.ToBoolean(DynamicSettings["UserCanResizeDialog"], true); }
			set { DynamicSettings["UserCanResizeDialog"] = value.ToString(CultureInfo.InvariantCulture); }
		}

		public OverflowYType OverflowYValueType
		{
			get { return (OverflowYType)ConvertHelper.ToInt32(DynamicSettings["OverflowYType"], 0); }
			set { DynamicSettings["OverflowYType"] = ((int)value).ToString(CultureInfo.InvariantCulture); }
		}

		public int OverflowYValue
		{
			get { return ConvertHelper.ToInt32(DynamicSettings["OverflowYValue"]); }
			set { DynamicSettings["OverflowYValue"] = value.ToString(CultureInfo.InvariantCulture); }
		}

		public bool UseOverflowYScrolling
		{
			get { return ConvertHelper.ToBoolean(DynamicSettings["UseOverflowYScrolling"]); }
			set { DynamicSettings["UseOverflowYScrolling"] = value.ToString(CultureInfo.InvariantCulture); }
		}

		public bool HideMainLabel
		{
			get { return ConvertHelper.ToBoolean(DynamicSettings["HideMainLabel"]); }
			set { DynamicSettings["HideMainLabel"] = value.ToString(CultureInfo.InvariantCulture); }
		}

		public bool NameRequired
		{
			get { return ConvertHelper.ToBoolean(DynamicSettings["NameRequired"]); }
			set { DynamicSettings["NameRequired"] = value.ToString(CultureInfo.InvariantCulture); }
		}

		public bool HideHeadlineControl
		{
			get { return ConvertHelper.ToBoolean(DynamicSettings["HideHeadlineControl"]); }
			set { DynamicSettings["HideHeadlineControl"] = value.ToString(CultureInfo.InvariantCulture); }
		}

		public bool RemoveLineAfter
		{
			get { return ConvertHelper.ToBoolean(DynamicSettings["RemoveLineAfter"]); }
			set { DynamicSettings["RemoveLineAfter"] = value.ToString(CultureInfo.InvariantCulture); }
		}

		public bool AllowExpandOnlyOneGroup
		{
			get { return ConvertHelper.ToBoolean(DynamicSettings["AllowExpandOnlyOneGroup"]); }
			set { DynamicSettings["AllowExpandOnlyOneGroup"] = value.ToString(CultureInfo.InvariantCulture); }
		}

		public bool IsLruCapable
		{
			get
			{
				return ConvertHelper.ToBoolean(DynamicSettings["IsLruCapable"], true);
			}
			set { DynamicSettings["IsLruCapable"] = value.ToString(CultureInfo.InvariantCulture); }
		}

		public int NormalOrderPosition
		{
			get { return ConvertHelper.ToInt32(DynamicSettings["NormalOrderPosition"], 0); }
			set { DynamicSettings["NormalOrderPosition"] = value.ToString(CultureInfo.InvariantCulture); }
		}

		#endregion

		#region Methods

		public abstract object Clone(StoreInformation storeInformation, WebProject destinationProject);

		public int CompareTo(object obj)
		{
			return CompareTo(obj as WebStyleBase);
		}

		public int CompareTo(WebStyleBase other)
		{
			// A null argument, or a non-style passed to CompareTo(object), yields -1, placing this
			// style before it.
			if (other == null) return -1;

			// Positions 1 and 2 give -1 directly; only when positions match, e.g. both 0 with
			// names "A" and "B", does the ordinal name comparison decide.
			var orderCompResult = NormalOrderPosition.CompareTo(other.NormalOrderPosition);
			if (orderCompResult == 0)
				return string.CompareOrdinal(_name, other._name);
			return orderCompResult;
		}

		public bool Equals(WebStyleBase other)
		{
			return CompareTo(other) == 0;
		}

		public override void Load(DataRow row)
		{
			base.Load(row);
            
			DBHelper.ReadField(out _name, row["Name"]);
			// Captured straight after the name is read, so a later change of Name can be detected
			// as a rename.
			_loadedName = _name;
            DBHelper.ReadField(out _childCategoryInternalName, row["CategoryName"]);
			DBHelper.ReadField(out _description, row["Description"]);
			DBHelper.ReadField(out _isUserSelectable, row["IsUserSelectable"]);
			DBHelper.ReadField(out _includePageItemInRssFeed, row["IncludePageItemInRssFeed"]);
			DBHelper.ReadField(out _defaultViewName, row["DefaultItemTemplateName"]);

			// Tables without this column keep the field's current value.
			if (row.Table.Columns.Contains("IsExplicitInlineEditingStyle"))
				DBHelper.ReadField(out _isExplicitInlineEditingStyle, row["IsExplicitInlineEditingStyle"]);

			string xmlValue;
			DBHelper.ReadField(out xmlValue, row["FieldDefs"]);
			// Adds to _fieldDefinitions without clearing it first.
			loadFieldDefinitions(xmlValue);

			string pageItemMetaInfoXmlValue;
			DBHelper.ReadField(out pageItemMetaInfoXmlValue, row["PageItemMetaInfo"]);
			// Enum.Parse accepts a member name or a numeric string and throws on an empty or
			// unknown value.
			_pageItemMetaInfo = (PageItemMetaInfo)Enum.Parse(typeof(PageItemMetaInfo), pageItemMetaInfoXmlValue);

			int visibilityKindRawValue;
			DBHelper.ReadField(out visibilityKindRawValue, row["Type"]);
			_visibilityKind = (WebStyleVisibilityKind)visibilityKindRawValue;

			// An empty category is normalized to the standard one; Store applies the same rule.
			if (string.IsNullOrEmpty(_childCategoryInternalName))
				_childCategoryInternalName = WebStyleManager.StandardCategoryName;
            
			string dynSettingsRawValue;
			DBHelper.ReadField(out dynSettingsRawValue, row["DynamicSettings"]);
			// The parsed result replaces the dictionary created at construction.
			_dynamicSettings = LoadDynamicSettings(dynSettingsRawValue);
		}

		public override void Store(StoreInformation storeInformation)
		{
			// Projects flagged read-only skip storing entirely.
			if (!WebProject.IsReadOnly)
				base.Store(storeInformation);
		}

		protected override void Store(DataRow row, StoreInformation storeInformation)
		{
			base.Store(row, storeInformation);

			if (string.IsNullOrEmpty(_childCategoryInternalName))
				_childCategoryInternalName = WebStyleManager.StandardCategoryName;

			row["Name"] = DBHelper.WriteField(_name);
			// A fresh GUID is written on every Store, so this column changes with each save even
			// when nothing else does.
			row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
			row["CategoryName"] = DBHelper.WriteField(_childCategoryInternalName);
			row["Description"] = DBHelper.WriteField(_description);
			row["PageItemMetaInfo"] = DBHelper.WriteField(_pageItemMetaInfo);
			// The XML also carries requiredFeature and dontCachePageItem on its root element.
			row["FieldDefs"] = DBHelper.WriteField(storeFieldDefinitions());
			row["IsUserSelectable"] = DBHelper.WriteField(_isUserSelectable);
			row["IncludePageItemInRssFeed"] = DBHelper.WriteField(_includePageItemInRssFeed);
			row["IsExplicitInlineEditingStyle"] = DBHelper.WriteField(_isExplicitInlineEditingStyle);
			row["DefaultItemTemplateName"] = DBHelper.WriteField(_defaultViewName);
			row["DynamicSettings"] = DBHelper.WriteField(StoreDynamicSettings(_dynamicSettings));
			row["Type"] = DBHelper.WriteField((int)_visibilityKind);
		}

		/// <summary>
		/// Counts by list index in the current sorted order, not by OrderPosition, and only among
		/// top-level fields; a negative or too-large position returns null.
		/// </summary>
		public WebStyleFieldDefinitionBase GetFieldByPosition(int position)
		{
			var i = 0;
			foreach (var fieldDef in _fieldDefinitions)
			{
				if (i == position)
					return fieldDef;
				i++;
			}
			return null;
		}

		/// <summary>
		/// Case-insensitive, first match wins, and group children are not searched.
		/// </summary>
		public WebStyleFieldDefinitionBase GetFieldByName(string name)
		{
			return _fieldDefinitions.FirstOrDefault(
				fieldDef => string.Compare(fieldDef.Name, name, StringComparison.OrdinalIgnoreCase) == 0);
		}

		public void AddFieldDefinition(WebStyleFieldDefinitionBase fieldDefinition)
		{
			if (fieldDefinition != null)
			{
				// A definition without an ID gets one before it is added.
				if (fieldDefinition.IsEmpty) fieldDefinition.GenerateID();
				// With three fields present the new one gets position 4; this numbering starts
				// after the count, so it can differ from the 0-based numbers EnsureOrderPositions
				// assigns.
				fieldDefinition.OrderPosition = _fieldDefinitions.Count + 1;
				_fieldDefinitions.Add(fieldDefinition);
				SortFieldDefinitions();
			}
		}

		public void DeleteFieldDefinition(WebStyleFieldDefinitionBase fieldDefinition)
		{
			// Matches by ID, so a different instance carrying the same ID removes the stored one;
			// only the first match and only top-level fields are considered.
			var field = _fieldDefinitions.FirstOrDefault(fd => fd.ID == fieldDefinition.ID);
			if (field != null)
				_fieldDefinitions.Remove(field);
		}

		public void DeleteAllFieldDefinitions()
		{
			_fieldDefinitions.Clear();
		}

		public void SortFieldDefinitions()
		{
			// Ties on OrderPosition are broken by ordinal Name, giving a stable, repeatable order.
			_fieldDefinitions.Sort((a, b) =>
			{
				if (a.OrderPosition.CompareTo(b.OrderPosition) == 0)
				{
					return string.CompareOrdinal(a.Name, b.Name);
				}
				return a.OrderPosition.CompareTo(b.OrderPosition);
			});
		}

		public void ResetLoadedName()
		{
			_loadedName = _name;
		}

		public void EnsureOrderPositions()
		{
			// Renumbers 0, 1, 2 at each level separately: [A, G(x, y), B] becomes A=0, G=1, x=0,
			// y=1, B=2.
			doEnsureOrderPositions(_fieldDefinitions.ToArray());
		}

		private static void doEnsureOrderPositions(IEnumerable<WebStyleFieldDefinitionBase> fields)
		{
			var counter = 0;
			foreach (var field in fields)
			{
				field.OrderPosition = counter;
				counter++;
				var group = field as WebStyleFieldDefinitionStyleGroup;
				if (group != null)
				{
					var children = group.GetChildren();
					if (children != null && children.Count > 0)
					{
						doEnsureOrderPositions(children);
					}
				}
			}
		}

		public WebStyleFieldDefinitionBase[] GetFieldDefinitionsAllFlat()
		{
			var result = new List<WebStyleFieldDefinitionBase>();
			// Depth-first, each group before its children: [A, G(x, y), B] flattens to A, G, x, y,
			// B.
			doGetFieldDefinitionsAllFlat(result, _fieldDefinitions.ToArray());
			return result.ToArray();
		}

		private static void doGetFieldDefinitionsAllFlat(ICollection<WebStyleFieldDefinitionBase> result, IEnumerable<WebStyleFieldDefinitionBase> fieldDefinitions)
		{
			foreach (var fd in fieldDefinitions)
			{
				result.Add(fd);
				var fieldGroup = fd as WebStyleFieldDefinitionStyleGroup;
				if (fieldGroup != null)
				{
					var fieldGroupChildren = fieldGroup.GetChildren();
					if (fieldGroupChildren != null && fieldGroupChildren.Count > 0)
					{
						doGetFieldDefinitionsAllFlat(result, fieldGroupChildren);
					}
				}
			}
		}

		public string GetDefault(string name)
		{
			// The name match ignores case, the first match wins, and null is returned when no
			// default has that name.
			var tuple = Defaults.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.InvariantCultureIgnoreCase));
			if (tuple != null) return tuple.Value.TrimIntelligent();
			return null;
		}

		public MyTuple<string, string>[] GetDefaultList(string name)
		{
			// Entries are separated by "::", each as name#description; "a#First::b" gives (a,
			// First) and (b, ""), and since empty parts are dropped, "#Info" gives name "Info"
			// with an empty description.
			const string seperator = "::";

			var defaultSettingValue = GetDefault(name);
			var resultList = new List<MyTuple<string, string>>();
			if (!string.IsNullOrEmpty(defaultSettingValue))
			{
				var tokens = defaultSettingValue.Split(new[] { seperator }, StringSplitOptions.RemoveEmptyEntries);
				foreach (var token in tokens)
				{
					var array = token.Split(new[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
					if (array.Length > 0)
					{
						var nameValue = array[0].Trim();
						var descriptionValue = array.Length > 1 ? array[1].Trim() : string.Empty;
						if (nameValue.Length > 0)
						{
							resultList.Add(new MyTuple<string, string>(nameValue, descriptionValue));
						}
					}
				}
			}
			return resultList.ToArray();
		}

		public void SetCoreLargeImage(Image value)
		{
			setImageToDynamicSettings(value, "largeImage");
		}

		public MemoryStreamImageHolder GetCoreLargeImage()
		{
			return getImageFromDynamicSettings("largeImage");
		}

		public MemoryStreamImageHolder GetLargeImage()
		{
			// A custom image stored in the settings takes precedence; otherwise the subclass
			// supplies its default.
			var result = GetCoreLargeImage();
			if (result != null) return result;
			return GetDefaultLargeImage();
		}

		protected abstract MemoryStreamImageHolder GetDefaultLargeImage();

		/// <summary>
		/// Returns null both for a missing key and for an empty value; Convert.FromBase64String
		/// ignores the line breaks the setter inserts.
		/// </summary>
		private MemoryStreamImageHolder getImageFromDynamicSettings(string key)
		{
			if (DynamicSettings.ContainsKey(key))
			{
				var value = DynamicSettings[key];
				if (!string.IsNullOrEmpty(value))
				{
					var result = new MemoryStreamImageHolder(Convert.FromBase64String(value));
					return result;
				}
				return null;
			}
			return null;
		}

		private void setImageToDynamicSettings(Image image, string key)
		{
			if (image == null)
			{
				// Clearing keeps the key with a null value, which the getter treats as no image.
				DynamicSettings[key] = null;
			}
			else
			{
				using (var memStream = new MemoryStream())
				{
					// Always re-encoded as PNG; the stream is rewound because Save leaves its
					// position at the end.
					image.Save(memStream, ImageFormat.Png);
					memStream.Seek(0, SeekOrigin.Begin);
					var bytes = new byte[memStream.Length];
					memStream.Read(bytes, 0, bytes.Length);
					var value = Convert.ToBase64String(bytes, Base64FormattingOptions.InsertLineBreaks);
					DynamicSettings[key] = value;
				}
			}
		}

		private void loadFieldDefinitions(string values)
		{
			var doc = new XmlDocument();
			// Invalid XML characters are stripped first; LoadXml still throws on an empty or
			// malformed string.
			doc.LoadXml(values.CleanInvalidXmlCharacters());
			var stylesNode = doc.SelectSingleNode("/styles");
			if (stylesNode != null && stylesNode.Attributes != null)
			{
				XmlHelper.ReadAttribute(out _requiredFeature, stylesNode.Attributes["requiredFeature"]);
				XmlHelper.ReadAttribute(out _dontCachePageItem, stylesNode.Attributes["dontCachePageItem"]);
			}

			var styleNodes = doc.SelectNodes("/styles/style");
			if (styleNodes != null)
			{
				foreach (XmlNode node in styleNodes)
				{
					if (node != null && node.Attributes != null)
					{
						string typeRaw;
						XmlHelper.ReadAttribute(out typeRaw, node.Attributes["type"]);
						// The type attribute selects the field type, whose attribute creates an
						// instance bound to this style before the element's values are loaded into
						// it.
						var type = WebStyleFieldDefinitionBase.ConvertXmlAttributeStringToFieldType(typeRaw);
						var fieldDef = StyleFieldTypeInformationAttribute.Get(type).CreateWebStyleFieldDefinitionInstance(this);
						fieldDef.LoadValues(node);

						_fieldDefinitions.Add(fieldDef);
					}
				}
			}

			// Uses the definitions' default ordering rather than SortFieldDefinitions' comparison,
			// then forces strictly increasing positions.
			_fieldDefinitions.Sort();
			ensureOrderPositionsSet();
		}

		public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			base.CopyFrom(source, storeInformation);
			// Copying from itself is skipped, since replacing the collections would discard its
			// own contents.
			if (!ReferenceEquals(source, this))
			{
				var sourceT = source as WebStyleBase;
				if (sourceT != null)
				{
					_name = sourceT._name;
					_loadedName = sourceT._loadedName;
					_childCategoryInternalName = sourceT._childCategoryInternalName;
					_description = sourceT._description;
					_includePageItemInRssFeed = sourceT._includePageItemInRssFeed;
					_isExplicitInlineEditingStyle = sourceT._isExplicitInlineEditingStyle;
					_defaultViewName = sourceT._defaultViewName;
					_pageItemMetaInfo = sourceT._pageItemMetaInfo;
					_isUserSelectable = sourceT._isUserSelectable;
					_visibilityKind = sourceT._visibilityKind;
					_requiredFeature = sourceT._requiredFeature;
					_dontCachePageItem = sourceT._dontCachePageItem;

					// Both collections are new, but the list holds the same field definition
					// instances, so editing a definition on the copy also changes the source's.
					_dynamicSettings = new StringStringDictionary(sourceT._dynamicSettings);
					_fieldDefinitions = new List<WebStyleFieldDefinitionBase>(sourceT._fieldDefinitions);


				}
			}
		}

		/// <summary>
		/// Makes top-level positions strictly increasing in list order: [0, 0, 5, 3] becomes 0, 1,
		/// 5, 6. Each change is logged and marks the style Modified so it is saved again.
		/// </summary>
		private void ensureOrderPositionsSet()
		{
			var lastUsedOrderPosition = -1;
			foreach (var fieldDef in _fieldDefinitions)
			{
				var currentOrderPosition = fieldDef.OrderPosition;
				if (currentOrderPosition <= lastUsedOrderPosition)
				{
					var newOrderPosition = lastUsedOrderPosition + 1;
					if (fieldDef.OrderPosition != newOrderPosition)
					{
						LogCentral.Current.LogInfo(
							string.Format("Adjusting field def's (ID {0}) order position from {1} to {2}.",
								fieldDef.ID,
								currentOrderPosition,
								newOrderPosition));
						fieldDef.OrderPosition = newOrderPosition;
						CommitState = CommitState.Modified;
					}
					lastUsedOrderPosition = newOrderPosition;
				}
				else
				{
					lastUsedOrderPosition = currentOrderPosition;
				}
			}
		}

		private string storeFieldDefinitions()
		{
			var doc = XmlHelper.CreateDocument();
			var root = doc.CreateElement("styles");
			doc.AppendChild(root);

			// The root attributes written here are the ones loadFieldDefinitions reads back.
			root.SetAttribute("requiredFeature", Convert.ToString(_requiredFeature));
			root.SetAttribute("dontCachePageItem", Convert.ToString(_dontCachePageItem));

			foreach (var fieldDefinition in _fieldDefinitions)
			{
				var styleElem = doc.CreateElement("style");
				fieldDefinition.StoreValues(styleElem);
				root.AppendChild(styleElem);
			}

			return doc.OuterXml;
		}

		protected void CheckEnsureNamesAdjusted()
		{
			// Only runs after a name was loaded and then changed; a change in letter case alone
			// does not count as a rename.
			if (!string.IsNullOrEmpty(_loadedName) && string.Compare(_name, _loadedName, StringComparison.OrdinalIgnoreCase) != 0)
			{
				// Covers the style's own project and its widgets project; a null entry is skipped.
				var projects = new List<WebProject> { WebProject, WebProject.WidgetsWebProject };
				foreach (var project in projects)
				{
					if (project != null)
					{
						// The UPDATE runs on each visited project's DataQuerier, so page items in
						// the widgets project are renamed too.
						project.DataQuerier.ExecuteNonQuery(
							@"UPDATE [PageItem] 
							SET [Style]=@NewStyleName 
							WHERE [Style]=@OldStyleName",
							project.DataQuerier.CreateParameterCollection(new[]
							{
								project.DataQuerier.CreateParameter("@NewStyleName", _name),
								project.DataQuerier.CreateParameter("@OldStyleName", _loadedName)
							}),
							new DataCacheInformation(new[] { "PageItem" }));
						// Every template linked to the project gets its article style references
						// renamed.
						var links = project.SettingsTemplateLink.TemplateLinks;
						if (links != null)
						{
							foreach (var link in links)
							{
								doAdjustNameTemplate(link.GetTemplateProject().TemplateXmlDocument);
							}
						}

						// The widgets template project is adjusted in addition to the linked
						// templates.
						doAdjustNameTemplate(project.TemplateProjectsManager.GetWidgetsTemplateProject().TemplateXmlDocument);
					}
				}
				// Resetting the loaded name makes a second call a no-op until the name changes
				// again.
				_loadedName = _name;
			}
		}

		private void doAdjustNameTemplate(XmlNode doc)
		{

			// Only direct children of template/items that carry an articlestyle attribute are
			// visited, and the match below is exact and case-sensitive.
			var nodes = doc.SelectNodes("template/items/*[@articlestyle]");
			if (nodes != null)
			{
				foreach (XmlElement node in nodes)
				{
					if (node.GetAttribute("articlestyle") == _loadedName)
						node.SetAttribute("articlestyle", _name);
				}
			}
		}

		public bool IsAllowedForArea(string areaName)
		{
			// Null and empty names throw; a style with no allowed areas is allowed everywhere, and
			// names otherwise match ignoring case under the invariant culture.
			if (areaName == null) throw new ArgumentNullException("areaName");
			if (areaName.Length <= 0) throw new ArgumentException("areaName");
			var allowedAreaNames = AllowedAreaNames;
			if (allowedAreaNames == null || allowedAreaNames.Length <= 0) return true;
			return allowedAreaNames.Any(a => string.Compare(areaName, a, StringComparison.InvariantCultureIgnoreCase) == 0);
		}

		#endregion

		#region Nested types

		/// <summary>
		/// Stored by integer value, so Pixel, at 0, is what an unset entry reads as.
		/// </summary>
		public enum DialogSizeType
		{
			[LocalizableDescription("SR_DialogSizeType_Pixel", typeof(Resources))]
			Pixel,
			[LocalizableDescription("SR_DialogSizeType_Percentage", typeof(Resources))]
			Percentage,
		}

		/// <summary>
		/// Stored by integer value like DialogSizeType; Pixel, at 0, is the default.
		/// </summary>
		public enum OverflowYType
		{
			[LocalizableDescription("SR_OverflowYType_Pixel", typeof(Resources))]
			Pixel,
			[LocalizableDescription("SR_OverflowYType_Percentage", typeof(Resources))]
			Percentage,
		}

		#endregion
	}
}
