/*
 * Represents one paragraph row of the Paragraph table and keeps it in sync with the database. Load
 * copies the row's columns into fields, and the two Store overloads write them back through an
 * updater; when the project is writable, dependency checks run before and after unless
 * StoreInformation turns them off. Named field values live in _values and round-trip through a
 * "fields" XML document. Columns, page, container and articles are not held; each access looks
 * them up by ID through the project's managers. Symlink state is kept in _targetParagraphID, and
 * CopyFrom, Clone and CopyAndStoreDeepFrom record the source's ID in WasCopiedFromParagraphID.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common;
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
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using System.Runtime.InteropServices; // For "ComVisible".
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
#endregion

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core
{
	[ComVisible(true)]
	[DebuggerDisplay("ID = {_id}, order = {OrderPosition}, area = {AreaName}")]
	public sealed class WebParagraph : WebEntityBase, IUniqueStoreID, IOrderPosition, IComparable, IEquatable<WebParagraph>, IComparable<WebParagraph>, IWebParagraph, IEditingModeCapable, IDynamicDialogPartProvider,
		ISimpleNameValueStorage, IArticleLike, ICssProps, ISymlinkableEntity
	{
		public WebParagraph(WebProject project)
			: base(project)
		{
		}

		/// <summary>
		/// Re-reads this paragraph's row by _id and reloads every field from it. It does nothing
		/// for an unstored paragraph (ID &lt;= 0).
		/// </summary>
		public void Reload()
		{
			if (!IsEmpty)
			{
				var commandText = @"SELECT *
                    FROM [Paragraph]
                    WHERE [ID]=@ID";

				var row = WebProject.DataQuerier?.ExecuteRow(commandText,
					WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", _id)),
					new DataCacheInformation("Paragraph"));

				Load(row);
			}
		}

// interface IArticleLike

		string IArticleLike.TypeName => @"Paragraph";

		/// <summary>
		/// Named field values. Load, AssignValues and CopyFrom replace the whole instance rather
		/// than editing it in place.
		/// </summary>
		private StringObjectDictionary _values = new StringObjectDictionary();
		public StringObjectDictionary Values
		{
			get
			{
				// Reading Values also writes into _values, so even a plain read changes what the
				// next Store saves.
				applyArtificialDefaultValues();
				return _values;
			}
		}

		/// <summary>
		/// Writes "column-count" and fills in widths and units for columns 1 to N. A width counts
		/// as unset when it is within 0.001 of zero, and an empty unit becomes "%". For example,
		/// with 3 columns and no "column-width-2", that key becomes 33.33… and
		/// "column-width-unit-2" becomes "%". Widths already set are kept, and keys for column
		/// numbers above N are left as they are.
		/// </summary>
		private void applyArtificialDefaultValues()
		{
			var columnCount = Columns.Count;
			_values["column-count"] = columnCount;
			for (var loop = 1; loop <= columnCount; loop++)
			{
				var columnWidthName = $"column-width-{loop}";
				var columnWidthUnitName = $"column-width-unit-{loop}";
				var width = ConvertHelper.ToDouble(_values[columnWidthName], CultureInfo.InvariantCulture,
					NumberStyles.Float | NumberStyles.AllowTrailingSign | NumberStyles.AllowThousands);
				var unit = ConvertHelper.ToString(_values[columnWidthUnitName]);
				if (Math.Abs(width - 0.0) < 0.001)
				{
					_values[columnWidthName] = 100.0/columnCount;
				}
				if (string.IsNullOrEmpty(unit))
				{
					_values[columnWidthUnitName] = "%";
				}
			}
		}

		/// <summary>
		/// A paragraph with ID 0 or below has not been stored yet; ResetID puts a paragraph back
		/// into this state.
		/// </summary>
		public override bool IsEmpty => (ID <= 0);

		[JsonIgnore]
		public WebParagraphColumnCollection Columns => WebProject?.ParagraphColumnManager.GetParagraphColumns(ID);

		[JsonIgnore]
		public WebPage Page
		{
			// Only the ID is kept. The getter looks the page up each time, and assigning null
			// stores 0.
			get => WebProject.PageManager.GetPageByID(_pageID);
			set => _pageID = value?.ID ?? 0;
		}

		[JsonIgnore]
		public WebContainer Container
		{
			get => WebProject.ContainerManager.GetContainerByID(_containerID);
			set => _containerID = value?.ID ?? 0;
		}

		private int _pageID;
		public int PageID
		{
			get => _pageID;
			set => _pageID = value;
		}

		private int _containerID;
		public int ContainerID
		{
			get => _containerID;
			set => _containerID = value;
		}

		private EditingMode _editingMode;
		public EditingMode EditingMode
		{
			get => _editingMode;
			set => _editingMode = value;
		}

		private string _previousSelf;
		public string PreviousSelf
		{
			get => _previousSelf;
			set => _previousSelf = value;
		}

		private string _editingOwnerUnique;
		public string EditingOwnerUnique
		{
			get => _editingOwnerUnique;
			set => _editingOwnerUnique = value;
		}

		/// <summary>
		/// Load, AssignDynamicSettings and CopyFrom replace this dictionary. CssClass and InlineCss
		/// are just the "cssClass" and "inlineCss" keys inside it.
		/// </summary>
		public StringStringDictionary DynamicSettings { get; private set; } = new StringStringDictionary();

		private int _id;
		public int ID => _id;

		private string _areaName;
		public string AreaName
		{
			get => _areaName;
			set => _areaName = value;
		}

		public string CssClass
		{
			get => DynamicSettings["cssClass"];
			set => DynamicSettings["cssClass"] = value;
		}

		public string InlineCss
		{
			get => DynamicSettings["inlineCss"];
			set => DynamicSettings["inlineCss"] = value;
		}

		public int CompareTo(object obj) => CompareTo(obj as WebParagraph);

		/// <summary>
		/// Paragraphs with the same ID compare as 0. Otherwise they are ordered by OrderPosition,
		/// and null sorts after any paragraph. Two paragraphs with different IDs but the same
		/// OrderPosition also compare as 0, so Equals returns true for them.
		/// </summary>
		public int CompareTo(WebParagraph other)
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

		public bool Equals(WebParagraph other) => (CompareTo(other) == 0);

		/// <summary>
		/// Runs the order-only write inside OrderPositionHelper.SafeStoreOrderPosition. The nested
		/// StoreInformation is cast to the concrete type.
		/// </summary>
		public void StoreOrderPosition(OrderPositionStoreInformation information)
		{
			OrderPositionHelper.SafeStoreOrderPosition(information, () => 
			{
				storeOrderPosition((StoreInformation)information.StoreInformation);
			});
		}

		private int _orderPosition;
		public int OrderPosition
		{
			get => _orderPosition;
			set => _orderPosition = value;
		}

		private string _uniqueStoreID;
		public string UniqueStoreID => _uniqueStoreID; 

		int IWebParagraph.DatabaseID => ID;

		IWebParagraphColumn[] IWebParagraph.GetColumns(ArticleActiveMode activeMode)
		{
			var list = new List<IWebParagraphColumn>();
			list.AddRange(WebProject.ParagraphColumnManager.GetParagraphColumns(ID, activeMode).ToArray());
			return list.ToArray();
		}

		public void ResetID()
		{
			_id = 0;
		}

		/// <summary>
		/// Updates only OrderPosition and a fresh UniqueStoreID on the existing row; the other
		/// columns are not written. The UPDATE targets _id, so an unstored paragraph would match
		/// nothing, which is why it throws instead. The "N" format writes the GUID as 32 hex digits
		/// with no hyphens.
		/// </summary>
		private void storeOrderPosition(StoreInformation storeInformation)
		{
			if (IsEmpty)
			{
				throw new ZpRuntimeBusinessLogicException("This function should only be called for non-empty objects.");
			}
			if ((storeInformation == null) || storeInformation.MustCheckDependencies)
			{
				WebProject.DependencyManager.CheckDependenciesPosition(this, DependencyCheckMode.BeforeStore, storeInformation);
			}
			//NOTE: Update unique ID
			var updateText = $@"UPDATE [Paragraph] SET [UniqueStoreID]=@U, [OrderPosition]={_orderPosition} WHERE [ID]={_id}";
			WebProject.DataQuerier?.ExecuteNonQuery(updateText,
				WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@U", Guid.NewGuid().ToString("N"))), 
				new DataCacheInformation("Paragraph")
			);
			if ((storeInformation == null) || storeInformation.MustCheckDependencies)
			{
				WebProject.DependencyManager.CheckDependenciesPosition(this, DependencyCheckMode.AfterStore, storeInformation);
			}
		}

		public List<WebArticle> GetArticles(ArticleActiveMode activeMode)
		{
			var list = WebProject.ParagraphManager.GetArticlesForParagraph(ID, activeMode);
			return list;
		}

		/// <summary>
		/// base.Load runs first, then the paragraph's own columns are read. loadFieldValues
		/// replaces _values only when the FieldValues column is non-empty, so an empty column keeps
		/// whatever values the instance already had.
		/// </summary>
		public override void Load(DataRow row)
		{
			base.Load(row);
			DBHelper.ReadField(out _id, row["ID"]);
			DBHelper.ReadField(out _uniqueStoreID, row["UniqueStoreID"]);
			DBHelper.ReadField(out _pageID, row["PageID"]);
			DBHelper.ReadField(out _containerID, row["ContainerID"]);
			_editingMode = DBHelper.ReadFieldEnum<EditingMode>(row["EditingMode"], EnumMode.EnumByValue);
			DBHelper.ReadField(out _previousSelf, row["PreviousSelf"]);
			DBHelper.ReadField(out _editingOwnerUnique, row["EditingOwnerUnique"]);
			DBHelper.ReadField(out _areaName, row["AreaName"]);
			DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
			loadSymlinkValues(row);
			string fieldValues;
			DBHelper.ReadField(out fieldValues, row["FieldValues"]);
			loadFieldValues(fieldValues);
			string dynamicSettingsXml;
			DBHelper.ReadField(out dynamicSettingsXml, row["DynamicSettings"]);
			DynamicSettings = LoadDynamicSettings(dynamicSettingsXml, null);
		}

		/// <summary>
		/// Each save writes a new GUID, so UniqueStoreID changes on every store. FieldValues is
		/// serialized straight from _values, so the artificial column defaults are saved only if
		/// Values was read beforehand. Symlink columns store 0 as null.
		/// </summary>
		protected override void Store(DataRow row, StoreInformation storeInformation)
		{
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
			storeSymlinkValues(row);
		}

		/// <summary>
		/// Does nothing unless the project is writable. The updater opens the row selected by _id
		/// (an unstored paragraph has _id 0), fills it in through Store(row, …), and receives _id
		/// by reference.
		/// </summary>
		public override void Store(StoreInformation storeInformation)
		{
			if (WebProject.ReadOnlyMode == ReadOnlyMode.Writable)
			{
				base.Store(storeInformation);
				if ((storeInformation == null) || storeInformation.MustCheckDependencies)
				{
					WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeStore, storeInformation);
				}
				using (var updater = WebProject.DataQuerier?.CreateUpdater())
				{
					updater?.Open(new DataCacheInformation("Paragraph"), $"SELECT * FROM [Paragraph] WHERE [ID]={_id}");
					var row = updater?.CheckGetOrAddNewRow();
					Store(row, storeInformation);
					updater?.Update(ref _id, "Paragraph");
				}
				if ((storeInformation == null) || storeInformation.MustCheckDependencies)
				{
					WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterStore, storeInformation);
				}
			}
		}

		/// <summary>
		/// Deletes every column of the paragraph first, then the paragraph row itself, with
		/// dependency checks around the whole operation. Nothing happens when the project is not
		/// writable.
		/// </summary>
		public override void Delete(StoreInformation storeInformation)
		{
			if (WebProject.ReadOnlyMode == ReadOnlyMode.Writable)
			{
				base.Delete(storeInformation);
				if ((storeInformation == null) || storeInformation.MustCheckDependencies)
				{
					WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete, storeInformation);
				}
				var columns = WebProject.ParagraphColumnManager.GetParagraphColumns(ID);
				if (columns != null)
				{
					foreach (var column in columns)
					{
						column.Delete(storeInformation);
					}
				}
				var commandText = @"DELETE FROM [Paragraph] WHERE [ID]=@ID";
				WebProject.DataQuerier?.ExecuteNonQuery(commandText,
					WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", ID)), 
					new DataCacheInformation("Paragraph")
				);
				if ((storeInformation == null) || storeInformation.MustCheckDependencies)
				{
					WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterDelete, storeInformation);
				}
			}
		}

		/// <summary>
		/// The ID is copied too, so a copy that is stored without ResetID writes to the source's
		/// row. Both dictionaries are copied into new instances, so later edits do not reach the
		/// source. Copying from itself stops after base.CopyFrom.
		/// </summary>
		public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			base.CopyFrom(source, storeInformation);
			if (ReferenceEquals(source, this))
			{
				return;
			}
			var sourceAsMySelf = (source as WebParagraph);
			if (sourceAsMySelf != null)
			{
				_id = sourceAsMySelf._id;
				_uniqueStoreID = sourceAsMySelf._uniqueStoreID;
				_areaName = sourceAsMySelf._areaName;
				_pageID = sourceAsMySelf._pageID;
				_containerID = sourceAsMySelf._containerID;
				_editingMode = sourceAsMySelf._editingMode;
				_previousSelf = sourceAsMySelf._previousSelf;
				_editingOwnerUnique = sourceAsMySelf._editingOwnerUnique;
				_orderPosition = sourceAsMySelf._orderPosition;
				// This sets WasCopiedFromParagraphID to the source's own ID, not to the source's
				// WasCopiedFromParagraphID, and copies the source's symlink target.
				copyInheritanceValues(sourceAsMySelf);
				DynamicSettings = new StringStringDictionary(sourceAsMySelf.DynamicSettings);
				_values = new StringObjectDictionary(sourceAsMySelf._values);
			}
		}

		/// <summary>
		/// Each /fields/field node becomes one entry, keyed by its "name" attribute. A repeated
		/// name keeps the last node's text. Invalid XML characters are stripped before parsing, and
		/// out-of-memory failures carry the XML length and the paragraph ID.
		/// </summary>
		private void loadFieldValues(string values)
		{
			if (!string.IsNullOrEmpty(values))
			{
				NorvoFenXmlHelper.ProtectOutOfMemoryException(() =>
				{
					var doc = new XmlDocument();
					doc.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));
					var nodes = doc.SelectNodes("/fields/field");
					if (nodes != null)
					{
						_values = new StringObjectDictionary();
						foreach (XmlNode node in nodes)
						{
							if (node.Attributes != null)
							{
								_values[node.Attributes[@"name"].Value] = ProducerStringHelper.CheckUnescapeForNestedCDataSection(node.InnerText);
							}
						}
					}
				}, () => $"XML length {values.Length}, container ID {ID}.");
			}
		}

		/// <summary>
		/// Builds a &lt;fields&gt; document with one &lt;field name="…"&gt; per key and the value
		/// inside a CDATA section. Values are converted to strings and escaped for nesting, which
		/// loadFieldValues reverses. Empty keys are skipped. Keys are copied to an array before the
		/// loop.
		/// </summary>
		private string storeFieldValues()
		{
			var doc = XmlHelper.CreateDocument();
			var root = doc.CreateElement("fields");
			doc.AppendChild(root);
			foreach (var key in _values.Keys.ToArray())
			{
				if (!string.IsNullOrEmpty(key))
				{
					var item = doc.CreateElement("field");
					item.SetAttribute("name", key);
					item.AppendChild(doc.CreateCDataSection(ProducerStringHelper.CheckEscapeForNestedCDataSection(ConvertHelper.ToString(_values[key]))));
					root.AppendChild(item);
				}
			}
			return doc.OuterXml;
		}

		/// <summary>
		/// Copied so that the caller's dictionary and this paragraph's dictionary stay independent.
		/// </summary>
		internal void AssignDynamicSettings(StringStringDictionary dynamicSettings)
		{
			DynamicSettings = new StringStringDictionary (dynamicSettings);
		}

		internal void AssignValues(StringObjectDictionary values)
		{
			_values = new StringObjectDictionary(values);
		}

		/// <summary>
		/// Style comes from the page template's area info for _areaName. This looks it up with
		/// true, while StyleSafe passes false.
		/// </summary>
		IArticleStyleLike IDynamicDialogPartProvider.ArticleStyle => PageTemplateFileManager.GetPageTemplateInfo(Page).GetAreaInfo(_areaName, true)?.ParagraphStyle;

		WebArticle IDynamicDialogPartProvider.Article => null;

		bool IDynamicDialogPartProvider.IsNew => (ID <= 0);

		IArticleStyleLike IArticleLike.Style => ((IDynamicDialogPartProvider)this).ArticleStyle;
		IArticleStyleLike IArticleLike.StyleSafe => PageTemplateFileManager.GetPageTemplateInfo(Page).GetAreaInfo(_areaName, false)?.ParagraphStyle;

		/// <summary>
		/// The clone keeps the source's ID and stays in the same project.
		/// </summary>
		public WebParagraph Clone()
		{
			var result = new WebParagraph(WebProject);
			result.CopyFrom(this, StoreInformation.All);
			return result;
		}

		/// <summary>
		/// Same as Clone, except the copy belongs to destinationWebProject and uses the given
		/// StoreInformation.
		/// </summary>
		public WebParagraph Clone(StoreInformation storeInformation, WebProject destinationWebProject)
		{
			var result = new WebParagraph(destinationWebProject);
			result.CopyFrom(this, storeInformation);
			return result;
		}

		/// <summary>
		/// Copies the source, then moves it to the destination page and clears the ID and unique ID
		/// so Store creates a new row. With a container, the container's ID and area name are
		/// taken; without one, ContainerID becomes 0 and the source's area name stays.
		/// </summary>
		public void CopyAndStoreDeepFrom(WebParagraph sourceParagraph, WebPage destinationPage, WebContainer destinationContainer, StoreInformation storeInformation, bool asSymlink)
		{
			CopyFrom(sourceParagraph, storeInformation);
			_pageID = destinationPage.ID;
			ResetID();
			ResetUnique();
			if (destinationContainer != null)
			{
				_containerID = destinationContainer.ID;
				_areaName = destinationContainer.AreaName;
			}
			else
			{
				_containerID = 0;
			}
			// A symlink copy points at the source's final target, never at another link. For
			// example, copying symlink B (target 5) gives target 5, and copying real paragraph 5
			// also gives target 5. Without asSymlink, the target copied from the source is kept,
			// so copying a symlink still produces a symlink.
			if (asSymlink)
			{
				_targetParagraphID = (sourceParagraph.IsSymlink ? sourceParagraph._targetParagraphID : sourceParagraph.ID);
			}
			Store(storeInformation);
		}

		private int _wasCopiedFromParagraphID;
		public int WasCopiedFromParagraphID
		{
			get => _wasCopiedFromParagraphID;
			set => _wasCopiedFromParagraphID = value;
		}

		private int _targetParagraphID;
		public int TargetParagraphID
		{
			get => _targetParagraphID;
			set => _targetParagraphID = value;
		}

		/// <summary>
		/// Any positive TargetParagraphID makes this paragraph a symlink.
		/// </summary>
		public bool IsSymlink => (_targetParagraphID > 0);

		/// <summary>
		/// Asks ParagraphSymlinkHelper on every access whether any paragraph points to this ID.
		/// </summary>
		public bool IsTarget => ParagraphSymlinkHelper.AreParagraphsPointingToParagraph(WebProject, ID);

		[JsonIgnore]
		ISymlinkableEntity ISymlinkableEntity.Target => IsTarget ? this : ParagraphSymlinkHelper.GetEffectiveTargetParagraph(this);

		int ISymlinkableEntity.ID => ID;

		int ISymlinkableEntity.WasCopiedFromEntityID => WasCopiedFromParagraphID;

		int ISymlinkableEntity.TargetEntityID => TargetParagraphID;

		SymlinkElementType ISymlinkableEntity.ElementType => SymlinkElementType.Paragraph;

		[JsonIgnore]
		ISymlinkableEntity ISymlinkableEntity.Parent => Container;

		[JsonIgnore]
		ISymlinkableEntity[] ISymlinkableEntity.Children => Columns.Cast<ISymlinkableEntity>().ToArray();

		private void loadSymlinkValues(DataRow row)
		{
			DBHelper.ReadField(out _targetParagraphID, row["TargetParagraphID"]);
			DBHelper.ReadField(out _wasCopiedFromParagraphID, row["WasCopiedFromParagraphID"]);
		}

		private void storeSymlinkValues(DataRow row)
		{
			// A value of 0 is written as null for both symlink columns.
			row["TargetParagraphID"] = DBHelper.WriteField(_targetParagraphID, NullBehaviour.ZeroAsNull);
			row["WasCopiedFromParagraphID"] = DBHelper.WriteField(_wasCopiedFromParagraphID, NullBehaviour.ZeroAsNull);
		}

		private void copyInheritanceValues(WebParagraph other)
		{
			_targetParagraphID = other._targetParagraphID;
			_wasCopiedFromParagraphID = other._id;
		}
	}
}
