/*
 * Represents a paragraph column backed by a row of the ParagraphColumn table: it loads its fields
 * from a DataRow, writes them back on Store, and on Delete removes its articles before its own
 * row. Page, container and paragraph are held as IDs and resolved through the project managers on
 * each access. Field values are kept as XML in the FieldValues column, and width settings are
 * copied in from the owning paragraph each time Values is read. Stores and deletes do nothing
 * unless the project is writable, and dependency checks run before and after unless the store
 * information turns them off.
 */
using System;
using System.Data;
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
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.SuperSlimScriptingEngine.Sys.Collections;
using ZetaAsync;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns;

[System.Diagnostics.DebuggerDisplay("ID = {_id}, order = {OrderPosition}")]
public class WebParagraphColumn
	: WebEntityBase
		, IUniqueStoreID
		, IOrderPosition
		, IComparable
		, IEquatable<WebParagraphColumn>
		, IComparable<WebParagraphColumn>
		, IWebParagraphColumn
		, IDynamicDialogPartProvider
		, ISimpleNameValueStorage
		, IEditingModeCapable
{
	#region Fields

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
	/// Free-form field values, written to FieldValues as XML by storeFieldValues and parsed back by
	/// loadFieldValues.
	/// </summary>
	private StringObjectDictionary _values = new StringObjectDictionary();

	#endregion

	#region Ctors

	public WebParagraphColumn(WebProject webProject)
		: base(webProject)
	{
	}

	#endregion

	/// <summary>
	/// Each read refreshes width and width-unit from the paragraph, then returns the field itself,
	/// so callers edit the column's own dictionary.
	/// </summary>
	public StringObjectDictionary Values
	{
		get
		{
			applyArtificialDefaultValues();
			return _values;
		}
	}

	public StringStringDictionary DynamicSettings { get; private set; } = new StringStringDictionary();

	/// <summary>
	/// Keeps a new dictionary built from the given settings, not the given instance.
	/// </summary>
	internal void AssignDynamicSettings(StringStringDictionary dynamicSettings)
	{
		DynamicSettings = new StringStringDictionary(dynamicSettings);
	}

	/// <summary>
	/// Finds this column's zero-based index among the paragraph's columns and maps it to the
	/// paragraph's 1-based keys. For example, the second column (i = 1) reads column-width-2 and
	/// column-width-unit-2. If the paragraph does not resolve or does not list this column, _values
	/// stays unchanged.
	/// </summary>
	private void applyArtificialDefaultValues()
	{
		var paragraph = Paragraph;
		if (paragraph == null)
		{
			return;
		}

		var paragraphColumns = paragraph.Columns;
		var paragraphValues = paragraph.Values;
		for (int i = 0; i < paragraphColumns.Count; i++)
		{
			if (paragraphColumns[i].ID == ID)
			{
				string formatPrefix = string.Format("column-width-{0}", i + 1);
				string formatPrefixUnit = string.Format("column-width-unit-{0}", i + 1);

				_values["width"] = paragraphValues[formatPrefix];
				_values["width-unit"] = paragraphValues[formatPrefixUnit];

				break;
			}
		}
	}

	/// <summary>
	/// An ID of zero or less marks a column without a stored row.
	/// </summary>
	public override bool IsEmpty => ID <= 0;

	#region Relations

	public WebParagraph Paragraph
	{
		// Looked up through the paragraph manager on every get; setting null stores ID 0.
		get => WebProject.ParagraphManager.GetParagraphByID(_paragraphID);
		set => _paragraphID = value?.ID ?? 0;
	}

	public WebContainer Container
	{
		get => WebProject.ContainerManager.GetContainerByID(_containerID);
		set => _containerID = value?.ID ?? 0;
	}

	public WebPage Page
	{
		get => WebProject.PageManager.GetPageByID(_pageID);
		set => _pageID = value?.ID ?? 0;
	}
	#endregion

	#region IUniqueStoreID

	public int ID => _id;

	/// <summary>
	/// name of the area container
	/// </summary>
	public string AreaName
	{
		get => _areaName;
		set => _areaName = value;
	}

	/// <summary>
	/// Css class for this paragraph column.
	/// </summary>
	public string CssClass
	{
		get => DynamicSettings["cssClass"];
		set => DynamicSettings["cssClass"] = value;
	}

	/// <summary>
	/// Inline CSS added bevor every other attribute/class
	/// </summary>
	public string InlineCss
	{
		get => DynamicSettings["inlineCss"];
		set => DynamicSettings["inlineCss"] = value;
	}

	public int PageID
	{
		get => _pageID;
		set => _pageID = value;
	}

	public int ContainerID
	{
		get => _containerID;
		set => _containerID = value;
	}

	public EditingMode EditingMode
	{
		get => _editingMode;
		set => _editingMode = value;
	}

	public string PreviousSelf
	{
		get => _previousSelf;
		set => _previousSelf = value;
	}

	public string EditingOwnerUnique
	{
		get => _editingOwnerUnique;
		set => _editingOwnerUnique = value;
	}

	public int ParagraphID
	{
		get => _paragraphID;
		set => _paragraphID = value;
	}


	#endregion

	#region IComparable

	/// <summary>
	/// Any object that is not a column becomes null through the cast and so compares as -1.
	/// </summary>
	public int CompareTo(object obj)
	{
		return CompareTo(obj as WebParagraphColumn);
	}
	#endregion

	#region IComparable<WebArticle>

	/// <summary>
	/// Equal IDs compare as 0 whatever the order; otherwise columns sort by order position, and
	/// null gives -1. Two different IDs with the same order position also compare as 0, so Equals
	/// treats them as equal.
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
		return _orderPosition.CompareTo(other._orderPosition);
	}

	#endregion

	#region IEquatable<WebArticle>

	public bool Equals(WebParagraphColumn other)
	{
		return CompareTo(other) == 0;
	}

	#endregion

	#region IOrderPosition

	/// <summary>
	/// The write runs in the callback handed to OrderPositionHelper.SafeStoreOrderPosition.
	/// UserValue is cast to StoreInformation, so it must be null or a StoreInformation, or the cast
	/// throws.
	/// </summary>
	public void StoreOrderPosition(OrderPositionStoreInformation information)
	{
		OrderPositionHelper.SafeStoreOrderPosition(information, () =>
		{
			StoreInformation storeInformation = (StoreInformation)information.UserValue;
			storeOrderPosition(storeInformation);
		});
	}

	#endregion

	#region IUniqueStoreID

	public int OrderPosition
	{
		get => _orderPosition;
		set => _orderPosition = value;
	}

	public string UniqueStoreID => _uniqueStoreID;
	#endregion

	#region Articles

	public System.Collections.Generic.List<WebArticle> GetArticles(ArticleActiveMode activeMode)
	{
		var ret = WebProject.ParagraphColumnManager.GetArticlesForParagraphColumn(ID, activeMode);
		return ret;
	}

	#endregion

	#region IWebParagraphColumn
	IWebParagraph IWebParagraphColumn.Paragraph => Paragraph;
	int IWebParagraphColumn.DatabaseID => ID;

	#endregion

	#region Misc

	public void ResetID()
	{
		_id = 0;
	}
	#endregion

	#region Private and non-public stuff

	#region Loading and Storing

	/// <summary>
	/// Updates only UniqueStoreID and OrderPosition of the existing row, with dependency checks
	/// around the write. An empty column throws because there is no row to update.
	/// </summary>
	private void storeOrderPosition(StoreInformation storeInformation)
	{
		if (IsEmpty)
		{
			throw new ZpRuntimeBusinessLogicException("This function should only be called for non-empty objects.");
		}

		if (IsEmpty)
		{
			Store(storeInformation);
			return;
		}

		if (storeInformation == null || storeInformation.MustCheckDependencies)
		{
			WebProject.DependencyManager.CheckDependenciesPosition(this, DependencyCheckMode.BeforeStore, storeInformation);
		}

		using (var updater = WebProject.DataQuerier.CreateUpdater())
		{
			updater.Open(new DataCacheInformation("ParagraphColumn"), $@"SELECT * FROM [ParagraphColumn] WHERE [ID]={_id}");
			var row = updater.Row;

			// A fresh GUID is written on every position store.
			row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
			row["OrderPosition"] = DBHelper.WriteField(_orderPosition);

			updater.Update();
		}

		if (storeInformation == null || storeInformation.MustCheckDependencies)
		{
			WebProject.DependencyManager.CheckDependenciesPosition(this, DependencyCheckMode.AfterStore, storeInformation);
		}
	}

	public override void Load(DataRow row)
	{
		base.Load(row);

		DBHelper.ReadField(out _id, row["ID"]);
		DBHelper.ReadField(out _uniqueStoreID, row["UniqueStoreID"]);
		DBHelper.ReadField(out _pageID, row["PageID"]);
		DBHelper.ReadField(out _containerID, row["ContainerID"]);
		DBHelper.ReadField(out _paragraphID, row["ParagraphID"]);
		_editingMode = DBHelper.ReadFieldEnum<EditingMode>(row["EditingMode"], EnumMode.ReadByName);
		DBHelper.ReadField(out _previousSelf, row["PreviousSelf"]);
		DBHelper.ReadField(out _editingOwnerUnique, row["EditingOwnerUnique"]);
		DBHelper.ReadField(out _areaName, row["AreaName"]);
		DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);

		// Non-empty FieldValues XML replaces _values; an empty column keeps the current
		// dictionary.
		DBHelper.ReadField(out string values, row["FieldValues"]);
		loadFieldValues(values);

		DBHelper.ReadField(out string dynamicSettings, row["DynamicSettings"]);
		DynamicSettings = WebEntityBase.LoadDynamicSettings(dynamicSettings, null);
	}

	/// <summary>
	/// Writes every persisted field into the row, with a new GUID as UniqueStoreID on each store.
	/// </summary>
	protected override void Store(DataRow row, StoreInformation storeInformation)
	{
		base.Store(row, storeInformation);

		row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
		row["PageID"] = DBHelper.WriteFieldInteger(_pageID);
		row["ParagraphID"] = DBHelper.WriteFieldInteger(_paragraphID);
		row["ContainerID"] = DBHelper.WriteFieldInteger(_containerID);
		row["EditingMode"] = DBHelper.WriteFieldInteger((int)_editingMode);
		row["PreviousSelf"] = DBHelper.WriteField(_previousSelf);
		row["EditingOwnerUnique"] = DBHelper.WriteField(_editingOwnerUnique);
		row["AreaName"] = DBHelper.WriteField(_areaName);
		row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
		row["FieldValues"] = DBHelper.WriteField(storeFieldValues());

		row["DynamicSettings"] = DBHelper.WriteField(WebEntityBase.StoreDynamicSettings(DynamicSettings));
	}

	/// <summary>
	/// Opens the row selected by _id, or a new one from CheckGetOrAddNewRow, fills it through
	/// Store(row, …), and updates it.
	/// </summary>
	public override void Store(StoreInformation storeInformation)
	{
		// In any mode other than Writable this returns before any dependency check or write.
		if (WebProject.ReadOnlyMode != ReadOnlyMode.Writable)
		{
			return;
		}

		base.Store(storeInformation);

		if (storeInformation == null || storeInformation.MustCheckDependencies)
		{
			WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeStore, storeInformation);
		}

		using (var updater = WebProject.DataQuerier.CreateUpdater())
		{
			updater.Open(new DataCacheInformation("ParagraphColumn"), $@"SELECT * FROM [ParagraphColumn] WHERE [ID]={_id}");
			var row = updater.CheckGetOrAddNewRow();

			Store(row, storeInformation);

			// _id is passed by reference, so Update can write back the ID of a newly added row.
			updater.Update(ref _id, "ParagraphColumn");
		}

		if (storeInformation == null || storeInformation.MustCheckDependencies)
		{
			WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterStore, storeInformation);
		}
	}

	/// <summary>
	/// Returns at once unless the project is writable. Otherwise it deletes the articles in every
	/// active mode, each with the same store information, before deleting the column's own row by
	/// parameterized ID.
	/// </summary>
	public override void Delete(StoreInformation storeInformation)
	{
		if (WebProject.ReadOnlyMode != ReadOnlyMode.Writable)
		{
			return;
		}

		base.Delete(storeInformation);

		if (storeInformation == null || storeInformation.MustCheckDependencies)
		{
			WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete, storeInformation);
		}

		// Delete paragraph column articles
		var articles = GetArticles(ArticleActiveMode.All);
		if (articles != null)
		{
			foreach (var webArticle in articles)
			{
				webArticle.Delete(storeInformation);
			}
		}

		// Delete
		WebProject.DataQuerier.ExecuteNonQuery(
			@"DELETE FROM [ParagraphColumn] WHERE [ID]=@ID",
			WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@ID", ID)),
				new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("ParagraphColumn"));

		if (storeInformation == null || storeInformation.MustCheckDependencies)
		{
			WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterDelete, storeInformation);
		}
	}

	/// <summary>
	/// Copies every field from another column, the ID included, and builds new dictionary objects
	/// from the source's two dictionaries.
	/// </summary>
	public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
	{
		base.CopyFrom(source, storeInformation);

		// Copying from itself or from another type leaves these fields untouched.
		if (source != this && source is WebParagraphColumn webParagraphColumn)
		{
			_id = webParagraphColumn._id;
			_uniqueStoreID = webParagraphColumn._uniqueStoreID;
			_pageID = webParagraphColumn._pageID;
			_paragraphID = webParagraphColumn._paragraphID;
			_containerID = webParagraphColumn._containerID;
			_editingMode = webParagraphColumn._editingMode;
			_previousSelf = webParagraphColumn._previousSelf;
			_editingOwnerUnique = webParagraphColumn._editingOwnerUnique;
			_areaName = webParagraphColumn._areaName;
			_orderPosition = webParagraphColumn._orderPosition;

			DynamicSettings = new StringStringDictionary(webParagraphColumn.DynamicSettings);

			_values = new StringObjectDictionary(webParagraphColumn._values);
		}
	}

	/// <summary>
	/// Passes the text through CleanInvalidXmlCharacters and parses it. Each /fields/field
	/// element's inner text is unescaped for nested CDATA and stored under its name attribute.
	/// </summary>
	private void loadFieldValues(string values)
	{
		if (!string.IsNullOrEmpty(values))
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.LoadXml(values.CleanInvalidXmlCharacters());

			System.Xml.XmlNodeList nodes = doc.SelectNodes("/fields/field");
			if (nodes != null)
			{
				// A new dictionary replaces the old one, so keys missing from the XML are dropped.
				_values = new StringObjectDictionary();

				foreach (System.Xml.XmlNode node in nodes)
				{
					if (node.Attributes != null)
					{
						_values[node.Attributes["name"].Value] = ProducerStringHelper.CheckUnescapeForNestedCDataSection(node.InnerText);
					}
				}
			}
		}
	}

	/// <summary>
	/// Writes one field element per non-empty key, named by attribute, with the value converted to
	/// a string inside a CDATA section.
	/// </summary>
	private string storeFieldValues()
	{
		System.Xml.XmlDocument doc = XmlHelper.CreateDocument();
		System.Xml.XmlElement fieldsElement = doc.CreateElement("fields");
		doc.AppendChild(fieldsElement);

		foreach (string key in _values.Keys)
		{
			if (!string.IsNullOrEmpty(key))
			{
				System.Xml.XmlElement fieldElement = doc.CreateElement("field");
				fieldElement.SetAttribute("name", key);
				if (string.IsNullOrEmpty(key))
				{
					fieldElement.Value = ConvertHelper.ToString(_values[key]);
				}
				else
				{
					fieldElement.AppendChild(doc.CreateCDataSection(ConvertHelper.ToString(_values[key]).CheckEscapeForNestedCDataSection()));
				}

				fieldsElement.AppendChild(fieldElement);
			}
		}

		return doc.OuterXml;
	}

	internal void AssignValues(StringObjectDictionary values)
	{
		_values = new StringObjectDictionary(values);
	}
	#endregion

	/// <summary>
	/// Reads this column's area style from the page template info, so the page must resolve.
	/// </summary>
	IArticleStyleLike IDynamicDialogPartProvider.ArticleStyle
		=> Page.GetPageTemplateInfo().GetAreaInfo(_areaName).ParagraphColumnStyle;

	WebArticle IDynamicDialogPartProvider.Article => null;

	/// <summary>
	/// New means not yet stored, the same test as IsEmpty.
	/// </summary>
	bool IDynamicDialogPartProvider.IsNew => this.ID <= 0;
	#endregion

	/// <summary>
	/// Copies through CopyFrom with StoreInformation.All, so the clone keeps the same ID and
	/// selects the same database row.
	/// </summary>
	public WebParagraphColumn Clone()
	{
		var ret = new WebParagraphColumn(WebProject);
		ret.CopyFrom(this, StoreInformation.All);
		return ret;
	}
}
