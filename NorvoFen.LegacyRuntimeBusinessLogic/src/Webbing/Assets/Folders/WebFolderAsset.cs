/*
 * Describes a folder asset: an absolute source folder, a relative destination folder, a sub-folder
 * flag and two ordered lists of include and exclude items. Each item matches by substring or by
 * regex. All of these settings are written to an "items" XML element with "includes" and
 * "excludes" children, and LoadValues reads the same layout back. The source path may contain "$("
 * placeholders, which EffectiveSourceFolderAbsolute expands through the project. Store and Delete
 * do nothing on a read-only project, and otherwise call the dependency manager around the base
 * operation. Store also writes the asset row through a data updater.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.App;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using ICloneableExtended = Ralvenor.EnterpriseLibrary.Common.ICloneableExtended;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Folders
{
    public class WebFolderAsset : Base.WebAsset, ICloneableExtended
    {
        /// <summary>
        /// LoadValues clears these lists and CopyFrom replaces them with new lists. IncludeItems
        /// and ExcludeItems hand out the live lists, so changes made through them are saved by
        /// StoreValues.
        /// </summary>
        private List<FolderAssetIncludeExcludeItem> _excludeItems = new List<FolderAssetIncludeExcludeItem>();
        private List<FolderAssetIncludeExcludeItem> _includeItems = new List<FolderAssetIncludeExcludeItem>();

        /// <summary>
        /// These three settings travel in the attributes of the "items" XML element. The source
        /// path can also come from the "SourceFolderAbsolute" column during Load.
        /// </summary>
        private string _destinationFolderRelative;
        private bool _includeSubFolders;
        private string _sourceFolderPathAbsolute;

        public WebFolderAsset(WebProject webProject) : base(AssetType.Folder, webProject)
        {
        }

        /// <summary>
        /// Returns null when no path is set. A path containing "$(" is expanded by
        /// WebProject.CompletePaths and then made absolute with GetFullPath. Any other path is used
        /// exactly as stored.
        /// </summary>
        public ZlpDirectoryInfo EffectiveSourceFolderAbsolute
        {
            get
            {
                if (string.IsNullOrEmpty(_sourceFolderPathAbsolute))
                    return null;

                if (_sourceFolderPathAbsolute.Contains("$("))
                {
                    var path = WebProject.CompletePaths(_sourceFolderPathAbsolute);
                    path = ZlpPathHelper.GetFullPath(path);
                    return new ZlpDirectoryInfo(path);
                }

                return new ZlpDirectoryInfo(_sourceFolderPathAbsolute);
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

        /// <summary>
        /// Shows the flag as the localized yes or no text.
        /// </summary>
        public string IncludeSubFoldersFormatted
        {
            get
            {
                return IncludeSubFolders ? Resources.Str_Yes : Resources.Str_No;
            }
        }
        public bool IncludeSubFolders
        {
            get { return _includeSubFolders; }
            set { _includeSubFolders = value; }
        }

        /// <summary>
        /// An unnamed asset shows its source folder path as its name. The setter still stores only
        /// what it is given.
        /// </summary>
        public override string Name
        {
            get
            {
                var name = base.Name;
                return string.IsNullOrEmpty(name) ? SourceFolderPathAbsolute : name;
            }
            set { base.Name = value; }
        }

        /// <summary>
        /// Item order is kept through StoreValues and LoadValues.
        /// </summary>
        public List<FolderAssetIncludeExcludeItem> IncludeItems
        {
            get { return _includeItems; }
        }
        public List<FolderAssetIncludeExcludeItem> ExcludeItems
        {
            get { return _excludeItems; }
        }

        /// <summary>
        /// Folder assets use the category name as their display path.
        /// </summary>
        public override string VisualPath
        {
            get { return CategoryName; }
        }

        public override void Load(DataRow row)
        {
            base.Load(row);

            // The row must describe a folder asset. Any other type throws right after the base
            // load.
            if (Type != AssetType.Folder)
            {
                throw new Exception(string.Format("Folder asset must be 'Folder' but is '{0}'.", Type));
            }

            // The XML values are read first, so an XML path wins. The column is used only when the
            // XML gave none and the table has that column.
            CheckReadRawValuesXml();
            if (string.IsNullOrEmpty(_sourceFolderPathAbsolute) && row.Table.Columns.Contains("SourceFolderAbsolute"))
            {
                DBHelper.ReadField(out _sourceFolderPathAbsolute, row["SourceFolderAbsolute"]);
            }
        }

        /// <summary>
        /// The dependency manager is called before and after the save. A null storeInformation
        /// counts as a request for both calls.
        /// </summary>
        public override void Store(StoreInformation storeInformation)
        {
            if (!WebProject.IsReadOnly)
            {
                if (storeInformation == null || storeInformation.MustCheckDependencies)
                {
                    WebProject.DependencyManager.CheckDependencies(this);
                }

                base.Store(storeInformation);

                using (var updater = WebProject.DataQuerier.CreateUpdater())
                {
                    // Selects this asset's row by its ID.
                    updater.Open(new DataCacheInformation(new[] { "Asset" }), string.Format("SELECT * FROM [Asset] WHERE [ID]={0}", ID));
                    var row = updater.CheckGetOrAddNewRow();
                    // The row-level Store overload fills the selected row's columns from this
                    // asset.
                    Store(row, storeInformation);
                    // _id is passed by reference, so Update can write an ID back into this asset.
                    updater.Update(ref _id, "Asset");
                }

                if (storeInformation == null || storeInformation.MustCheckDependencies)
                {
                    WebProject.DependencyManager.CheckDependencies(this);
                }
            }
        }

        /// <summary>
        /// Unlike the file asset, nothing on disk is removed; only the dependency check and the
        /// base delete run.
        /// </summary>
        public override void Delete(StoreInformation storeInformation)
        {
            if (!WebProject.IsReadOnly)
            {
                if (storeInformation == null || storeInformation.MustCheckDependencies)
                {
                    WebProject.DependencyManager.CheckDependencies(this);
                }

                base.Delete(storeInformation);
            }
        }

        /// <summary>
        /// Matches Value with ordinal, case-insensitive comparison, so "*.TMP" removes an item
        /// whose Value is "*.tmp". Only the first match is removed, and no match leaves the list
        /// unchanged.
        /// </summary>
        public void DeleteIncludeItemByName(string name)
        {
            var item = _includeItems.FirstOrDefault(item1 => string.Compare(item1.Value, name, StringComparison.OrdinalIgnoreCase) == 0);
            if (item != null)
            {
                _includeItems.Remove(item);
            }
        }
        /// <summary>
        /// Same rule as DeleteIncludeItemByName, applied to the exclude list.
        /// </summary>
        public void DeleteExcludeItemByName(string name)
        {
            var item = _excludeItems.FirstOrDefault(item1 => string.Compare(item1.Value, name, StringComparison.OrdinalIgnoreCase) == 0);
            if (item != null)
            {
                _excludeItems.Remove(item);
            }
        }

        /// <summary>
        /// After the base checks, the source folder must resolve and exist, and a destination
        /// folder must be given. Each failure throws ValidationException with a localized message.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            if (EffectiveSourceFolderAbsolute == null || !EffectiveSourceFolderAbsolute.Exists)
                throw new ValidationException(string.Format(Resources.Str_WebFolderAsset_SpecifyAnExistingFolder, EffectiveSourceFolderAbsolute));
            if (string.IsNullOrEmpty(DestinationFolderRelative))
                throw new ValidationException(Resources.Str_WebFolderAsset_EnterADestinationFolder);
        }

        /// <summary>
        /// The scalar settings are copied directly. The item lists are rebuilt so each item belongs
        /// to this asset and not to the source.
        /// </summary>
        public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
        {
            base.CopyFrom(source, storeInformation);

            if (this != source)
            {
                var asset = source as WebFolderAsset;
                if (asset != null)
                {
                    _sourceFolderPathAbsolute = asset._sourceFolderPathAbsolute;
                    _destinationFolderRelative = asset._destinationFolderRelative;
                    _includeSubFolders = asset._includeSubFolders;

                    // New lists with new item objects that have this asset as their parent.
                    _includeItems = asset._includeItems.Select(i => new FolderAssetIncludeExcludeItem(this, FolderAssetIncludeExcludeItem.ItemType.Include) { Value = i.Value, MatchKind = i.MatchKind, RegexFlags = i.RegexFlags }).ToList();
                    _excludeItems = asset._excludeItems.Select(i => new FolderAssetIncludeExcludeItem(this, FolderAssetIncludeExcludeItem.ItemType.Exclude) { Value = i.Value, MatchKind = i.MatchKind, RegexFlags = i.RegexFlags }).ToList();
                }
            }
        }

        /// <summary>
        /// Only the exact lower-case strings "substring" and "regex" are accepted. "Regex", an
        /// empty string or any other text throws.
        /// </summary>
        private static FolderAssetIncludeExcludeItem.ValueMatchKind MatchKindStringToEnum(string matchKind)
        {
            if (matchKind == "substring")
                return FolderAssetIncludeExcludeItem.ValueMatchKind.Substring;
            if (matchKind == "regex")
                return FolderAssetIncludeExcludeItem.ValueMatchKind.Regex;

            throw new Exception(string.Format("Unknown match kind '{0}'.", matchKind));
        }
        /// <summary>
        /// Reverse of MatchKindStringToEnum. An enum value outside the two known kinds throws,
        /// which stops StoreValues.
        /// </summary>
        private static string MatchKindEnumToString(FolderAssetIncludeExcludeItem.ValueMatchKind matchKind)
        {
            switch (matchKind)
            {
                case FolderAssetIncludeExcludeItem.ValueMatchKind.Substring:
                    return "substring";
                case FolderAssetIncludeExcludeItem.ValueMatchKind.Regex:
                    return "regex";
            }
            throw new Exception(string.Format("Unknown match kind '{0}'.", matchKind));
        }

        #region XML

        public override void LoadValues(XmlNode root)
        {
            base.LoadValues(root);

            // The include list is cleared even when the "items" element is missing. The three
            // scalar fields then keep their earlier values.
            _includeItems.Clear();

            var node1 = root.SelectSingleNode("items");
            if (node1 != null && node1.Attributes != null)
            {
                XmlHelper.ReadAttribute(out _includeSubFolders, node1.Attributes["subfolders"]);
                XmlHelper.ReadAttribute(out _sourceFolderPathAbsolute, node1.Attributes["sourceFolderPathAbsolute"]);
                XmlHelper.ReadAttribute(out _destinationFolderRelative, node1.Attributes["dstFolderRel"]);
            }

            var nodeList1 = root.SelectNodes("items/includes/include");
            if (nodeList1 != null)
            {
                // Nodes without attributes are skipped. An unknown matchKind throws partway
                // through, leaving the lists only partly filled.
                foreach (XmlNode node in nodeList1)
                {
                    // Each loaded item is created with this asset as its owner and tagged as an
                    // include.
                    var matchEntry = new FolderAssetIncludeExcludeItem(this, FolderAssetIncludeExcludeItem.ItemType.Include);
                    if (node.Attributes != null)
                    {
                        string value;
                        XmlHelper.ReadAttribute(out value, node.Attributes["value"]);
                        matchEntry.Value = value;
                        string matchKind;
                        XmlHelper.ReadAttribute(out matchKind, node.Attributes["matchKind"]);
                        matchEntry.MatchKind = MatchKindStringToEnum(matchKind);
                        string regexFlags;
                        XmlHelper.ReadAttribute(out regexFlags, node.Attributes["regexFlags"]);
                        matchEntry.RegexFlags = regexFlags;
                        _includeItems.Add(matchEntry);
                    }
                }
            }

            // The exclude list is cleared only after all includes have been read.
            _excludeItems.Clear();

            var nodeList2 = root.SelectNodes("items/excludes/exclude");
            if (nodeList2 != null)
            {
                foreach (XmlNode node in nodeList2)
                {
                    // Same steps as the include loop, tagged as an exclude.
                    var matchEntry = new FolderAssetIncludeExcludeItem(this, FolderAssetIncludeExcludeItem.ItemType.Exclude);
                    if (node.Attributes != null)
                    {
                        string value;
                        XmlHelper.ReadAttribute(out value, node.Attributes["value"]);
                        matchEntry.Value = value;
                        string matchKind;
                        XmlHelper.ReadAttribute(out matchKind, node.Attributes["matchKind"]);
                        matchEntry.MatchKind = MatchKindStringToEnum(matchKind);
                        string regexFlags;
                        XmlHelper.ReadAttribute(out regexFlags, node.Attributes["regexFlags"]);
                        matchEntry.RegexFlags = regexFlags;
                        _excludeItems.Add(matchEntry);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the layout that LoadValues reads back: "items" with its three attributes, then
        /// "includes/include" and "excludes/exclude" children. Each child carries value, matchKind
        /// and regexFlags.
        /// </summary>
        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);

            if (root.OwnerDocument != null)
            {
                var root1 = root.OwnerDocument.CreateElement("items");
                root.AppendChild(root1);
                // The invariant culture gives "True" or "False", whatever the current culture is.
                root1.SetAttribute("subfolders", _includeSubFolders.ToString(CultureInfo.InvariantCulture));
                root1.SetAttribute("dstFolderRel", _destinationFolderRelative);
                root1.SetAttribute("sourceFolderPathAbsolute", _sourceFolderPathAbsolute);

                if (root.OwnerDocument != null)
                {
                    var root2 = root.OwnerDocument.CreateElement("includes");
                    root1.AppendChild(root2);
                    foreach (var matchEntry in _includeItems)
                    {
                        var element = root.OwnerDocument.CreateElement("include");
                        element.SetAttribute("value", matchEntry.Value);
                        // Converts the kind back to "substring" or "regex", so the value reads
                        // back through MatchKindStringToEnum.
                        element.SetAttribute("matchKind", MatchKindEnumToString(matchEntry.MatchKind));
                        element.SetAttribute("regexFlags", matchEntry.RegexFlags);
                        root2.AppendChild(element);
                    }
                }

                if (root.OwnerDocument != null)
                {
                    var root3 = root.OwnerDocument.CreateElement("excludes");
                    root1.AppendChild(root3);
                    foreach (var matchEntry in _excludeItems)
                    {
                        var element = root.OwnerDocument.CreateElement("exclude");
                        element.SetAttribute("value", matchEntry.Value);
                        element.SetAttribute("matchKind", MatchKindEnumToString(matchEntry.MatchKind));
                        element.SetAttribute("regexFlags", matchEntry.RegexFlags);
                        root3.AppendChild(element);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike WebFileAsset.Clone, no identity reset and no file operation take place here. The
        /// clone is only a CopyFrom of this asset into a new instance for the same project.
        /// </summary>
        public object Clone(StoreInformation storeInformation)
        {
            var clone = new WebFolderAsset(WebProject);
            clone.CopyFrom(this, storeInformation);
            return clone;
        }

        #endregion
    }

    public class WebFolderAssetCollection : List<WebFolderAsset>
    {
    }
}
