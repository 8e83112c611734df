/*
 * Represents a named string attribute that is either global or bound to one page and is persisted
 * as a row of the Attribute table. Load copies the columns into fields but keeps the
 * DynamicSettings text raw. The field style is parsed lazily from that text's "StyleJson" entry
 * the first time FieldStyle or SetFieldStyle is used. If the style has no field definitions, a
 * default layout with a single editor is built. Store and Delete do nothing unless the project is
 * writable, wrap the database work in before and after dependency checks, and then invalidate the
 * attribute controller and project caches. Ordering and equality compare Name ordinally.
 */
using Ralvenor.VoyagerLibrary.Data.Base;
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;

[System.Diagnostics.DebuggerDisplay("{Name} = {Value}")]
public sealed class WebAttribute : NorvoFen.RuntimeBusinessLogic.Webbing.Base.WebEntityBase, System.IComparable, System.IComparable<WebAttribute>, System.IEquatable<WebAttribute>, NorvoFen.RuntimeBusinessLogic.Webbing.Misc.IDynamicDialogPartProvider, NorvoFen.RuntimeBusinessLogic.Rendering.Caching.IWebAttribute
{
	/// <summary>
	/// Cached page, set by the page constructor or looked up lazily by Page from _pageID.
	/// </summary>
	private NorvoFen.RuntimeBusinessLogic.Webbing.Pages.WebPage _page;

	private int _id;

	private int _pageID;

	private string _categoryName;

	private string _name;

	private string _uiName;

	private bool _entail = true;

	/// <summary>
	/// DynamicSettings text as read from the row, parsed only when the style or settings are first
	/// needed.
	/// </summary>
	private string _rawDynamicSettingsString;

	/// <summary>
	/// Set only by SetFieldStyle; CopyFrom clones the source's style only when this is true.
	/// </summary>
	private bool _wasFieldStyleManuallySet;

	/// <summary>
	/// Reset by Load and CopyFrom and set by loadFromDynamicSettings; storeToDynamicSettings writes
	/// StyleJson only when this is true, so a style that was never loaded is stored back as the
	/// unchanged raw text.
	/// </summary>
	private bool _loadedFromDynamicSettings;

	/// <summary>
	/// Holds the "value" key behind Value and is handed to dialogs through
	/// IDynamicDialogPartProvider.Values.
	/// </summary>
	private NorvoFen.CommonInterfaces.StringObjectDictionary _values = new NorvoFen.CommonInterfaces.StringObjectDictionary();

	private NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.WebArticleStyle _fieldStyle;

	private NorvoFen.CommonInterfaces.StringStringDictionary _dynamicSettings;

	public const string ValuesCategoryName = "Layout";

	public string FilterSearchString => UINameIntelligent + " " + CategoryName;

	public static string StandardCategoryName => NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_WebAttribute_StandardCategoryName;

	public AttributeHiddenIn HiddenIn { get; set; }

	public AttributeMode Mode
	{
		get
		{
			// Either a page ID or a page instance is enough, so new WebAttribute(page) for a page
			// whose ID is still 0 already reports Page mode.
			if (_pageID > 0 || _page != null)
			{
				return AttributeMode.Page;
			}
			return AttributeMode.Global;
		}
	}

	/// <summary>
	/// Unsaved attributes have ID 0.
	/// </summary>
	public override bool IsEmpty => _id <= 0;

	[Newtonsoft.Json.JsonIgnore]
	public NorvoFen.RuntimeBusinessLogic.Webbing.Pages.WebPage Page
	{
		get
		{
			// A _pageID of 0 never triggers a lookup, and a null lookup result is retried on the
			// next access.
			if (_page == null && _pageID >= 1)
			{
				_page = WebProject.PageManager.GetPageByID(_pageID);
			}
			return _page;
		}
	}

	public int ID => _id;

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

	public string CategoryName
	{
		get
		{
			// A null or empty category falls back to the localized standard name; Store also
			// writes that fallback into the field.
			if (!string.IsNullOrEmpty(_categoryName))
			{
				return _categoryName;
			}
			return StandardCategoryName;
		}
		set
		{
			_categoryName = value;
		}
	}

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

	public string UIName
	{
		get
		{
			return _uiName;
		}
		set
		{
			_uiName = value;
		}
	}

	public string UINameIntelligent
	{
		get
		{
			string uIName = UIName;
			if (!string.IsNullOrEmpty(uIName))
			{
				return uIName;
			}
			return Name;
		}
	}

	public bool IsTemplateAttribute { get; set; }

	public string Value
	{
		get
		{
			// Returns null when no value was ever set, so an unset value and an empty string stay
			// distinct.
			if (!_values.ContainsKey("value"))
			{
				return null;
			}
			return Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToString(_values["value"]);
		}
		set
		{
			_values["value"] = value;
		}
	}

	public bool CanChangeEntail
	{
		get
		{
			// Only saved page attributes may change Entail.
			if (!IsEmpty)
			{
				return Mode != AttributeMode.Global;
			}
			return false;
		}
	}

	public bool Entail
	{
		get
		{
			// A false flag counts only for page attributes and unsaved ones. With _entail false, a
			// saved global attribute returns true, a saved page attribute false and an unsaved one
			// false.
			if (!_entail)
			{
				if (!IsEmpty)
				{
					return Mode == AttributeMode.Global;
				}
				return false;
			}
			return true;
		}
		set
		{
			_entail = value;
		}
	}

	public NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.WebArticleStyle FieldStyle
	{
		get
		{
			// The getter has side effects: it loads the style, may build the default layout and
			// rewrites the innermost display name.
			checkCreateFieldStyle();
			return _fieldStyle;
		}
		internal set
		{
			// The style that was loaded or created is discarded, but settings are marked loaded so
			// Store serializes the new one; unlike SetFieldStyle, this does not mark it as
			// manually set.
			checkCreateFieldStyle();
			_fieldStyle = value;
		}
	}

	NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.IArticleStyleLike NorvoFen.RuntimeBusinessLogic.Webbing.Misc.IDynamicDialogPartProvider.ArticleStyle => FieldStyle;

	NorvoFen.CommonInterfaces.StringObjectDictionary NorvoFen.RuntimeBusinessLogic.Webbing.Misc.IDynamicDialogPartProvider.Values => _values;

	NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core.WebArticle NorvoFen.RuntimeBusinessLogic.Webbing.Misc.IDynamicDialogPartProvider.Article => null;

	/// <summary>
	/// Same test as IsEmpty.
	/// </summary>
	bool NorvoFen.RuntimeBusinessLogic.Webbing.Misc.IDynamicDialogPartProvider.IsNew => ID <= 0;

	public bool MustPropagateFieldToChildren { get; set; }

	public WebAttribute(NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject project)
		: base(project)
	{
	}

	public WebAttribute(NorvoFen.RuntimeBusinessLogic.Webbing.Pages.WebPage page)
		: this((page?.WebProject))
	{
		_page = page;
		// A null page gives ID 0 and therefore Global mode.
		_pageID = page?.ID ?? 0;
	}

	public int CompareTo(object obj)
	{
		return CompareTo(obj as WebAttribute);
	}

	public int CompareTo(WebAttribute other)
	{
		if (other == null)
		{
			// Null sorts after every attribute, and CompareTo(object) with a non-WebAttribute also
			// lands here and returns -1.
			return -1;
		}
		// Case-sensitive ordinal comparison, so Equals is true for equal names even when IDs or
		// pages differ.
		return string.CompareOrdinal(_name, other._name);
	}

	public bool Equals(WebAttribute other)
	{
		return CompareTo(other) == 0;
	}

	public override void Load(System.Data.DataRow row)
	{
		base.Load(row);
		if (row != null)
		{
			Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _id, row["ID"]);
			Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _pageID, row["PageID"]);
			Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _name, row["Name"]);
			Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _entail, row["Entail"]);
			Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _categoryName, row["Category"]);
			Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _uiName, row["UIName"]);
			Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out string value, row["Value"]);
			// Routed through the Value setter so the text is stored under the "value" key.
			Value = value;
			Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out _rawDynamicSettingsString, row["DynamicSettings"]);
		}
		// Reset even when row is null, so the next style access parses the settings again.
		_loadedFromDynamicSettings = false;
	}

	private void checkLoadFromDynamicSettings()
	{
		if (!_loadedFromDynamicSettings)
		{
			loadFromDynamicSettings();
		}
	}

	private void loadFromDynamicSettings()
	{
		if (_dynamicSettings == null)
		{
			_dynamicSettings = NorvoFen.RuntimeBusinessLogic.Webbing.Base.WebEntityBase.LoadDynamicSettings(_rawDynamicSettingsString, null);
		}
		// A missing key or a null dictionary leaves _fieldStyle untouched, and
		// checkCreateFieldStyle then creates the default.
		string json = (((_dynamicSettings != null && _dynamicSettings.TryGetValue("StyleJson", out var value)) ? value : null));
		if (!string.IsNullOrEmpty(json))
		{
			_fieldStyle = new NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.WebArticleStyle();
			_fieldStyle.LoadFromJsonString(json, NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StyleCompatibilityAdapters.LegacyInMemoryAdapterBehavior.Run);
		}
		// Marked even when no style was found, so a later Store writes StyleJson.
		_loadedFromDynamicSettings = true;
	}

	public void SetFieldStyle(NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.WebArticleStyle style)
	{
		checkCreateFieldStyle();
		_fieldStyle = style;
		// Recorded so that CopyFrom clones this style.
		_wasFieldStyleManuallySet = true;
	}

	private void checkCreateFieldStyle()
	{
		// The stored style is loaded first, so the default layout is built only when none is
		// stored or it has no definitions.
		checkLoadFromDynamicSettings();
		if (_fieldStyle == null)
		{
			_fieldStyle = new NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.WebArticleStyle();
		}
		// The default is a panel filling one relative row and one relative column of 100, holding
		// an HTML source editor named "value", the same key the Value property uses.
		if (NorvoFen.RuntimeBase.Collections.CollectionExtensionMethods.None(_fieldStyle.GetFieldDefinitionsAllFlat()))
		{
			var p = new NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls.WebStyleFieldDefinitionTablePanel(_fieldStyle)
			{
				UseSkinIndents = false,
				Dock = System.Windows.Forms.DockStyle.Fill
			};
			p.Rows.Clear();
			p.Rows.Add(new NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls.TablePanelRow
			{
				Height = 100,
				Style = NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls.TablePanelColumnOrRowStyle.Relative
			});
			p.Columns.Clear();
			p.Columns.Add(new NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls.TablePanelColumn
			{
				Width = 100,
				Style = NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls.TablePanelColumnOrRowStyle.Relative
			});
			p.SetChildren(new System.Collections.Generic.List<NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base.WebStyleFieldDefinitionBase>
			{
				new NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls.WebStyleFieldDefinitionHtmlSourceCodeEditor(_fieldStyle)
				{
					Name = "value",
					ColumnIndex = 0,
					RowIndex = 0,
					Dock = System.Windows.Forms.DockStyle.Fill
				}
			});
			_fieldStyle.AddFieldDefinition(p);
		}
		// Runs on every call, so a changed UIName or Name shows up at the next style access.
		NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base.WebStyleFieldDefinitionBase webStyleFieldDefinitionBase = _fieldStyle.GetInnermostDefinitionAllFlatForAttributes();
		if (webStyleFieldDefinitionBase != null)
		{
			webStyleFieldDefinitionBase.DisplayName = UINameIntelligent;
		}
	}

	protected override void Store(System.Data.DataRow row, NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring.StoreInformation storeInformation)
	{
		base.Store(row, storeInformation);
		if (string.IsNullOrEmpty(_categoryName))
		{
			_categoryName = StandardCategoryName;
		}
		// When _pageID is 0, the ID comes from a page instance if one is set.
		int num = _pageID;
		if (num == 0 && Page != null)
		{
			num = Page.ID;
		}
		// Must run before the DynamicSettings column is written so that StyleJson reflects the
		// current style.
		storeToDynamicSettings();
		// A new GUID is written on every store.
		row["UniqueStoreID"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(System.Guid.NewGuid());
		row["PageID"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteFieldInteger(num, 0, System.DBNull.Value);
		row["Name"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(_name);
		row["Value"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(Value);
		row["Entail"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(_entail);
		row["Category"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(_categoryName);
		row["UIName"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(_uiName);
		// If the settings were never parsed, the raw text is parsed here so it is written back
		// unchanged.
		row["DynamicSettings"] = Ralvenor.VoyagerLibrary.Data.DBHelper.WriteField(NorvoFen.RuntimeBusinessLogic.Webbing.Base.WebEntityBase.StoreDynamicSettings(_dynamicSettings ?? NorvoFen.RuntimeBusinessLogic.Webbing.Base.WebEntityBase.LoadDynamicSettings(_rawDynamicSettingsString, null)));
	}

	private void storeToDynamicSettings()
	{
		if (!_loadedFromDynamicSettings)
		{
			// Skipped so that an unread StyleJson is not replaced by a default style.
			return;
		}
		if (_dynamicSettings == null)
		{
			_dynamicSettings = NorvoFen.RuntimeBusinessLogic.Webbing.Base.WebEntityBase.LoadDynamicSettings(_rawDynamicSettingsString, null);
		}
		NorvoFen.CommonInterfaces.StringStringDictionary dynamicSettings = _dynamicSettings;
		if (dynamicSettings != null)
		{
			dynamicSettings["StyleJson"] = FieldStyle?.StoreToJsonString();
		}
	}

	public override void Store(NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring.StoreInformation storeInformation)
	{
		// Read-only projects silently ignore the store.
		if (WebProject.ReadOnlyMode != Projects.ReadOnlyMode.Writable)
		{
			return;
		}
		base.Store(storeInformation);
		if (storeInformation == null || storeInformation.MustCheckDependencies)
		{
			// Dependency checks are skipped only when storeInformation is given and says they are
			// not needed.
			WebProject.DependencyManager.CheckDependencies(this, NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies.DependencyCheckMode.BeforeStore, storeInformation);
		}
		using (Ralvenor.VoyagerLibrary.Data.Base.IAdoNetUpdater dataUpdater = WebProject.DataQuerier?.CreateUpdater())
		{
			// Selects the existing row by _id; Update takes _id by reference.
			dataUpdater?.Open(new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("Attribute"), $"SELECT * FROM [Attribute] WHERE [ID]={_id}");
			System.Data.DataRow row = dataUpdater?.CheckGetOrAddNewRow();
			Store(row, storeInformation);
			dataUpdater?.Update(ref _id, "Attribute");
		}
		if (storeInformation == null || storeInformation.MustCheckDependencies)
		{
			WebProject.DependencyManager.CheckDependencies(this, NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies.DependencyCheckMode.AfterStore, storeInformation);
		}
		// Caches are invalidated only after the row is written.
		NorvoFen.RuntimeBusinessLogic.Rendering.Caching.CachedWebAttributeControllerFactory.Get(WebProject).NotifySomethingOutsideChanged(NorvoFen.RuntimeBusinessLogic.Rendering.Caching.CacheOutsideChangeType.Unknown, null);
		invalidateProjectAttributeCaches();
	}

	public override void Delete(NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring.StoreInformation storeInformation)
	{
		if (WebProject.ReadOnlyMode != Projects.ReadOnlyMode.Writable)
		{
			return;
		}
		base.Delete(storeInformation);
		if (storeInformation == null || storeInformation.MustCheckDependencies)
		{
			WebProject.DependencyManager.CheckDependencies(this, NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies.DependencyCheckMode.BeforeDelete, storeInformation);
		}
		// A parameterized delete by ID.
		WebProject.DataQuerier?.ExecuteNonQuery("DELETE FROM [Attribute] WHERE [ID]=@ID", WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", ID)), new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("Attribute"));
		if (storeInformation == null || storeInformation.MustCheckDependencies)
		{
			WebProject.DependencyManager.CheckDependencies(this, NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies.DependencyCheckMode.AfterDelete, storeInformation);
		}
		NorvoFen.RuntimeBusinessLogic.Rendering.Caching.CachedWebAttributeControllerFactory.Get(WebProject).NotifySomethingOutsideChanged(NorvoFen.RuntimeBusinessLogic.Rendering.Caching.CacheOutsideChangeType.Unknown, null);
		invalidateProjectAttributeCaches();
	}

	private void invalidateProjectAttributeCaches()
	{
		// Clears the project cache and the context's memory and SQL caches so that readers see the
		// change.
		WebProject.ClearInMemoryCache();
		WebProject.Context?.CachingEnvironment?.MemCacheManager?.InvalidateData();
		WebProject.Context?.CachingEnvironment?.SqlCacheManager?.InvalidateData();
	}

	public override bool Validate(bool throwOnInvalid = true)
	{
		if (!base.Validate(throwOnInvalid))
		{
			return false;
		}
		if (string.IsNullOrEmpty(_name))
		{
			if (throwOnInvalid)
			{
				// A name is required; without throwOnInvalid, a missing name just returns false.
				throw new NorvoFen.RuntimeBase.App.ValidationException(NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_WebAttribute_TheAttributeMustHaveAName);
			}
			return false;
		}
		return true;
	}

	public void ResetID()
	{
		// Makes the attribute count as unsaved for IsEmpty, IsNew and Mode-dependent checks.
		_id = 0;
	}

	public override void CopyFrom(NorvoFen.RuntimeBusinessLogic.Webbing.Base.WebObjectBase source, NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring.StoreInformation storeInformation)
	{
		base.CopyFrom(source, storeInformation);
		if (source is WebAttribute webAttribute)
		{
			// Cleared, then cloned only for a manually set style; loadFromDynamicSettings at the
			// end replaces it whenever the copied settings hold a StyleJson.
			_fieldStyle = null;
			if (webAttribute._wasFieldStyleManuallySet)
			{
				_fieldStyle = webAttribute._fieldStyle?.Clone();
			}
			// Writes the source's loaded style into the source's settings dictionary, which is
			// then copied below.
			webAttribute.storeToDynamicSettings();
			_rawDynamicSettingsString = webAttribute._rawDynamicSettingsString;
			_page = webAttribute._page;
			// The ID is copied too, so Store on the copy targets the same row unless ResetID is
			// called.
			_id = webAttribute._id;
			_wasFieldStyleManuallySet = webAttribute._wasFieldStyleManuallySet;
			_pageID = webAttribute._pageID;
			_categoryName = webAttribute._categoryName;
			_uiName = webAttribute._uiName;
			_name = webAttribute._name;
			HiddenIn = webAttribute.HiddenIn;
			_entail = webAttribute._entail;
			// Fresh dictionaries, so adding or removing keys on the copy leaves the source's
			// untouched.
			_values = new NorvoFen.CommonInterfaces.StringObjectDictionary(webAttribute._values);
			_dynamicSettings = ((webAttribute._dynamicSettings == null) ? null : new NorvoFen.CommonInterfaces.StringStringDictionary(webAttribute._dynamicSettings));
			MustPropagateFieldToChildren = webAttribute.MustPropagateFieldToChildren;
			IsTemplateAttribute = webAttribute.IsTemplateAttribute;
			_loadedFromDynamicSettings = false;
			// Rebuilds the style from the copied settings.
			loadFromDynamicSettings();
		}
	}

	public object Clone(NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring.StoreInformation storeInformation)
	{
		WebAttribute webAttribute = new WebAttribute(WebProject);
		webAttribute.CopyFrom(this, storeInformation);
		return webAttribute;
	}

	internal WebAttribute SetID(int id)
	{
		// Returns this so the call can be chained.
		_id = id;
		return this;
	}
}
