/*
 * Describes a project asset that points at a folder on disk, a destination folder given relative
 * to some target, and two ordered lists of include and exclude filters, each matched either as a
 * substring or as a regex. The asset is read from a database row plus an XML values block
 * (LoadValues/StoreValues). Store runs dependency checks before and after writing its row to the
 * Asset table, then logs the write as an insert or update. Clone and CopyFrom duplicate the
 * settings and give the copy new lists that hold the same filter item objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Data;
using NorvoFen.RuntimeBusinessLogic.Code;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Searching;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Workflows;
using System.Runtime.InteropServices;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Data;
using Ralvenor.EnterpriseLibrary.Data.Base;
using Ralvenor.EnterpriseLibrary.Data.Caching;
using Ralvenor.EnterpriseLibrary.Data.Linq;
using Ralvenor.EnterpriseLibrary.Tools;
using NorvoFen.RuntimeBase.Code;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Code.Checkups;
using NorvoFen.RuntimeBusinessLogic.Code.Scripting;
using NorvoFen.RuntimeBase.Code.App;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Logging;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Users;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Folders;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.ChangeLog;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.CachingAspects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets.Renderers;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.ReportSets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.DataProviders;
using NorvoFen.RuntimeBase.Code.Model.Editing;
using System.Windows.Forms;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Languages;
using NorvoFen.Licensing;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets
{
	[ComVisible(true)]
	public class WebFolderAsset : WebAssetWithoutWorkflow, ICloneable
	{
		private string _sourceFolderPathAbsolute;
		private string _destinationFolderRelative;
		private bool _includeSubFolders;
		private List<FolderAssetIncludeExcludeItem> _includeItems = new List<FolderAssetIncludeExcludeItem>();
		private List<FolderAssetIncludeExcludeItem> _excludeItems = new List<FolderAssetIncludeExcludeItem>();

		public WebFolderAsset(WebProject webProject)
			: base(AssetType.Folder, webProject)
		{
			// Folder assets are attached to unversioned version information, so they are not
			// versioned like other assets.
			SetVersionInfo(new WebVersionInformation(
							   webProject,
							   AssociatedVersionType.UnversionedAsset));
		}

		public override void Load(DataRow row)
		{
			base.Load(row);
			// If the source path is still empty after the base load and this call, it is filled
			// from the SourceFolderAbsolute column, but only when the table has that column.
			CheckReadRawValuesXml();
			if (string.IsNullOrEmpty(_sourceFolderPathAbsolute))
			{
				if (row.Table.Columns.Contains("SourceFolderAbsolute"))
				{
					DBHelper.ReadField(out _sourceFolderPathAbsolute, row["SourceFolderAbsolute"]);
				}
			}
		}

		public override void Store()
		{
			// The BeforeStore check runs before anything is written, and the AfterStore check runs
			// only after the row update and change-log entry have finished.
			WebProject.DependencyManager.CheckDependencies(
					   this,
					   DependencyCheckMode.BeforeStore,
					   VersioningVersion);

			base.Store();

			using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
			{
				updater.Open(
					new DataCacheInformation(new string[] { "Asset" }),
					string.Format(
						"SELECT * \r\n" +
						"						FROM [Asset] \r\n" +
						"						WHERE [ID]={0}",
						ID));
				// Store(row) copies this asset's values into the row obtained here, and Update
				// then writes that row back to the Asset table.
				DataRow row = updater.CheckGetOrAddNewRow();
			
				Store(row);

				// IsEmpty is read before Update because Update gets _id by reference and may
				// change it; the value saved here decides whether the change-log entry is an
				// Insert or an Update.
				bool isEmpty = IsEmpty;
				updater.Update(
					ref _id,
					"Asset");

				WriteChangeLogEntry(isEmpty ?
						ChangeLog.WebChangeLogOperationType.Insert :
						ChangeLog.WebChangeLogOperationType.Update);
			}

			WebProject.DependencyManager.CheckDependencies(
					   this,
					   DependencyCheckMode.AfterStore,
					   VersioningVersion);
		}

		public override void Delete()
		{
			// The dependency check runs before base.Delete, so it sees the asset while it still
			// exists.
			WebProject.DependencyManager.CheckDependencies(
					   this,
					   DependencyCheckMode.BeforeDelete,
					   VersioningVersion);

			base.Delete();
		}

		/// <summary>
		/// Finds the include item by name.
		/// </summary>
		/// <param name="name">The name.</param>
		public FolderAssetIncludeExcludeItem FindIncludeItemByName(string name)
		{
			// The match ignores case, so "Bin" finds an item whose Value is "bin"; the first match
			// in list order is returned, and null means none matched.
			foreach (FolderAssetIncludeExcludeItem item in _includeItems)
			{
				if (string.Compare(item.Value, name, true) == 0)
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the exclude item by name.
		/// </summary>
		/// <param name="name">The name.</param>
		public FolderAssetIncludeExcludeItem FindExcludeItemByName(string name)
		{
			foreach (FolderAssetIncludeExcludeItem item in _excludeItems)
			{
				if (string.Compare(item.Value, name, true) == 0)
				{
					return item;
				}
			}
			return null;
		}

		public void DeleteIncludeItemByName(string name)
		{
			FolderAssetIncludeExcludeItem foundItem = null;
			// Only the first case-insensitive match is removed; a second item with the same value
			// stays in the list, and an unknown name changes nothing.
			foreach (FolderAssetIncludeExcludeItem item in _includeItems)
			{
				if (string.Compare(item.Value, name, true) == 0)
				{
					foundItem = item;
					break;
				}
			}
			if (foundItem != null)
			{
				_includeItems.Remove(foundItem);
			}
		}

		public void DeleteExcludeItemByName(string name)
		{
			FolderAssetIncludeExcludeItem foundItem = null;
			foreach (FolderAssetIncludeExcludeItem item in _excludeItems)
			{
				if (string.Compare(item.Value, name, true) == 0)
				{
					foundItem = item;
					break;
				}
			}
			if (foundItem != null)
			{
				_excludeItems.Remove(foundItem);
			}
		}

		/// <summary>
		/// Validates this instance.
		/// </summary>
		public override void Validate()
		{
			base.Validate();
			// A null result (empty source path) and a folder that does not exist both fail here;
			// with null, the message gets an empty value in its placeholder.
			DirectoryInfo info = EffectiveSourceFolderAbsolute;
			if (info == null || !info.Exists)
			{
				throw new ValidationException(string.Format(Resources.Str_WebFolderAsset_SpecifyAnExistingFolder, info));
			}
			if (string.IsNullOrEmpty(DestinationFolderRelative))
			{
				throw new ValidationException(Resources.Str_WebFolderAsset_EnterADestinationFolder);
			}
		}

		public void AddIncludeItem(string value, bool isRegex, string regexFlags)
		{
			FolderAssetIncludeExcludeItem item = new FolderAssetIncludeExcludeItem(this, FolderAssetIncludeExcludeItem.ItemType.Include);

			item.Value = value;
			// isRegex false stores Substring matching; regexFlags is stored whatever the match
			// kind is.
			item.MatchKind = (isRegex ? FolderAssetIncludeExcludeItem.ValueMatchKind.Regex : FolderAssetIncludeExcludeItem.ValueMatchKind.Substring);
			item.RegexFlags = regexFlags;
			IncludeItems.Add(item);
		}

		public void AddExcludeItem(string value, bool isRegex, string regexFlags)
		{
			FolderAssetIncludeExcludeItem item = new FolderAssetIncludeExcludeItem(this, FolderAssetIncludeExcludeItem.ItemType.Exclude);

			item.Value = value;
			item.MatchKind = (isRegex ? FolderAssetIncludeExcludeItem.ValueMatchKind.Regex : FolderAssetIncludeExcludeItem.ValueMatchKind.Substring);
			item.RegexFlags = regexFlags;
			ExcludeItems.Add(item);
		}

		public void DeleteAllIncludeItems()
		{
			IncludeItems.Clear();
		}

		public void DeleteAllExcludeItems()
		{
			ExcludeItems.Clear();
		}

		[ProducerScripting]
		public DirectoryInfo EffectiveSourceFolderAbsolute
		{
			get
			{
				// An empty or null stored path gives null, which Validate reports as a missing
				// folder.
				if (string.IsNullOrEmpty(_sourceFolderPathAbsolute))
				{
					return null;
				}
				else
				{
					// Only paths containing "$(" go through WebProject.CompletePaths, and
					// GetFullPath then makes the result absolute, resolving a relative result
					// against the process's current directory; other paths are wrapped exactly as
					// stored.
					if (_sourceFolderPathAbsolute.Contains("$("))
					{
						string completed = WebProject.CompletePaths(_sourceFolderPathAbsolute);
						completed = Path.GetFullPath(completed);
						return new DirectoryInfo(completed);
					}
					else
					{
						return new DirectoryInfo(_sourceFolderPathAbsolute);
					}
				}
			}
		}

		[ProducerScripting]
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

		[ProducerScripting]
		public bool IncludeSubFolders
		{
			get { return _includeSubFolders; }
			set { _includeSubFolders = value; }
		}

		[ProducerScripting]
		public override string Name
		{
			get
			{
				// With no name of its own, the asset shows its stored source path, so an unnamed
				// asset for "C:\data" is named "C:\data".
				string n = base.Name;
				if (string.IsNullOrEmpty(n))
				{
					return SourceFolderPathAbsolute;
				}
				else
				{
					return n;
				}
			}
			set
			{
				base.Name = value;
			}
		}

		/// <summary>
		/// The live list is returned, so callers that add or remove items change the asset
		/// directly; AddIncludeItem and DeleteAllIncludeItems work through this property.
		/// </summary>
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
			get
			{
				return CategoryName;
			}
		}

		public override bool IsWorkflowEnabled
		{
			get
			{
				// Always false, so no workflow applies to folder assets whatever the project
				// settings are.
				return false;
			}
		}

		public override void CopyFrom(DBObjectBase source)
		{
			base.CopyFrom(source);
			// Copying onto itself skips this block, so the lists are not rebuilt from themselves.
			if (object.ReferenceEquals(this, source) == false)
			{
				WebFolderAsset webFolderAsset = source as WebFolderAsset;
				if (webFolderAsset != null)
				{
					_sourceFolderPathAbsolute = webFolderAsset._sourceFolderPathAbsolute;
					_destinationFolderRelative = webFolderAsset._destinationFolderRelative;
					_includeSubFolders = webFolderAsset._includeSubFolders;
					// New lists are made, but they hold the same item objects as the source, so
					// changing an item's Value or flags shows in both assets.
					_includeItems = new List<FolderAssetIncludeExcludeItem>(webFolderAsset._includeItems);
					_excludeItems = new List<FolderAssetIncludeExcludeItem>(webFolderAsset._excludeItems);
				}
			}
		}

		private static FolderAssetIncludeExcludeItem.ValueMatchKind MatchKindStringToEnum(string matchKind)
		{
			// Any other value, null included, falls back to Substring, so a missing matchKind
			// attribute loads as substring matching.
			if (matchKind == "substring")
			{
				return FolderAssetIncludeExcludeItem.ValueMatchKind.Substring;
			}
			else if (matchKind == "regex")
			{
				return FolderAssetIncludeExcludeItem.ValueMatchKind.Regex;
			}
			else
			{
				return FolderAssetIncludeExcludeItem.ValueMatchKind.Substring;
			}
		}

		/// <summary>
		/// The reverse of MatchKindStringToEnum, so a stored item loads back with the same match
		/// kind.
		/// </summary>
		private static string MatchKindEnumToString(FolderAssetIncludeExcludeItem.ValueMatchKind matchKind)
		{
			if (matchKind == FolderAssetIncludeExcludeItem.ValueMatchKind.Substring)
			{
				return "substring";
			}
			else if (matchKind == FolderAssetIncludeExcludeItem.ValueMatchKind.Regex)
			{
				return "regex";
			}
			else
			{
				return "substring";
			}
		}

		#region Serialization
		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);
			// The lists are cleared first so that loading replaces the filters instead of adding
			// to ones already held.
			_includeItems.Clear();
			XmlNode itemsNode = root.SelectSingleNode("items");
			// Without an items node, the three folder settings keep whatever values they had
			// before this call.
			if (itemsNode != null)
			{
				XmlHelper.ReadAttribute(out _includeSubFolders, itemsNode.Attributes["subfolders"]);
				XmlHelper.ReadAttribute(out _sourceFolderPathAbsolute, itemsNode.Attributes["sourceFolderPathAbsolute"]);
				XmlHelper.ReadAttribute(out _destinationFolderRelative, itemsNode.Attributes["dstFolderRel"]);
			}
			// Items are added in document order, which keeps the order they were stored in.
			XmlNodeList nodeItems = root.SelectNodes("items/includes/include");
			foreach (XmlNode node in nodeItems)
			{
				FolderAssetIncludeExcludeItem item = new FolderAssetIncludeExcludeItem(this, FolderAssetIncludeExcludeItem.ItemType.Include);
				string val;
				XmlHelper.ReadAttribute(out val, node.Attributes["value"]);
				item.Value = val;
				string matchKind;
				XmlHelper.ReadAttribute(out matchKind, node.Attributes["matchKind"]);
				item.MatchKind = MatchKindStringToEnum(matchKind);
				string s;
				XmlHelper.ReadAttribute(out s, node.Attributes["regexFlags"]);
				item.RegexFlags = s;
				_includeItems.Add(item);
			}

			_excludeItems.Clear();
			{
				XmlNodeList nodeList = root.SelectNodes("items/excludes/exclude");
				foreach (XmlNode node in nodeList)
				{
					FolderAssetIncludeExcludeItem item = new FolderAssetIncludeExcludeItem(this, FolderAssetIncludeExcludeItem.ItemType.Exclude);
					string val;
					XmlHelper.ReadAttribute(out val, node.Attributes["value"]);
					item.Value = val;
					string matchKind;
					XmlHelper.ReadAttribute(out matchKind, node.Attributes["matchKind"]);
					item.MatchKind = MatchKindStringToEnum(matchKind);
					string s;
					XmlHelper.ReadAttribute(out s, node.Attributes["regexFlags"]);
					item.RegexFlags = s;
					_excludeItems.Add(item);
				}
			}
		}

		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);
			// Writes one items element that carries the folder settings as attributes, with an
			// includes child and an excludes child; this is the layout LoadValues reads back.
			XmlElement itemsNode = root.OwnerDocument.CreateElement("items");
			root.AppendChild(itemsNode);
			// The bool is written with ToString, giving "True" or "False".
			itemsNode.SetAttribute("subfolders", _includeSubFolders.ToString());
			itemsNode.SetAttribute("dstFolderRel", _destinationFolderRelative);
			itemsNode.SetAttribute("sourceFolderPathAbsolute", _sourceFolderPathAbsolute);

			XmlElement optionsNode = root.OwnerDocument.CreateElement("includes");
			itemsNode.AppendChild(optionsNode);
			foreach (FolderAssetIncludeExcludeItem item in _includeItems)
			{
				XmlElement optionNode = root.OwnerDocument.CreateElement("include");
				optionNode.SetAttribute("value", item.Value);
				optionNode.SetAttribute("matchKind", MatchKindEnumToString(item.MatchKind));
				optionNode.SetAttribute("regexFlags", item.RegexFlags);
				optionsNode.AppendChild(optionNode);
			}

			{
				// The excludes element is written even when the list is empty, just as includes
				// is.
				XmlElement optionsNode2 = root.OwnerDocument.CreateElement("excludes");
				itemsNode.AppendChild(optionsNode2);
				foreach (FolderAssetIncludeExcludeItem item in _excludeItems)
				{
					XmlElement optionNode = root.OwnerDocument.CreateElement("exclude");
					optionNode.SetAttribute("value", item.Value);
					optionNode.SetAttribute("matchKind", MatchKindEnumToString(item.MatchKind));
					optionNode.SetAttribute("regexFlags", item.RegexFlags);
					optionsNode2.AppendChild(optionNode);
				}
			}
		}
		#endregion

		public object Clone()
		{
			// The clone shares this asset's WebProject, and CopyFrom gives it new lists that still
			// hold the same item objects.
			WebFolderAsset clone = new WebFolderAsset(WebProject);
			clone.CopyFrom(this);
			return clone;
		}
	}
}
