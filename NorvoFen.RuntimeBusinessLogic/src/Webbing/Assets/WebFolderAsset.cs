/*
 * Represents a folder asset: a source folder that may hold '$(' placeholders for the web project
 * to resolve, a relative destination folder, a subfolder flag, and two lists of include and
 * exclude match items. Load and Store move the asset between a row of the Asset table and the
 * database. LoadValues and StoreValues write the folder settings and both lists into an 'items'
 * XML element and read them back. Match kinds cross the XML as the strings 'substring' and 'regex'
 * through the two converter helpers, and Clone works by calling CopyFrom on a new asset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Xml;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
{
	public class WebFolderAsset : WebAsset, ICloneableExtended
	{
		public WebFolderAsset(WebProject webProject)
			: base(AssetType.Folder, webProject)
		{ }

		#region Properties

		/// <summary>
		/// Stored as entered, placeholders included; EffectiveSourceFolderAbsolute resolves it on
		/// every read.
		/// </summary>
		private string _sourceFolderPathAbsolute;

		private string _destinationFolderRelative;

		private bool _includeSubFolders;

		/// <summary>
		/// CopyFrom replaces both lists with new instances, while LoadValues clears them in place.
		/// A list reference taken from IncludeItems or ExcludeItems stops being the live list after
		/// a CopyFrom.
		/// </summary>
		private List<FolderAssetIncludeExcludeItem> _includeItems = new List<FolderAssetIncludeExcludeItem>();

		private List<FolderAssetIncludeExcludeItem> _excludeItems =	new List<FolderAssetIncludeExcludeItem>();

		/// <summary>
		/// In case the relative path contains for example '$(Base)',
		/// this property will decode it.
		/// </summary>
		public ZlpDirectoryInfo EffectiveSourceFolderAbsolute
			{
			get
				{
				// Null or empty gives null, and Validate rejects that as a missing folder.
				if (string.IsNullOrEmpty(_sourceFolderPathAbsolute)) return null;
				// Only a path that contains '$(' goes through CompletePaths and GetFullPath. Any
				// other path is wrapped exactly as stored, so a relative path stays relative.
				if (_sourceFolderPathAbsolute.Contains("$("))
					{
					string path = WebProject.CompletePaths(_sourceFolderPathAbsolute);
					path = ZetaLongPaths.ZlpPathHelper.GetFullPath(path);
					return new ZlpDirectoryInfo(path);
					}
				else
					{
					return new ZlpDirectoryInfo(_sourceFolderPathAbsolute);
					}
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
			get
				{
				if (this.IncludeSubFolders == false) return Resources.Str_No;
				return Resources.Str_Yes;
				}
			}

		public bool IncludeSubFolders
			{
			get { return _includeSubFolders; }
			set { _includeSubFolders = value; }
			}

		/// <summary>
		/// Falls back to the source folder path when the base name is null or empty.
		/// </summary>
		public override string Name
			{
			get
				{
				string name = base.Name;
				if (!string.IsNullOrEmpty(name)) return name;
				return this.SourceFolderPathAbsolute;
				}
			set { base.Name = value; }
			}

		public List<FolderAssetIncludeExcludeItem> IncludeItems
			{
			get { return _includeItems; }
			}

		public List<FolderAssetIncludeExcludeItem> ExcludeItems
			{
			get { return _excludeItems; }
			}

		public override string VisualPath
			{
			get { return this.CategoryName; }
			}
		#endregion

		#region Methods

		/// <summary>
		/// Removes only the first item whose Value equals name under an ordinal, case-insensitive
		/// comparison. Duplicates after it stay in the list, and a name that does not match any
		/// item changes nothing.
		/// </summary>
		public void DeleteIncludeItemByName(string name)
			{
			FolderAssetIncludeExcludeItem remove = null;
			foreach (FolderAssetIncludeExcludeItem item in _includeItems)
				{
				if (string.Compare(item.Value, name, StringComparison.OrdinalIgnoreCase) == 0)
					{
					remove = item;
					break;
					}
				}
			if (remove != null) _includeItems.Remove(remove);
			}

		/// <summary>
		/// Same rule as DeleteIncludeItemByName, applied to the exclude list.
		/// </summary>
		public void DeleteExcludeItemByName(string name)
			{
			FolderAssetIncludeExcludeItem remove = null;
			foreach (FolderAssetIncludeExcludeItem item in _excludeItems)
				{
				if (string.Compare(item.Value, name, StringComparison.OrdinalIgnoreCase) == 0)
					{
					remove = item;
					break;
					}
				}
			if (remove != null) _excludeItems.Remove(remove);
			}

		#region WebObject Members

		public override void Load(DataRow row)
			{
			base.Load(row);
			// The type check runs after base.Load has filled the fields, and it fails with the
			// type that was actually read.
			if (this.Type != AssetType.Folder) throw new Exception(string.Format("Folder asset must be 'Folder' but is '{0}'.", this.Type));
			CheckReadRawValuesXml();

			// When the source path is still empty after the earlier calls, the
			// SourceFolderAbsolute column is read, but only if the table has that column;
			// otherwise the path stays empty.
			if (string.IsNullOrEmpty(_sourceFolderPathAbsolute))
				{
				if (row.Table.Columns.Contains("SourceFolderAbsolute"))
					{
					DBHelper.ReadField(out _sourceFolderPathAbsolute, row["SourceFolderAbsolute"]);
					}
				}
			}

		public override void Store(OutputInformation outputInformation)
			{
			// A read-only project makes Store a silent no-op, with no dependency check and no
			// write.
			if (this.WebProject.IsReadOnly) return;
			this.WebProject.DependencyManager.CheckDependencies(this);
			base.Store(outputInformation);

			using (IAdoNetUpdater myUpdater = this.WebProject.DataQuerier.CreateUpdater())
				{
				// Selects the row for this ID. CheckGetOrAddNewRow supplies a new row when there
				// is none, for example for an asset that has never been stored.
				myUpdater.Open(new DataCacheInformation("Asset"),
					string.Format(
						@"SELECT * 
						FROM [Asset] 
						WHERE [ID]={0}",
						this.ID));
				DataRow row = myUpdater.CheckGetOrAddNewRow();
				Store(row, outputInformation);
				// _id is passed by reference, so the update can write the ID back into this asset.
				myUpdater.Update(ref _id, "Asset");
				}
			// Dependencies are checked on both sides of the write, before and after the database
			// row changes.
			this.WebProject.DependencyManager.CheckDependencies(this);
			}

		public override void Delete(OutputInformation outputInformation)
			{
			if (this.WebProject.IsReadOnly) return;
			this.WebProject.DependencyManager.CheckDependencies(this);
			base.Delete(outputInformation);
			}

		/// <summary>
		/// Each file must have a unique name as file name or output subfolder.
		/// </summary>
		public override void Validate()
			{
			base.Validate();
			// A null effective folder reaches this branch as well, so the message is formatted
			// with a null argument.
			if (this.EffectiveSourceFolderAbsolute == null || this.EffectiveSourceFolderAbsolute.Exists == false)
				{
				throw new ValidationException(
					string.Format(Resources.Str_WebFolderAsset_SpecifyAnExistingFolder,
						this.EffectiveSourceFolderAbsolute));
				}
			if (string.IsNullOrEmpty(this.DestinationFolderRelative))
				{
				throw new ValidationException(Resources.Str_WebFolderAsset_EnterADestinationFolder);
				}
			}

		public override void CopyFrom(WebObjectBase source, OutputInformation outputInformation)
			{
			base.CopyFrom(source, outputInformation);
			// Base fields are copied first. The early returns for copying onto itself or from a
			// non-folder source leave only those base fields changed.
			if (this == source) return;
			WebFolderAsset myFolderAsset = source as WebFolderAsset;
			if (myFolderAsset == null) return;

			_sourceFolderPathAbsolute = myFolderAsset._sourceFolderPathAbsolute;
			_destinationFolderRelative = myFolderAsset._destinationFolderRelative;
			_includeSubFolders = myFolderAsset._includeSubFolders;
			// The new lists still hold the same item objects as the source, so editing one item
			// changes it in both assets.
			_includeItems = new List<FolderAssetIncludeExcludeItem>(myFolderAsset._includeItems);
			_excludeItems = new List<FolderAssetIncludeExcludeItem>(myFolderAsset._excludeItems);
			}

		#region ICloneableExtended Members

		public object Clone(OutputInformation outputInformation)
			{
			// The clone belongs to the same web project and gets all of its state through
			// CopyFrom.
			WebFolderAsset clone = new WebFolderAsset(this.WebProject);
			clone.CopyFrom(this, outputInformation);
			return clone;
			}

		#endregion
		#endregion
		#endregion

		#region Helpers

		/// <summary>
		/// Converts back a string to the Enum.
		/// </summary>
		private static FolderAssetIncludeExcludeItem.ValueMatchKind MatchKindStringToEnum(string matchKind)
			{
			// The match is exact and case-sensitive. Any other text, and null, reaches the default
			// branch and throws, for example 'Regex' or a missing matchKind attribute.
			switch (matchKind)
				{
				case "substring":
					return FolderAssetIncludeExcludeItem.ValueMatchKind.Substring;
				case "regex":
					return FolderAssetIncludeExcludeItem.ValueMatchKind.Regex;
				default:
					throw new Exception(string.Format("Unknown match kind '{0}'.", matchKind));
				}
			}

		/// <summary>
		/// Reverses MatchKindStringToEnum. An enum value without a case throws instead of writing
		/// an unreadable string.
		/// </summary>
		private static string MatchKindEnumToString(FolderAssetIncludeExcludeItem.ValueMatchKind matchKind)
			{
			switch (matchKind)
				{
				case FolderAssetIncludeExcludeItem.ValueMatchKind.Substring:
					return "substring";
				case FolderAssetIncludeExcludeItem.ValueMatchKind.Regex:
					return "regex";
				default:
					throw new Exception(string.Format("Unknown match kind '{0}'.", matchKind));
				}
			}

		#region XML

		public override void LoadValues(XmlNode root)
			{
			base.LoadValues(root);
			{
			// The include list is emptied before the items node is checked. Without an 'items'
			// node the list stays empty, while the three scalar fields keep their earlier values.
			_includeItems.Clear();
			XmlNode itemsNode = root.SelectSingleNode("items");
			if (itemsNode != null && itemsNode.Attributes != null)
				{
				XmlHelper.ReadAttribute(out _includeSubFolders, itemsNode.Attributes["subfolders"]);
				XmlHelper.ReadAttribute(out _sourceFolderPathAbsolute, itemsNode.Attributes["sourceFolderPathAbsolute"]);
				XmlHelper.ReadAttribute(out _destinationFolderRelative, itemsNode.Attributes["dstFolderRel"]);

				// The path is taken relative to root, not to itemsNode. An unknown matchKind
				// throws partway through the loop, and the items added before it stay in the list.
				XmlNodeList includeNodeList = root.SelectNodes("items/includes/include");
				if (includeNodeList != null)
					{
					foreach (XmlNode includeNode in includeNodeList)
						{
						FolderAssetIncludeExcludeItem includeItem = new FolderAssetIncludeExcludeItem(this, FolderAssetIncludeExcludeItem.ItemType.Include);
						// A node without attributes is skipped, so it never adds an empty item.
						if (includeNode.Attributes != null)
							{
							string value; XmlHelper.ReadAttribute(out value, includeNode.Attributes["value"]);
							includeItem.Value = value;
							string matchKind; XmlHelper.ReadAttribute(out matchKind, includeNode.Attributes["matchKind"]);
							includeItem.MatchKind = MatchKindStringToEnum(matchKind);
							string regexFlags; XmlHelper.ReadAttribute(out regexFlags, includeNode.Attributes["regexFlags"]);
							includeItem.RegexFlags = regexFlags;
							
							_includeItems.Add(includeItem);
							}
						}
					}
				}
			}

			{
			// This second block looks up 'items' again and reads excludes only when that node
			// exists, using the same rules as the include block.
			_excludeItems.Clear();
			XmlNode itemsNode = root.SelectSingleNode("items");
			if (itemsNode != null && itemsNode.Attributes != null)
				{
				XmlNodeList excludeNodeList = root.SelectNodes("items/excludes/exclude");
				if (excludeNodeList != null)
					{
					foreach (XmlNode excludeNode in excludeNodeList)
						{
						FolderAssetIncludeExcludeItem excludeItem = new FolderAssetIncludeExcludeItem(this, FolderAssetIncludeExcludeItem.ItemType.Exclude);
						if (excludeNode.Attributes != null)
							{
							string value; XmlHelper.ReadAttribute(out value, excludeNode.Attributes["value"]);
							excludeItem.Value = value;
							string matchKind; XmlHelper.ReadAttribute(out matchKind, excludeNode.Attributes["matchKind"]);
							excludeItem.MatchKind = MatchKindStringToEnum(matchKind);
							string regexFlags; XmlHelper.ReadAttribute(out regexFlags, excludeNode.Attributes["regexFlags"]);
							excludeItem.RegexFlags = regexFlags;
							
							_excludeItems.Add(excludeItem);
							}
						}
					}
				}
			}
			}

		public override void StoreValues(XmlElement root)
			{
			base.StoreValues(root);
			// With no owner document nothing is written below the base values, because every
			// element here is created through that document.
			if (root.OwnerDocument == null) return;
			{
			XmlElement itemsNode = root.OwnerDocument.CreateElement("items");
			root.AppendChild(itemsNode);
			// Written with the invariant culture, so the attribute holds 'True' or 'False'.
			itemsNode.SetAttribute("subfolders", _includeSubFolders.ToString(CultureInfo.InvariantCulture));
			itemsNode.SetAttribute("dstFolderRel", _destinationFolderRelative);
			itemsNode.SetAttribute("sourceFolderPathAbsolute", _sourceFolderPathAbsolute);

			// The includes and excludes elements are appended even when their list is empty, so
			// both always appear under 'items'.
			if (root.OwnerDocument != null)
				{
				XmlElement includedItemsNode = root.OwnerDocument.CreateElement("includes");
				itemsNode.AppendChild(includedItemsNode); 

				foreach (FolderAssetIncludeExcludeItem includeFolderAssetItem in _includeItems)
					{
					XmlElement includeFolderAssetNode = root.OwnerDocument.CreateElement("include");
					includeFolderAssetNode.SetAttribute("value", includeFolderAssetItem.Value);
					// Throws for an unmapped match kind, and elements already appended stay in the
					// document.
					includeFolderAssetNode.SetAttribute("matchKind", MatchKindEnumToString(includeFolderAssetItem.MatchKind));
					includeFolderAssetNode.SetAttribute("regexFlags", includeFolderAssetItem.RegexFlags);
					includedItemsNode.AppendChild(includeFolderAssetNode);
					}
				}

			if (root.OwnerDocument != null)
				{
				XmlElement excludedItemsNode = root.OwnerDocument.CreateElement("excludes");
				itemsNode.AppendChild(excludedItemsNode);

				foreach (FolderAssetIncludeExcludeItem excludeFolderAssetItem in _excludeItems)
					{
					XmlElement excludeFolderAssetNode = root.OwnerDocument.CreateElement("exclude");
					excludeFolderAssetNode.SetAttribute("value", excludeFolderAssetItem.Value);
					// Exclude items are written with the same three attributes that LoadValues
					// reads back.
					excludeFolderAssetNode.SetAttribute("matchKind", MatchKindEnumToString(excludeFolderAssetItem.MatchKind));
					excludeFolderAssetNode.SetAttribute("regexFlags", excludeFolderAssetItem.RegexFlags);
					excludedItemsNode.AppendChild(excludeFolderAssetNode);
					}
				}
			}
			}
		#endregion

		#endregion
		}
	}
