/*
 * Represents a stored content block in a named area of a page, holding its ID, page, order
 * position, editing state, free-form field values, dynamic CSS settings and symlink IDs, and maps
 * them to and from rows of the Container table. Load fills the fields from a DataRow, while the
 * public Store opens an updater on the row for the current ID, fills it through the protected
 * Store overload and writes the resulting ID back into _id. Store, Delete and StoreOrderPosition
 * wrap their database work in before and after dependency checks unless the StoreInformation turns
 * them off. Field values are kept as a fields/field XML document, and a positive target ID turns
 * the container into a symlink to another container.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common;
using ZetaAsync;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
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
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core
{
	[System.Diagnostics.DebuggerDisplay("ID = {_id}, order = {OrderPosition}, area = {AreaName}")]
	public sealed class WebContainer : WebEntityBase, IUniqueStoreID, IOrderPosition,
		IComparable, IEquatable<WebContainer>, IComparable<WebContainer>, IWebContainer,
		IDynamicDialogPartProvider, ISimpleNameValueStorage, IEditingModeCapable,
		IArticleLike,
		ICssProps,
		ISymlinkableEntity
	{
		private string _areaName;
		private int _id;
		private int _orderPosition;
		private int _pageID;
		private EditingMode _editingMode;
		private string _previousSelf;
		private string _editingOwnerUnique;
		private string _uniqueStoreID;
		private int _wasCopiedFromContainerID;
		/// <summary>
		/// A positive value marks this container as a symlink (see IsSymlink); zero means an
		/// ordinary container.
		/// </summary>
		private int _targetContainerID;
		/// <summary>
		/// Assignments replace this dictionary rather than clearing it, so a reference taken
		/// earlier through Values keeps the old contents.
		/// </summary>
		private StringObjectDictionary _values = new StringObjectDictionary();

		/// <summary>
		/// Persisted as XML in the DynamicSettings column; CssClass and InlineCss read and write
		/// the cssClass and inlineCss entries of this dictionary.
		/// </summary>
		public StringStringDictionary DynamicSettings { get; private set; } = new StringStringDictionary();

		public WebContainer(WebProject project) : base(project)
		{
		}

		/// <summary>
		/// Looked up through the container manager on every access rather than cached, and null
		/// when no project is set.
		/// </summary>
		[JsonIgnore]
		public WebParagraphCollection Paragraphs =>
			WebProject?.ContainerManager.GetParagraphsForContainer(ID);

		/// <summary>
		/// Special function for Flavor.
		/// </summary>
		/// <param name="dynamicSettings"></param>
		internal void AssignDynamicSettings(StringStringDictionary dynamicSettings)
		{
			// Replaces the settings reference instead of merging into the existing entries.
			DynamicSettings = new StringStringDictionary(dynamicSettings);
		}

		/// <summary>
		/// Special function for Flavor.
		/// </summary>
		/// <param name="values"></param>
		internal void AssignValues(StringObjectDictionary values)
		{
			_values = new StringObjectDictionary(values);
		}

		/// <inheritdoc />
		public string CssClass
		{
			get => DynamicSettings["cssClass"];
			set => DynamicSettings["cssClass"] = value;
		}

		/// <inheritdoc />
		public string InlineCss
		{
			get => DynamicSettings["inlineCss"];
			set => DynamicSettings["inlineCss"] = value;
		}

		/// <summary>
		/// This function reloads this entity from the database.
		/// </summary>
		public void Reload()
		{
			// Empty containers (ID zero or less) have no row to read, so nothing happens for them.
			if (!IsEmpty)
			{
				var row =
					WebProject.DataQuerier?.ExecuteRow(@"SELECT *
                    FROM [Container]
                    WHERE [ID]=@ID",

						WebProject.DataQuerier.CreateParameterCollection(
							WebProject.DataQuerier.CreateParameter("@ID", _id)),

						new DataCacheInformation(new[] { "Container" }));

				// Load overwrites every field from the row, discarding unsaved in-memory changes.
				Load(row);
			}
		}

		string IArticleLike.TypeName => "Container";

		IArticleStyleLike IArticleLike.Style => ((IDynamicDialogPartProvider) this).ArticleStyle;

		/// <summary>
		/// Passes false to GetAreaInfo where ArticleStyle passes true; the result is null when no
		/// area info comes back.
		/// </summary>
		IArticleStyleLike IArticleLike.StyleSafe => PageTemplateFileManager.GetPageTemplateInfo(Page)
			.GetAreaInfo(_areaName, false)?.ContainerStyle;

		public StringObjectDictionary Values
		{
			get
			{
				applyArtificialDefaultValues();

				return _values;
			}
		}

		[JsonIgnore]
		public WebPage Page
		{
			// Resolved through the page manager on every read; assigning null stores page ID 0.
			get => WebProject?.PageManager.GetPageByID(_pageID);
			set => _pageID = value?.ID ?? 0;
		}

		public int PageID
		{
			get => _pageID;
			set => _pageID = value;
		}

		/// <summary>
		/// Tells whether this object is empty.
		/// Note that a valid object might consider itself empty.
		/// </summary>
		public override bool IsEmpty => ID <= 0;

		/// <summary>
		/// Returns the ID.
		/// This is a read-only variable because only this assembly is allowed to change it.
		/// </summary>
		public int ID => _id;

		public string AreaName
		{
			get => _areaName;
			set => _areaName = value;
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

		private void applyArtificialDefaultValues()
		{
		}

		/// <inheritdoc />
		public int CompareTo(object obj)
		{
			// Anything that is not a WebContainer becomes null here and so compares as -1.
			return CompareTo(obj as WebContainer);
		}

		/// <inheritdoc />
		public int CompareTo(WebContainer other)
		{
			if (other == null)
				return -1;
			// Two blocks with the same ID compare as equal whatever their order positions are.
			// Different IDs are ranked by order position only, so two different blocks at the same
			// position also compare as 0; Equals compares IDs instead.
			if (_id.CompareTo(other._id) == 0)
				return 0;

			// Example: IDs 3 and 7 at positions 10 and 2 give 10.CompareTo(2), a positive value,
			// so container 3 sorts after container 7.
			return _orderPosition.CompareTo(other._orderPosition);
		}

		/// <inheritdoc />
		public bool Equals(WebContainer other)
		{
			// Equality is by database ID alone, so two unsaved containers with ID 0 are equal.
			return other != null && _id == other._id;
		}

		/// <inheritdoc />
		public void StoreOrderPosition(OrderPositionStoreInformation information)
		{
			// The inner StoreInformation is cast explicitly, so any other type there throws
			// InvalidCastException when the delegate runs.
			OrderPositionHelper.SafeStoreOrderPosition(information, () =>
			{
				storeOrderPosition((StoreInformation) information.StoreInformation);
			});
		}

		/// <summary>
		/// This function resets the ID, setting it to 0.
		/// </summary>
		public void ResetID()
		{
			// IsEmpty becomes true, and the next Store selects the row for ID 0.
			_id = 0;
		}

		/// <summary>
		/// Stores the order position.
		/// </summary>
		private void storeOrderPosition(StoreInformation storeInformation)
		{
			// This function makes no sense for empty objects.
			if (IsEmpty)
				throw new ZpRuntimeBusinessLogicException(
					"This function should only be called for non-empty objects.");

			// Do not store new objects when we want to store their order position.
			if (IsEmpty)
			{
				Store(storeInformation);
				return;
			}

			// Check dependencies.
			if (storeInformation == null || storeInformation.MustCheckDependencies)
				WebProject.DependencyManager.CheckDependenciesPosition(this,
					DependencyCheckMode.BeforeStore, storeInformation);

			// Store order position.
			WebProject.DataQuerier?.ExecuteNonQuery(
				$"UPDATE [Container] SET [UniqueStoreID]=@U, [OrderPosition]={_orderPosition} " +
				$"WHERE [ID]={_id}",

				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@U", Guid.NewGuid().ToString("N"))),

				new DataCacheInformation(new[] { "Container" })
			);

			// Check dependencies.
			if (storeInformation == null || storeInformation.MustCheckDependencies)
				WebProject.DependencyManager.CheckDependenciesPosition(
					this, DependencyCheckMode.AfterStore, storeInformation);
		}

		/// <inheritdoc />
		public override void Load(DataRow row)
		{
			// Base fields are read first, then the container columns.
			base.Load(row);

			DBHelper.ReadField(out _id, row["ID"]);
			DBHelper.ReadField(out _uniqueStoreID, row["UniqueStoreID"]);
			DBHelper.ReadField(out _pageID, row["PageID"]);
			_editingMode = DBHelper.ReadFieldEnum<EditingMode>(row["EditingMode"]);
			DBHelper.ReadField(out _previousSelf, row["PreviousSelf"]);
			DBHelper.ReadField(out _editingOwnerUnique, row["EditingOwnerUnique"]);
			DBHelper.ReadField(out _areaName, row["AreaName"]);
			DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);

			// Symlink IDs are read before the field values and dynamic settings.
			loadSymlinkValues(row);

			// Load field values.
			DBHelper.ReadField(out string values, row["FieldValues"]);
			// A null or empty column leaves _values unchanged, which for a new container is an
			// empty dictionary.
			loadFieldValues(values);

			// Load dynamic settings.
			DBHelper.ReadField(out string xml, row["DynamicSettings"]);
			DynamicSettings = LoadDynamicSettings(xml);
		}

		/// <inheritdoc />
		protected override void Store(DataRow row, StoreInformation storeInformation)
		{
			base.Store(row, storeInformation);

			// A fresh GUID is written on each save; _uniqueStoreID in memory only changes when the
			// row is loaded again.
			row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
			row["PageID"] = DBHelper.WriteField(_pageID);
			row["EditingMode"] = DBHelper.WriteField((int) _editingMode);
			row["PreviousSelf"] = DBHelper.WriteField(_previousSelf);
			row["EditingOwnerUnique"] = DBHelper.WriteField(_editingOwnerUnique);
			row["PreviousSelf"] = DBHelper.WriteField(_previousSelf);
			row["AreaName"] = DBHelper.WriteField(_areaName);
			row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
			// storeFieldValues turns _values into the XML that loadFieldValues parses back.
			row["FieldValues"] = DBHelper.WriteField(storeFieldValues());

			// Store dynamic settings.
			row["DynamicSettings"] = DBHelper.WriteField(StoreDynamicSettings(DynamicSettings));

			storeSymlinkValues(row);
		}

		/// <inheritdoc />
		public override void Store(StoreInformation storeInformation)
		{
			// In any mode other than Writable the whole method does nothing and raises no error.
			if (WebProject.ReadOnlyMode == ReadOnlyMode.Writable)
			{
				base.Store(storeInformation);

				// Check dependencies.
				if (storeInformation == null || storeInformation.MustCheckDependencies)
					WebProject.DependencyManager.CheckDependencies(this,
						DependencyCheckMode.BeforeStore, storeInformation);

				// The updater is disposed at the end of this block, after the row has been
				// written.
				using (var updater = WebProject.DataQuerier?.CreateUpdater())
				{
					// _id is an int, so formatting it into the SQL only ever inserts a number.
					updater?.Open(new DataCacheInformation(new[] { "Container" }),
						$"SELECT * FROM [Container] WHERE [ID]={_id}");

					var row = updater?.CheckGetOrAddNewRow();

					Store(row, storeInformation);

					// Update takes _id by reference, so the ID of a newly added row is in place
					// before the after-store check and the symlink steps below.
					updater?.Update(ref _id, "Container");
				}

				// Check dependencies.
				if (storeInformation == null || storeInformation.MustCheckDependencies)
					WebProject.DependencyManager.CheckDependencies(this,
						DependencyCheckMode.AfterStore, storeInformation);

				// A symlink passes its target's ID and its own to the permission copy; a target
				// passes its own ID and 0.
				if (IsSymlink)
				{
					EntityHelper.CopyContainerPermissionsToAssociatedObjects(WebProject, TargetContainerID, ID, storeInformation);
					// Both branches then copy the page ID onto this container's paragraphs.
					EntityHelper.CopyPageIDToContainerParagraphs(WebProject, Page, ID);
				}
				else if (IsTarget)
				{
					EntityHelper.CopyContainerPermissionsToAssociatedObjects(WebProject, ID, 0, storeInformation);
					EntityHelper.CopyPageIDToContainerParagraphs(WebProject, Page, ID);
				}
			}
		}

		/// <inheritdoc />
		public override void Delete(StoreInformation storeInformation)
		{
			// As in Store, nothing is deleted unless the project is writable.
			if (WebProject.ReadOnlyMode == ReadOnlyMode.Writable)
			{
				base.Delete(storeInformation);

				// Check dependencies.
				if (storeInformation == null || storeInformation.MustCheckDependencies)
					WebProject.DependencyManager.CheckDependencies(this,
						DependencyCheckMode.BeforeDelete, storeInformation);

				// Delete paragraphs.
				// This also checks further dependencies.
				// The articles, images, files, and flash items are checked.
				foreach (var paragraph in WebProject.ContainerManager.GetParagraphsForContainer(ID))
					paragraph.Delete(storeInformation);

				// Delete container.
				// We do not check any further dependencies.				
				WebProject.DataQuerier?.ExecuteNonQuery(@"DELETE FROM [Container] WHERE [ID]=@ID",

					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@ID", ID)),

					new DataCacheInformation(new[] { "Container" }));

				// Check dependencies.
				if (storeInformation == null || storeInformation.MustCheckDependencies)
					WebProject.DependencyManager.CheckDependencies(this,
						DependencyCheckMode.AfterDelete, storeInformation);
			}
		}

		/// <inheritdoc />
		public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			// Base values are copied first in every case, including copying from itself.
			base.CopyFrom(source, storeInformation);

			// Copying from itself skips the field assignments, which would otherwise also set the
			// copied-from ID to its own ID.
			if (source != this)
			{
				var src = source as WebContainer;
				// A source of another type only receives the base copy.
				if (src != null)
				{
					// The ID is copied too; CopyAndStoreDeepFrom calls ResetID afterwards so the
					// copy is stored with ID 0.
					_id = src._id;
					_uniqueStoreID = src._uniqueStoreID;
					_areaName = src._areaName;
					_pageID = src._pageID;
					_editingMode = src._editingMode;
					_previousSelf = src._previousSelf;
					_editingOwnerUnique = src._editingOwnerUnique;
					_orderPosition = src._orderPosition;

					// Records src._id as the copied-from ID and inherits the source's target ID.
					copyInheritanceValues(src);

					DynamicSettings = new StringStringDictionary(src.DynamicSettings);
					_values = new StringObjectDictionary(src._values);
				}
			}
		}

		private void loadFieldValues(string values)
		{
			// Null or empty input keeps the current dictionary.
			if (!String.IsNullOrEmpty(values))
			{
				// The first delegate parses the XML; the second only builds a description of the
				// input for the helper.
				NorvoFenXmlHelper.ProtectOutOfMemoryException(() =>
					{
						// Clean up invalid XML characters, if any, or this will result
						// in Parse() crashing ZP.
						// See: https://stackoverflow.com/questions/8331119/escape-invalid-xml-characters-in-c-sharp
						// and: https://msdn.microsoft.com/en-us/library/7c3a543f%28v=vs.110%29.aspx.

						var document = new XmlDocument();
						// Characters that XML does not allow are removed first so LoadXml does not
						// throw on them.
						document.LoadXml(
							NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));

						// Only field elements directly under a fields root element are read.
						var nodes = document.SelectNodes("/fields/field");
						if (nodes != null)
						{
							// The dictionary is rebuilt rather than merged, so names absent from
							// the XML are dropped.
							_values = new StringObjectDictionary();

							// Each name attribute becomes a key and the element's inner text,
							// passed through the nested CDATA unescape helper, its value.
							foreach (XmlNode node in nodes)
								if (node.Attributes != null)
									_values[node.Attributes["name"].Value] =
										ProducerStringHelper.
											CheckUnescapeForNestedCDataSection(
												node.InnerText);
						}
					},

				// Machine-readable extra info.
				() =>
				{
					// For a 2048-character string on container 15 this gives "XML length 2048,
					// container ID 15.".
					return $"XML length {values.Length}, container ID {ID}.";
				});
			}
		}

		private string storeFieldValues()
		{
			XmlDocument doc = Ralvenor.VoyagerLibrary.Common.XmlHelper.CreateDocument();

			var fieldsNode = doc.CreateElement("fields");
			doc.AppendChild(fieldsNode);

			// Keys are copied to an array before the loop, and empty keys are left out of the XML.
			foreach (string key in _values.Keys.ToArray())
			{
				if (!String.IsNullOrEmpty(key))
				{
					XmlElement node = doc.CreateElement("field");
					node.SetAttribute("name", key);

					if (String.IsNullOrEmpty(key))
					{
						node.Value =
							ConvertHelper.ToString(_values[key]);
					}
					else
					{
						// Each value is converted to a string, passed through the nested CDATA
						// escape helper and wrapped in a CDATA section; loadFieldValues applies
						// the matching unescape.
						node.AppendChild(
							doc.CreateCDataSection(
								ProducerStringHelper.CheckEscapeForNestedCDataSection(
									ConvertHelper.ToString(_values[key]))));
					}

					fieldsNode.AppendChild(node);
				}
			}

			// Gives, for example, <fields><field name="title"><![CDATA[Hello]]></field></fields>,
			// or just an empty fields element when there are no values.
			return doc.OuterXml;
		}

		/// <summary>
		/// This function returns all articles for this container,
		/// optionally only active ones.
		/// </summary>
		/// <param name="activeMode">What kind of articles to look for.</param>
		/// <returns>Returns the wanted articles.</returns>
		public List<WebArticle> GetArticles(ArticleActiveMode activeMode)
		{
			// The container manager does the filtering by active mode.
			return WebProject.ContainerManager.GetArticlesForContainer(ID, activeMode);
		}

		/// <inheritdoc />
		IWebParagraph[] IWebContainer.GetParagraphs(ArticleActiveMode activeMode)
		{
			// All returns every paragraph; any other mode keeps only paragraphs with at least one
			// article in that mode.
			switch (activeMode)
			{
				case ArticleActiveMode.All:
					return WebProject.ContainerManager.GetParagraphsForContainer(ID).Cast<IWebParagraph>().ToArray();

				default:
					return WebProject.ContainerManager.GetParagraphsForContainer(ID).Where(p => p.GetArticles(activeMode).Any()).Cast<IWebParagraph>().ToArray();
			}
		}

		/// <summary>
		/// This is used to order the containers.
		/// </summary>
		public int OrderPosition
		{
			get => _orderPosition;
			set => _orderPosition = value;
		}

		/// <summary>
		/// The unique ID to use when storing this object.
		/// </summary>
		public string UniqueStoreID => _uniqueStoreID;

		/// <summary>
		/// Passes true to GetAreaInfo, unlike StyleSafe.
		/// </summary>
		IArticleStyleLike IDynamicDialogPartProvider.ArticleStyle => PageTemplateFileManager.GetPageTemplateInfo(Page).GetAreaInfo(_areaName, true)?.ContainerStyle;

		WebArticle IDynamicDialogPartProvider.Article => null;

		/// <summary>
		/// Only ID 0 counts as new here, while IsEmpty also treats negative IDs as empty.
		/// </summary>
		bool IDynamicDialogPartProvider.IsNew => ID == 0;

		#region IContainer Members
		int IWebContainer.DatabaseID => ID;

		int IWebContainer.OrderPosition => OrderPosition;

		#endregion

		/// <summary>
		/// Builds a container in the destination project and copies all values, ID included,
		/// through CopyFrom; nothing is stored.
		/// </summary>
		public WebContainer Clone(StoreInformation storeInformation, WebProject destinationWebProject)
		{
			var webContainer = new WebContainer(destinationWebProject);

			webContainer.CopyFrom(this, storeInformation);

			return webContainer;
		}

		public void CopyAndStoreDeepFrom(
			WebContainer sourceContainer,
			WebPage destinationPage,
			string destinationArea,

			StoreInformation storeInformation,
			bool asSymlink)
		{
			// The source is copied first, then moved to the destination page and area with its ID
			// cleared, so Store runs with ID 0.
			CopyFrom(sourceContainer, storeInformation);

			_pageID = destinationPage.ID;
			ResetID();
			ResetUnique();
			_areaName = destinationArea;

			// Without asSymlink the target ID inherited through CopyFrom stays, so copying a
			// symlink still gives a symlink.
			if (asSymlink)
			{
				// Copying symlink 9 whose target is 4 as a symlink gives target 4, not 9, so a
				// symlink never points at another symlink through this path.
				_targetContainerID = sourceContainer.IsSymlink ? sourceContainer._targetContainerID : sourceContainer.ID;
			}

			Store(storeInformation);
		}

		#region Symlinks

		/// <summary>
		/// This uniquely points to the container this one was copied from.
		/// </summary>
		public int WasCopiedFromContainerID
		{
			get => _wasCopiedFromContainerID;
			set => _wasCopiedFromContainerID = value;
		}

		/// <summary>
		/// This points to another container.
		/// </summary>
		public int TargetContainerID
		{
			get => _targetContainerID;
			set => _targetContainerID = value;
		}

		/// <inheritdoc/>
		public bool IsSymlink => _targetContainerID > 0;

		/// <inheritdoc/>
		public bool IsTarget => ContainerSymlinkHelper.AreContainersPointingToContainer(WebProject, ID);

		#region ISymlinkableEntity members

		/// <inheritdoc/>
		[JsonIgnore]
		ISymlinkableEntity ISymlinkableEntity.Target => IsTarget ? this : ContainerSymlinkHelper.GetEffectiveTargetContainer(this);

		int ISymlinkableEntity.ID => ID;

		int ISymlinkableEntity.WasCopiedFromEntityID => WasCopiedFromContainerID;

		int ISymlinkableEntity.TargetEntityID => TargetContainerID;

		/// <summary>
		/// Identifies this entity to the symlink code as a container.
		/// </summary>
		SymlinkElementType ISymlinkableEntity.ElementType => SymlinkElementType.Container;

		/// <summary>
		/// Containers are the top level here, so there is no parent entity.
		/// </summary>
		[JsonIgnore]
		ISymlinkableEntity ISymlinkableEntity.Parent => null;

		/// <summary>
		/// Children are this container's paragraphs, read fresh from the container manager.
		/// </summary>
		[JsonIgnore]
		ISymlinkableEntity[] ISymlinkableEntity.Children => Paragraphs.Cast<ISymlinkableEntity>().ToArray();

		#endregion

		/// <summary>
		/// Loads all symlink values from database.
		/// </summary>
		/// <param name="row">DataRow object.</param>
		private void loadSymlinkValues(DataRow row)
		{
			// Symlink columns are read together with the other fields in Load.
			DBHelper.ReadField(out _targetContainerID, row["TargetContainerID"]);
			DBHelper.ReadField(out _wasCopiedFromContainerID, row["WasCopiedFromContainerID"]);
		}

		/// <summary>
		/// Stores all symlink values into database.
		/// </summary>
		/// <param name="row">DataRow object.</param>
		private void storeSymlinkValues(DataRow row)
		{
			// Both IDs are written with NullBehaviour.DBNull, the same way for each.
			row["TargetContainerID"] = DBHelper.WriteField(_targetContainerID,
				NullBehaviour.DBNull);

			row["WasCopiedFromContainerID"] = DBHelper.WriteField(_wasCopiedFromContainerID,
				NullBehaviour.DBNull);
		}

		/// <summary>
		/// Copies values for symlink inheritance.
		/// </summary>
		/// <param name="other">Object to copy from.</param>
		private void copyInheritanceValues(WebContainer other)
		{
			// The copied-from ID is the source's own ID, not its copied-from ID, so a copy of a
			// copy records its direct source.
			_targetContainerID = other._targetContainerID;
			_wasCopiedFromContainerID = other._id;
		}

		#endregion
	}

	public class WebContainerCollection : List<WebContainer>
	{
		public WebContainerCollection()
		{
		}

		/// <summary>
		/// A null sequence gives an empty list instead of an exception.
		/// </summary>
		public WebContainerCollection(IEnumerable<WebContainer> collection) : base(collection ?? Array.Empty<WebContainer>())
		{
		}

		public WebContainerCollection(int capacity) : base(capacity)
		{
		}
	}
}
