/*
 * Models a folder asset of a web project: a source folder, a relative destination folder,
 * subfolder and delete-target flags, and lists of include and exclude rules. Its settings are
 * written as XML by StoreValues under an "items" element and read back by LoadValues with the same
 * attribute names. Load reads a database row and then the raw values XML, and it falls back to the
 * SourceFolderAbsolute column only when the XML gave no source path. Store and Delete act only
 * when the project is writable, and they wrap the base operation in dependency checks. CopyFrom
 * and Clone give the copy its own rule objects whose parent is the new asset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Folders
{
	public class WebFolderAsset : WebAsset
	{
		#region Member variables

		private string _destinationFolderRelative;
		private bool _includeSubFolders;
		private bool _deleteTarget;
		private string _sourceFolderPathAbsolute;

		#endregion

		#region Public properties

		/// <summary>
		/// Both lists are replaced in CopyFrom and cleared and refilled in LoadValues, so
		/// references held elsewhere can go stale.
		/// </summary>
		public List<FolderAssetIncludeExcludeItem> IncludeItems { get; private set; } = new List<FolderAssetIncludeExcludeItem>();

		public List<FolderAssetIncludeExcludeItem> ExcludeItems { get; private set; } = new List<FolderAssetIncludeExcludeItem>();

		#endregion

		#region Constructors

		public WebFolderAsset(WebProject webProject) : base(AssetType.Folder, webProject) {}

		#endregion

		#region Public properties

		/// <summary>
		/// This is computed on every read and returns null when no source path is stored. A path
		/// containing "$(", such as "$(X)\img", is completed by the project and then made a full
		/// path. Any other path goes through LogCentral.ExpandFilePathMacros.
		/// </summary>
		public ZlpDirectoryInfo EffectiveSourceFolderAbsolute
		{
			get
			{
				if (string.IsNullOrEmpty(_sourceFolderPathAbsolute))
				{
					return null;
				}

				if (_sourceFolderPathAbsolute.Contains("$("))
				{
					// from project
					var completedSourceFolderAbsolute = WebProject.CompletePaths(_sourceFolderPathAbsolute);
					completedSourceFolderAbsolute = ZlpPathHelper.GetFullPath(completedSourceFolderAbsolute);
					return new ZlpDirectoryInfo(completedSourceFolderAbsolute);
				}

				return new ZlpDirectoryInfo(LogCentral.ExpandFilePathMacros(_sourceFolderPathAbsolute));
			}
		}

		public string SourceFolderPathAbsolute
		{
			get { return _sourceFolderPathAbsolute; }
			set { _sourceFolderPathAbsolute = value; }
		}

		public string DestinationFolderRelative
		{
			get { return _destinationFolderRelative; }
			set { _destinationFolderRelative = value; }
		}

		public string IncludeSubFoldersFormatted
		{
			// Localized yes/no text for display.
			get { return (IncludeSubFolders ? Properties.Resources.Str_Yes : Properties.Resources.Str_No); }
		}

		public bool IncludeSubFolders
		{
			get { return _includeSubFolders; }
			set { _includeSubFolders = value; }
		}

		public bool DeleteTarget
		{
			get { return _deleteTarget; }
			set { _deleteTarget = value; }
		}

		#endregion

		#region Public properties (from WebObjectBase)

		public override string Name
		{
			// An unnamed asset shows its source folder path as its name.
			get { return (string.IsNullOrEmpty(base.Name) ? SourceFolderPathAbsolute : base.Name); }
			set { base.Name = value; }
		}

		#endregion

		#region Public methods (from WebObjectBase)

		public override void Load(DataRow row)
		{
			base.Load(row);

			// Runs after base.Load, so it checks the type the row just supplied.
			if (Type != AssetType.Folder) throw new Common.ZpRuntimeBusinessLogicException(string.Format("Folder asset must be 'Folder' but is „{0}“.", Type));

			CheckReadRawValuesXml();

			// read things only while the existing values are empty
			// this is for backward compatibility for the times when reading the raw values xml wasn't implemented yet.
			if (string.IsNullOrEmpty(_sourceFolderPathAbsolute))
			{
				// The column is read only if the table has it, so older tables without it leave
				// the path empty.
				if (row.Table.Columns.Contains("SourceFolderAbsolute")) DBHelper.ReadField(out _sourceFolderPathAbsolute, row["SourceFolderAbsolute"]);
			}
		}

		/// <summary>
		/// The steps run in this order: a before-store dependency check, the base store, writing
		/// this asset's row in the Asset table, then an after-store check. A null storeInformation
		/// counts as requiring both checks. In read-only projects nothing happens.
		/// </summary>
		public override void Store(StoreInformation storeInformation)
		{
			if (WebProject.ReadOnlyMode == ReadOnlyMode.Writable)
			{
				if (storeInformation == null || storeInformation.MustCheckDependencies) WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeStore, storeInformation);

				base.Store(storeInformation);

				using (var updater = WebProject.DataQuerier.CreateUpdater())
				{
					// Selects this asset's row by ID; CheckGetOrAddNewRow then yields that row or
					// a new one.
					updater.Open(new DataCacheInformation("Asset"),
					             $"SELECT * FROM [Asset] WHERE [ID]={ID}");
					var row = updater.CheckGetOrAddNewRow();

					// Fills the row through the row-based Store overload.
					Store(row, storeInformation);

					// The ID field is passed by reference, so the updater can set it, for example
					// for a newly added row.
					updater.Update(ref _id, "Asset");
				}

				if (storeInformation == null || storeInformation.MustCheckDependencies) WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterStore, storeInformation);
			}
		}

		/// <summary>
		/// Unlike Store, only a before-delete check runs; nothing is checked after the base delete.
		/// </summary>
		public override void Delete(StoreInformation storeInformation)
		{
			if (WebProject.ReadOnlyMode == ReadOnlyMode.Writable)
			{
				if (storeInformation == null || storeInformation.MustCheckDependencies) WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete, storeInformation);

				base.Delete(storeInformation);
			}
		}

		#endregion

		#region Public methods

		public void DeleteIncludeItemByName(string name)
		{
			// Takes the first rule whose Value matches the name through EqualsNoCase; an unknown
			// name changes nothing.
			FolderAssetIncludeExcludeItem item = IncludeItems.FirstOrDefault(item1 => item1.Value.EqualsNoCase(name));

			if (item != null) IncludeItems.Remove(item);
		}

		public void DeleteExcludeItemByName(string name)
		{
			FolderAssetIncludeExcludeItem item = ExcludeItems.FirstOrDefault(item1 => item1.Value.EqualsNoCase(name));

			if (item != null) ExcludeItems.Remove(item);
		}

		/// <summary>
		/// The base checks come first. The source folder must resolve and exist, and the
		/// destination must be non-empty. With throwOnInvalid false the method returns false
		/// instead of throwing.
		/// </summary>
		public override bool Validate(bool throwOnInvalid = true)
		{
			var isValid = base.Validate(throwOnInvalid);
			if (!isValid) return false;

			// source folder is mandatory
			if (EffectiveSourceFolderAbsolute == null || !EffectiveSourceFolderAbsolute.Exists)
			{
				if (throwOnInvalid)
				{
					// When no source is set, the folder argument is null and string.Format inserts
					// empty text.
					throw new ValidationException(string.Format(Properties.Resources.SpecifyExistingFolder, EffectiveSourceFolderAbsolute));
				}

				return false;
			}

			if (string.IsNullOrEmpty(DestinationFolderRelative))
			{
				if (throwOnInvalid) throw new ValidationException(Properties.Resources.DestinationFolderMissing);
				return false;
			}

			return true;
		}

		public override void CopyFrom(Webbing.Base.WebObjectBase source, StoreInformation storeInformation)
		{
			// This runs before the self-check, so copying onto itself still passes through the
			// base copy.
			base.CopyFrom(source, storeInformation);

			if (ReferenceEquals(this, source)) return;

			var src = source as WebFolderAsset;
			// A source of another asset type contributes only the base fields.
			if (src != null)
			{
				_sourceFolderPathAbsolute = src._sourceFolderPathAbsolute;
				_destinationFolderRelative = src._destinationFolderRelative;
				_includeSubFolders = src._includeSubFolders;
				_deleteTarget = src._deleteTarget;

				// These are new lists with new item objects that have this asset as their parent.
				IncludeItems = src.IncludeItems.Select(i => new FolderAssetIncludeExcludeItem(this, FolderAssetIncludeExcludeItem.ItemType.Include) { Value = i.Value, MatchKind = i.MatchKind, RegexFlags = i.RegexFlags }).ToList();
				ExcludeItems = src.ExcludeItems.Select(i => new FolderAssetIncludeExcludeItem(this, FolderAssetIncludeExcludeItem.ItemType.Exclude) { Value = i.Value, MatchKind = i.MatchKind, RegexFlags = i.RegexFlags }).ToList();
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Only the exact lower-case words stored by MatchKindEnumToString are accepted. Any other
		/// value, including null, throws, so a bad matchKind attribute makes LoadValues fail.
		/// </summary>
		private static FolderAssetIncludeExcludeItem.ValueMatchKind MatchKindStringToEnum(string matchKind)
		{
			// ReSharper disable once UseStringInterpolation
			switch (matchKind)
			{
				case "substring": return FolderAssetIncludeExcludeItem.ValueMatchKind.Substring;
				case "regex": return FolderAssetIncludeExcludeItem.ValueMatchKind.Regex;
				case "wildcard": return FolderAssetIncludeExcludeItem.ValueMatchKind.Wildcard;
				default:
					throw new ZpRuntimeBusinessLogicException("Unknown match kind „" + matchKind + "“.");
			}
		}

		/// <summary>
		/// Inverse of MatchKindStringToEnum; both must stay in step for stored XML to read back.
		/// </summary>
		private static string MatchKindEnumToString(FolderAssetIncludeExcludeItem.ValueMatchKind matchKind)
		{
			switch (matchKind)
			{
				case FolderAssetIncludeExcludeItem.ValueMatchKind.Substring: return "substring";
				case FolderAssetIncludeExcludeItem.ValueMatchKind.Regex: return "regex";
				case FolderAssetIncludeExcludeItem.ValueMatchKind.Wildcard: return "wildcard";
				default:
					throw new ZpRuntimeBusinessLogicException(string.Format("Unknown match kind „{0}“.", matchKind));
			}
		}

		#endregion

		#region WebObjectBase overrides

		/// <summary>
		/// Reads the four attributes of "items", then every "items/includes/include" and
		/// "items/excludes/exclude" node. If "items" is missing, the four fields keep their earlier
		/// values. The two rule lists are always cleared first. For example, &lt;include
		/// value="*.tmp" matchKind="wildcard"/&gt; becomes an Include rule with Wildcard matching.
		/// </summary>
		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			// Clearing before reading keeps repeated loads from piling up duplicate rules.
			IncludeItems.Clear();
			var rootItems = root.SelectSingleNode("items");
			if (rootItems?.Attributes != null)
			{
				// ReSharper disable once UseIndexedProperty
				XmlHelper.ReadAttribute(out _includeSubFolders, rootItems.Attributes["subfolders"]);
				XmlHelper.ReadAttribute(out _deleteTarget, rootItems.Attributes["deleteTarget"]);
				XmlHelper.ReadAttribute(out _sourceFolderPathAbsolute, rootItems.Attributes["sourceFolderPathAbsolute"]);
				XmlHelper.ReadAttribute(out _destinationFolderRelative, rootItems.Attributes["dstFolderRel"]);
			}

			var nodesInclude = root.SelectNodes("items/includes/include");
			if (nodesInclude != null)
			{
				foreach (XmlNode node in nodesInclude)
				{
					var item = new FolderAssetIncludeExcludeItem(this, FolderAssetIncludeExcludeItem.ItemType.Include);
					// A node without attributes adds no rule.
					if (node.Attributes != null)
					{
						string value;
						XmlHelper.ReadAttribute(out value, node.Attributes["value"]);
						item.Value = value;

						string matchKind;
						XmlHelper.ReadAttribute(out matchKind, node.Attributes["matchKind"]);
						item.MatchKind = MatchKindStringToEnum(matchKind);

						string regexFlags;
						XmlHelper.ReadAttribute(out regexFlags, node.Attributes["regexFlags"]);
						item.RegexFlags = regexFlags;

						IncludeItems.Add(item);
					}
				}
			}

			ExcludeItems.Clear();
			var nodesExclude = root.SelectNodes("items/excludes/exclude");
			if (nodesExclude != null)
			{
				foreach (XmlNode node in nodesExclude)
				{
					var item = new FolderAssetIncludeExcludeItem(this, FolderAssetIncludeExcludeItem.ItemType.Exclude);
					if (node.Attributes != null)
					{
						string value;
						XmlHelper.ReadAttribute(out value, node.Attributes["value"]);
						item.Value = value;

						string matchKind;
						XmlHelper.ReadAttribute(out matchKind, node.Attributes["matchKind"]);
						item.MatchKind = MatchKindStringToEnum(matchKind);

						string regexFlags;
						XmlHelper.ReadAttribute(out regexFlags, node.Attributes["regexFlags"]);
						item.RegexFlags = regexFlags;

						ExcludeItems.Add(item);
					}
				}
			}
		}

		/// <summary>
		/// Writes one "items" element with subfolders, deleteTarget, dstFolderRel and
		/// sourceFolderPathAbsolute attributes, followed by "includes" and "excludes" children
		/// holding one element per rule. These names must match those in LoadValues, or stored
		/// settings no longer load.
		/// </summary>
		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);

			// Without an owner document nothing beyond the base values is written.
			if (root.OwnerDocument != null)
			{
				XmlElement rootItems = root.OwnerDocument.CreateElement("items");
				root.AppendChild(rootItems);
				// Invariant formatting writes "True" or "False" whatever the user culture.
				rootItems.SetAttribute("subfolders", _includeSubFolders.ToString(CultureInfo.InvariantCulture));
				rootItems.SetAttribute("deleteTarget", _deleteTarget.ToString(CultureInfo.InvariantCulture));
				rootItems.SetAttribute("dstFolderRel", _destinationFolderRelative);
				rootItems.SetAttribute("sourceFolderPathAbsolute", _sourceFolderPathAbsolute);

				if (root.OwnerDocument != null)
				{
					XmlElement rootIncludes = root.OwnerDocument.CreateElement("includes");
					rootItems.AppendChild(rootIncludes);
					foreach (FolderAssetIncludeExcludeItem item in IncludeItems)
					{
						XmlElement rootItem = root.OwnerDocument.CreateElement("include");
						rootItem.SetAttribute("value", item.Value);
						// An undefined match kind throws here and leaves the XML partly written.
						rootItem.SetAttribute("matchKind", MatchKindEnumToString(item.MatchKind));
						rootItem.SetAttribute("regexFlags", item.RegexFlags);
						rootIncludes.AppendChild(rootItem);
					}
				}

				if (root.OwnerDocument != null)
				{
					XmlElement rootExcludes = root.OwnerDocument.CreateElement("excludes");
					rootItems.AppendChild(rootExcludes);
					foreach (FolderAssetIncludeExcludeItem item in ExcludeItems)
					{
						XmlElement rootItem = root.OwnerDocument.CreateElement("exclude");
						rootItem.SetAttribute("value", item.Value);
						rootItem.SetAttribute("matchKind", MatchKindEnumToString(item.MatchKind));
						rootItem.SetAttribute("regexFlags", item.RegexFlags);
						rootExcludes.AppendChild(rootItem);
					}
				}
			}
		}

		#endregion

		#region Cloning

		/// <summary>
		/// The clone belongs to the same project and gets its own include and exclude item objects,
		/// as in CopyFrom.
		/// </summary>
		public object Clone(StoreInformation storeInformation)
		{
			// The clone belongs to the same project as this asset.
			var clone = new WebFolderAsset(WebProject);
			clone.CopyFrom(this, storeInformation);
			return clone;
		}

		#endregion
	}

	/// <summary>
	/// A plain list type for folder assets.
	/// </summary>
	public class WebFolderAssetCollection : List<WebFolderAsset> {}
}
