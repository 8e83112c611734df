/*
 * Describes one queued rendering file operation (copy, bundle, delete or delete folder) of a web
 * project and stores it as a row of the RenderFileOperationJob table. When built from an
 * IRenderFileJobSource, OriginalID, UserReadableName and the absolute paths come live from that
 * source, and Store(row) copies them into this object's own fields before writing. Paths are held
 * in stored form, either relative to the project base folder or prefixed with an installation
 * placeholder, and turned into absolute paths on demand through caches that are cleared when a
 * path changes or a row is loaded. Extra flags live in a string dictionary that is parsed from raw
 * XML on first access after Load.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Data.Common;
using System.IO;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations
{
    /// <summary>
    /// Ordering uses the base comparison first and OperationType second; cloning goes through
    /// CopyFrom, and persistence goes through Load and the two Store overloads.
    /// </summary>
    [DebuggerDisplay("ID = {ID}, OriginalType = {OriginalType}, OriginalID = {OriginalID}, UserReadableName = {UserReadableName}, OperationType = {OperationType}, OutputFlavor = {_storeInformation.OutputFlavor}")]
    public class RenderFileOperationJobInfo : WebFileOperationJobInfo
    {
        /// <summary>
        /// Leaves Source null, so every path and name getter uses this object's own fields; Clone
        /// uses this constructor before CopyFrom fills it.
        /// </summary>
        public RenderFileOperationJobInfo(WebProject webProject)
            : base(webProject)
        {
        }

        /// <summary>
        /// source must not be null because its WebProject is read for the base constructor; while
        /// Source is set, OriginalID, UserReadableName and both absolute paths are read from it.
        /// </summary>
        public RenderFileOperationJobInfo(IRenderFileJobSource source)
            : base(source.WebProject)
        {
            Source = source;
        }
        
        /// <summary>
        /// Passes 0 as the original ID, which the Copy/Bundle lookup in Store() treats as having no
        /// original identity.
        /// </summary>
        public RenderFileOperationJobInfo(WebProject webProject, FileOperationOriginalType originalType)
            : base(webProject, 0, originalType)
        {
        }
        
        public RenderFileOperationJobInfo(WebProject webProject, int originalID, FileOperationOriginalType originalType, string userReadableName)
            : base(webProject, originalID, originalType, userReadableName)
        {
        }

        /// <summary>
        /// Ties left by the base comparison are broken by the OperationType enum order, for example
        /// a Copy and a Delete job with equal base keys compare by their enum values; both
        /// arguments are cast to this type, so a differently typed argument throws
        /// InvalidCastException.
        /// </summary>
        protected override int DoCompareDerived(WebFileOperationJobInfo a, WebFileOperationJobInfo b)
        {
            int returnCode = base.DoCompareDerived(a, b);

            if (returnCode != 0)
            {
                return returnCode;
            }

            RenderFileOperationJobInfo aTyped = (RenderFileOperationJobInfo)a;
            RenderFileOperationJobInfo bTyped = (RenderFileOperationJobInfo)b;

            int rcOperationType = aTyped._operationType.CompareTo(bTyped._operationType);

            if (rcOperationType != 0)
            {
                return rcOperationType;
            }

            return 0;
        }

        /// <summary>
        /// Only the processor's type name is kept in DynamicSettings, and the getter builds a new
        /// instance through the parameterless constructor on every read. It returns null when the
        /// setting is empty, the name does not resolve, or the type does not implement the
        /// interface. Type.GetType with a name that lacks an assembly qualifier searches only the
        /// calling assembly and the core library.
        /// </summary>
        public IRenderFileBeforeAndAfterCopyProcessor BeforeAndAfterCopyProcessor
        {
            get
            {
                string typeString = DynamicSettings["BeforeAndAfterCopyProcessor"];

                if (string.IsNullOrEmpty(typeString))
                {
                    return null;
                }

                Type type = Type.GetType(typeString);

                if (type == null)
                {
                    return null;
                }

                return Activator.CreateInstance(type) as IRenderFileBeforeAndAfterCopyProcessor;
            }
            set
            {
                // Assigning null stores a null type name, so the getter returns null afterwards.
                string typeString = value?.GetType().ToString();
                
                DynamicSettings["BeforeAndAfterCopyProcessor"] = typeString;
            }
        }

        /// <summary>
        /// The boolean flags are stored as bool.ToString text ("True"/"False") in DynamicSettings
        /// and are read back through ConvertHelper.ToBoolean, so they survive Store and Load
        /// together with the other dynamic settings.
        /// </summary>
        public bool GarbageCollectBeforeCopy
        {
            get
            {
                return ConvertHelper.ToBoolean(DynamicSettings["GarbageCollectBeforeCopy"]);
            }
            set
            {
                DynamicSettings["GarbageCollectBeforeCopy"] = value.ToString();
            }
        }
        
        public bool IsSqliteShopDB
        {
            get
            {
                return ConvertHelper.ToBoolean(DynamicSettings["IsSqliteShopDB"]);
            }
            set
            {
                DynamicSettings["IsSqliteShopDB"] = value.ToString();
            }
        }
        public bool IsServerBackendJob
        {
            get
            {
                return ConvertHelper.ToBoolean(DynamicSettings["IsServerBackendJob"]);
            }
            set
            {
                DynamicSettings["IsServerBackendJob"] = value.ToString();
            }
        }
        
        public bool IsShopJob
        {
            get
            {
                return ConvertHelper.ToBoolean(DynamicSettings["IsShopJob"]);
            }
            set
            {
                DynamicSettings["IsShopJob"] = value.ToString();
            }
        }

        public bool IsWebFontJob
        {
            get
            {
                return ConvertHelper.ToBoolean(DynamicSettings["IsWebFontJob"]);
            }
            set
            {
                DynamicSettings["IsWebFontJob"] = value.ToString();
            }
        }

        /// <summary>
        /// Every access first parses any raw XML left by Load, so the returned dictionary is never
        /// null and holds the persisted settings.
        /// </summary>
        public StringStringDictionary DynamicSettings
        {
            get
            {
                this.checkReadRawDynamicSettingsXml();
                
                return _dynamicSettings;
            }
        }
        
        /// <summary>
        /// While Source is set, the getter ignores the value written by the setter and returns the
        /// source's ID; Store(row) copies the source ID into the base field.
        /// </summary>
        public override int OriginalID
        {
            get
            {
                return Source?.OriginalID ?? base.OriginalID;
            }
            set
            {
                base.OriginalID = value;
            }
        }

        /// <summary>
        /// Private; which getters delegate to the source depends on whether this is null.
        /// </summary>
        IRenderFileJobSource Source { get; set; }
        
        /// <summary>
        /// Not persisted; CopyFrom shares the same object reference with the copy.
        /// </summary>
        public object Tag { get; set; }
        
        public RenderFileOperationType OperationType
        {
            get
            {
                return _operationType;
            }
            set
            {
                _operationType = value;
            }
        }

        public bool IsBasedOnBundle
        {
            get
            {
                return ConvertHelper.ToBoolean(DynamicSettings["IsBasedOnBundle"]);
            }
            set
            {
                DynamicSettings["IsBasedOnBundle"] = value.ToString();
            }
        }

        /// <summary>
        /// Set to the construction time by the field initializer and replaced by Load; it has no
        /// setter.
        /// </summary>
        public DateTime Date
        {
            get
            {
                return _date;
            }
        }
        
        /// <summary>
        /// Returns the stored form, which may start with the installation placeholder rather than
        /// being project-relative; Store() matches database rows on this value.
        /// </summary>
        public string RelativePath1
        {
            get
            {
                return _path1;
            }
        }
        
        public string RelativePath2
        {
            get
            {
                return _path2;
            }
        }
        
        /// <summary>
        /// The setter keeps a clone, but the getter returns the held instance, so changes made
        /// through the getter affect this object.
        /// </summary>
        public StoreInformation StoreInformation
        {
            get
            {
                return _storeInformation;
            }
            set
            {
                _storeInformation = value?.Clone();
            }
        }
        
        /// <summary>
        /// Combines the semicolon-joined list in DynamicSettings with AbsolutePath1 in a HashSet,
        /// so an entry equal to AbsolutePath1 appears once; the array order is the set's
        /// enumeration order.
        /// </summary>
        public string[] AbsolutePaths1
        {
            get
            {
                var set = this.coreGetAbsolutePaths1();

                if (!string.IsNullOrEmpty(AbsolutePath1))
                {
                    set.Add(AbsolutePath1);
                }

                return set.ToArray();
            }
            set
            {
                if (value == null)
                {
                    DynamicSettings["AbsolutePaths1"] = null;
                }
                else
                {
                    // Each entry is converted to stored form (placeholder or project-relative)
                    // before joining, so the list resolves against the current installation or
                    // project folder when read back.
                    var store = value.Select(abs => this.convertAbsolutePathToStoredPath(abs));

                    DynamicSettings["AbsolutePaths1"] = string.Join(";", store);
                }

                // AbsolutePath1 falls back to the first entry of this list when _path1 is empty,
                // so its cache has to be dropped here.
                _cacheForAbsolutePath1 = null;
            }
        }

        /// <summary>
        /// Empty segments are dropped by the split, and each remaining entry is resolved through
        /// convertStoredPathToAbsolute; a new set is built on each call, so callers may add to it.
        /// </summary>
        private HashSet<string> coreGetAbsolutePaths1()
        {
            HashSet<string> set = new HashSet<string>();

            string joinedPaths = DynamicSettings["AbsolutePaths1"] ?? string.Empty;

            var paths = joinedPaths.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(full => this.convertStoredPathToAbsolute(full));

            foreach (string path in paths)
            {
                set.Add(path);
            }

            return set;
        }

        /// <summary>
        /// The getter resolves in this order: the Source's path, the cache, _path1, and finally the
        /// first entry of the AbsolutePaths1 list. A null result is stored as null and is therefore
        /// recomputed on the next read.
        /// </summary>
        public string AbsolutePath1
        {
            get
            {
                if (Source == null)
                {
                    if (_cacheForAbsolutePath1 != null)
                    {
                        return _cacheForAbsolutePath1;
                    }
                    
                    if (!string.IsNullOrEmpty(_path1))
                    {
                        // For example, "$(InstallFolderPath)\tools\x.exe" with installation folder
                        // C:\App resolves to C:\App\tools\x.exe.
                        _cacheForAbsolutePath1 = this.convertStoredPathToAbsolute(_path1);
                        return _cacheForAbsolutePath1;
                    }
                    
                    HashSet<string> hashSet = this.coreGetAbsolutePaths1();
                    _cacheForAbsolutePath1 = hashSet.FirstOrDefault();
                    return _cacheForAbsolutePath1;
                }
                
                return Source.AbsolutePath1;
            }
            set
            {
                // A null or empty value is stored as string.Empty; anything else goes to
                // placeholder or project-relative form.
                _path1 = this.convertAbsolutePathToStoredPath(value);
                _cacheForAbsolutePath1 = null;
            }
        }

        /// <summary>
        /// Unlike path 1, this path is always resolved against the project base folder, with no
        /// placeholder or packaging handling.
        /// </summary>
        public string AbsolutePath2
        {
            get
            {
                if (Source == null)
                {
                    return _cacheForAbsolutePath2 ?? (_cacheForAbsolutePath2 = ZspPathHelper.GetAbsolutePath(_path2, WebProject.SettingsGeneral.BaseFolder.FullName));
                }

                return Source.AbsolutePath2;
            }
            set
            {
                _path2 = ZspPathHelper.GetRelativePath(WebProject.SettingsGeneral.BaseFolder.FullName, value);
                _cacheForAbsolutePath2 = null;
            }
        }

        /// <summary>
        /// Without a Source, an empty base name falls back to the stored form of path 1.
        /// </summary>
        public override string UserReadableName
        {
            get
            {
                if (Source == null)
                {
                    if (!string.IsNullOrEmpty(base.UserReadableName))
                    {
                        return base.UserReadableName;
                    }
                    else
                    {
                        return RelativePath1;
                    }
                }

                return Source.UserReadableName;
            }
            set
            {
                base.UserReadableName = value;
            }
        }

        /// <summary>
        /// Runtime-only: it is neither persisted nor copied by CopyFrom.
        /// </summary>
        public bool DidCopy { get; set; }
        
        /// <summary>
        /// OutputFlavor is the only part of StoreInformation read from the row. The DynamicSettings
        /// XML is kept raw until first access, and the path caches are cleared because _path1 and
        /// _path2 have just been replaced.
        /// </summary>
        public override void Load(System.Data.DataRow row)
        {
            base.Load(row);
            DBHelper.ReadField(out _date, row["Date"]);
            DBHelper.ReadField(out _path1, row["Path1"]);
            DBHelper.ReadField(out _path2, row["Path2"]);
            DBHelper.ReadField(out _operationType, row["Type"]);
            OutputFlavor outputFlavor;
            DBHelper.ReadField(out outputFlavor, row["OutputFlavor"]);
            _storeInformation = new StoreInformation(outputFlavor);

            DBHelper.ReadField(out _rawDynamicSettingsXml, row["DynamicSettings"]);

            this.ClearInMemoryCache();
        }
        
        /// <summary>
        /// Does nothing in read-only mode. Delete and DeleteFolder jobs are always written, while
        /// Copy and Bundle jobs are written only when a file exists at AbsolutePath1; File.Exists
        /// returns false for a null path.
        /// </summary>
        public void Store()
        {
            if (WebProject.ReadOnlyMode != ReadOnlyMode.ReadOnly)
            {
                if (OperationType == RenderFileOperationType.Delete || OperationType == RenderFileOperationType.DeleteFolder || File.Exists(AbsolutePath1))
                {
                    var selectCommand = "";
                    switch (OperationType)
                    {
                        case RenderFileOperationType.Copy:
                        case RenderFileOperationType.Bundle:
                            // Matches a job of the same type with either the same path pair or,
                            // when OriginalID is positive, the same original identity, so that a
                            // repeated job for the same original reuses its row. The paths here
                            // are this object's fields as they are now, because Store(row) copies
                            // the Source values into them only afterwards.
                            selectCommand = $@"SELECT *
                                FROM [RenderFileOperationJob]
                                WHERE 
                                [Type]={(int)OperationType} AND 
                                (
                                    (
                                        [Path1]='{DBHelper.EscapeSql(this.RelativePath1)}' AND 
                                        [Path2]='{DBHelper.EscapeSql(RelativePath2)}'
                                    )
                                    OR
                                    (
                                        {this.OriginalID}>0 AND
                                        [OriginalID]={this.OriginalID} AND 
                                        [OriginalType]={(int)this.OriginalType} AND 
                                        [OriginalSubType]={this.OriginalSubType}
                                    )
                                )";
                            break;
                        case RenderFileOperationType.Delete:
                        case RenderFileOperationType.DeleteFolder:
                            // Path2 is added to the match only when this job has one; otherwise
                            // any delete job of this type for Path1 matches.
                            selectCommand = string.IsNullOrEmpty(this.RelativePath2)
                                ? $@"SELECT *
                                       FROM [RenderFileOperationJob]
                                        WHERE [Type]={(int)OperationType} AND [Path1]='{DBHelper.EscapeSql(this.RelativePath1)}'"
                                : $@"SELECT *
                                        FROM [RenderFileOperationJob]
                                        WHERE [Type]={(int)OperationType} AND [Path1]='{DBHelper.EscapeSql(this.RelativePath1)}' 
                                        AND [Path2]='{DBHelper.EscapeSql(this.RelativePath2)}'";
                            break;
                        default:
                            // Reached before any database access, so nothing is opened or written
                            // for an unknown type.
                            throw new ZpRuntimeBusinessLogicException($"Unknown operation type „{_operationType}“.");
                    }

                    // With no DataQuerier the updater is null, every call on it is skipped, and ID
                    // is assigned back unchanged.
                    using (IAdoNetUpdater updater = WebProject.DataQuerier?.CreateUpdater())
                    {
                        updater?.Open(new DataCacheInformation("RenderFileOperationJob"), selectCommand);

                        System.Data.DataRow row = updater?.CheckGetOrAddNewRow();
                        // Store(row) is skipped when the updater is null and row is therefore null;
                        // otherwise the overload below copies values from Source and writes to that
                        // row.
                        if (row != null)
                        {
                            Store(row);
                        }

                        // Update receives the ID by reference and its result is written back to
                        // ID, so an ID that Update sets on a new row stays on this object.
                        int newID = (int)ID;
                        updater?.Update(ref newID, "RenderFileOperationJob");
                        ID = newID;
                    }
                }
            }
        }

        /// <summary>
        /// With a Source, its values are copied first through the setters, so the paths are
        /// converted to stored form again and their caches cleared; OriginalID goes to the base
        /// field directly because the override would keep returning the source value.
        /// Source.StoreInformation must not be null here because Clone is called on it.
        /// </summary>
        public override void Store(System.Data.DataRow row)
        {
            if (Source != null)
            {
                base.OriginalID = Source.OriginalID;
                UserReadableName = Source.UserReadableName;
                StoreInformation = Source.StoreInformation.Clone();
                AbsolutePath1 = Source.AbsolutePath1;
                AbsolutePath2 = Source.AbsolutePath2;
            }

            base.Store(row);
            row["Date"] = DBHelper.WriteField(_date);
            row["Path1"] = DBHelper.WriteField(_path1);
            row["Path2"] = DBHelper.WriteField(_path2);
            // When no StoreInformation is held, the flavor of StoreInformation.All is written.
            row["OutputFlavor"] = DBHelper.WriteField((int)(_storeInformation == null ? StoreInformation.All.OutputFlavor : _storeInformation.OutputFlavor));
            row["Type"] = DBHelper.WriteField((int)_operationType);
            // Parses any pending raw XML first, so settings never read since Load are written
            // back rather than lost.
            this.checkReadRawDynamicSettingsXml();
            row["DynamicSettings"] = DBHelper.WriteField(WebEntityBase.StoreDynamicSettings(_dynamicSettings));
        }

        /// <summary>
        /// Removes the row by its ID through a parameterized command. Jobs with no positive ID are
        /// skipped, nothing happens in read-only mode, and with a null DataQuerier the whole call,
        /// including its arguments, is skipped.
        /// </summary>
        public void Delete()
        {
            if (WebProject.ReadOnlyMode != ReadOnlyMode.ReadOnly)
            {
                if (this.ID > 0)
                {
                    WebProject.DataQuerier?.ExecuteNonQuery(@"DELETE
                        FROM [RenderFileOperationJob] 
                        WHERE [ID]=@ID",
                                WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", this.ID)),
                                new DataCacheInformation("RenderFileOperationJob"));
                }
            }
        }

        /// <summary>
        /// Pending raw XML on the source is parsed first, which changes the source's state, so that
        /// the copy receives a parsed dictionary. The dictionary and StoreInformation are
        /// duplicated, while Source and Tag are shared by reference, and the path caches are copied
        /// as they are.
        /// </summary>
        protected override void CopyFrom(object source)
        {
            base.CopyFrom(source);

            RenderFileOperationJobInfo castedSource = source as RenderFileOperationJobInfo;
            if (castedSource != null)
            {
                this.Source = castedSource.Source;
                _operationType = castedSource._operationType;
                _date = castedSource._date;
                _path1 = castedSource._path1;
                _path2 = castedSource._path2;
                _storeInformation = castedSource._storeInformation?.Clone();
                this.Tag = castedSource.Tag;
                castedSource.checkReadRawDynamicSettingsXml();
                _cacheForAbsolutePath1 = castedSource._cacheForAbsolutePath1;
                _cacheForAbsolutePath2 = castedSource._cacheForAbsolutePath2;
                _dynamicSettings = castedSource._dynamicSettings == null ? null : new StringStringDictionary(castedSource._dynamicSettings);
            }
        }

        /// <summary>
        /// Parses once and then clears the raw XML, so later calls keep any in-memory edits instead
        /// of overwriting them with the loaded values.
        /// </summary>
        void checkReadRawDynamicSettingsXml()
        {
            if (!string.IsNullOrEmpty(_rawDynamicSettingsXml))
            {
                _dynamicSettings = WebEntityBase.LoadDynamicSettings(_rawDynamicSettingsXml, null);
                _rawDynamicSettingsXml = null;
            }

            if (_dynamicSettings == null)
            {
                _dynamicSettings = new StringStringDictionary();
            }
        }
        
        /// <summary>
        /// Uses the overridden properties, so a job built from a Source shows the source's ID and
        /// name.
        /// </summary>
        public override string ToString()
        {
            return $"ID = {ID}, OriginalID = {this.OriginalID}, UserReadableName = {this.UserReadableName}, OperationType = {OperationType}.";
        }

        /// <summary>
        /// Called from Load after _path1 and _path2 have been replaced from the row.
        /// </summary>
        void ClearInMemoryCache()
        {
            _cacheForAbsolutePath1 = null;
            _cacheForAbsolutePath2 = null;
        }

        /// <summary>
        /// Resolution order is the installation placeholder, then a path containing a "packaging"
        /// segment, then the project base folder; empty input gives null. If the placeholder cannot
        /// be expanded because no installation folder is known, the literal string falls through to
        /// the later steps.
        /// </summary>
        private string convertStoredPathToAbsolute(string storedPath)
        {
            if (string.IsNullOrEmpty(storedPath))
            {
                return null;
            }

            string expanded = this.tryExpandInstallationPlaceholder(storedPath);

            if (!string.IsNullOrEmpty(expanded))
            {
                return expanded;
            }

            string legacyPackaging = this.tryResolveLegacyPackagingPath(storedPath);

            if (!string.IsNullOrEmpty(legacyPackaging))
            {
                return legacyPackaging;
            }

            return ZspPathHelper.GetAbsolutePath(storedPath, WebProject.SettingsGeneral.BaseFolder.FullName);
        }

        /// <summary>
        /// Paths under the installation folder become placeholder paths, for example
        /// C:\App\tools\x.exe under C:\App becomes "$(InstallFolderPath)\tools\x.exe"; anything
        /// else, or any IO, argument or access error while checking, becomes relative to the
        /// project base folder.
        /// </summary>
        private string convertAbsolutePathToStoredPath(string absolutePath)
        {
            if (string.IsNullOrEmpty(absolutePath))
            {
                return string.Empty;
            }

            try
            {
                string installationFolderPath = this.tryGetInstallationFolderPath();

                if (!string.IsNullOrEmpty(installationFolderPath) && isPathInsideFolder(absolutePath, installationFolderPath))
                {
                    string relativeInsideInstallation = ZspPathHelper.GetRelativePath(installationFolderPath, absolutePath);

                    return string.IsNullOrEmpty(relativeInsideInstallation)
                        ? InstallFolderPlaceholder
                        : $"{InstallFolderPlaceholder}{Path.DirectorySeparatorChar}{relativeInsideInstallation}";
                }
            }
            catch (IOException)
            {
                // If the installation path cannot be resolved right now, fall back to storing it relative to the project.
            }
            catch (ArgumentException)
            {
                // Same as above: fall back to the project relative path.
            }
            catch (UnauthorizedAccessException)
            {
                // Same as above: fall back to the project relative path.
            }

            return ZspPathHelper.GetRelativePath(WebProject.SettingsGeneral.BaseFolder.FullName, absolutePath);
        }

        /// <summary>
        /// The prefix check ignores case; null is returned when there is no prefix or no
        /// installation folder is available, which lets the caller try the other forms.
        /// </summary>
        private string tryExpandInstallationPlaceholder(string storedPath)
        {
            if (!storedPath.StartsWith(InstallFolderPlaceholder, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            string installationFolderPath = this.tryGetInstallationFolderPath();

            if (string.IsNullOrEmpty(installationFolderPath))
            {
                return null;
            }

            // Leading slashes of either kind are trimmed so the remainder resolves relative to the
            // installation folder and not as a rooted path.
            string remainder = storedPath.Substring(InstallFolderPlaceholder.Length).TrimStart(DirectorySeparators);

            if (!string.IsNullOrEmpty(remainder))
            {
                return ZspPathHelper.GetAbsolutePath(remainder, installationFolderPath);
            }

            return installationFolderPath;
        }

        /// <summary>
        /// Any stored path with a whole "packaging" segment is rebased onto the current packaging
        /// folder and whatever precedes that segment is discarded; for example
        /// "..\old\packaging\lib\a.dll" becomes the packaging folder joined with lib\a.dll.
        /// </summary>
        private string tryResolveLegacyPackagingPath(string storedPath)
        {
            string packagingFolderPath = WebProject.Context?.GlobalFolderEnvironment?.FolderStorageManager?.PackagingFolder?.FullName;

            if (string.IsNullOrEmpty(packagingFolderPath))
            {
                return null;
            }

            int indexOf = findPackagingSegmentIndex(storedPath);

            if (indexOf < 0)
            {
                return null;
            }

            int indexAfter = indexOf + PackagingFolderSegmentName.Length;

            // A path that ends right at the segment yields an empty remainder and maps to the
            // packaging folder itself.
            string remainder = indexAfter >= storedPath.Length ? string.Empty : storedPath.Substring(indexAfter).TrimStart(DirectorySeparators);

            if (!string.IsNullOrEmpty(remainder))
            {
                return Path.Combine(packagingFolderPath, remainder);
            }

            return packagingFolderPath;
        }

        /// <summary>
        /// Returns null when any link of the context chain is missing.
        /// </summary>
        private string tryGetInstallationFolderPath()
        {
            return WebProject.Context?.GlobalFolderEnvironment?.FolderStorageManager?.RootInstallationFolder?.FullName;
        }

        /// <summary>
        /// Both paths are made full before comparing, and the comparison ignores case. Path errors
        /// yield false, which makes the caller fall back to the project-relative form.
        /// </summary>
        private static bool isPathInsideFolder(string candidatePath, string folderPath)
        {
            if (string.IsNullOrEmpty(candidatePath) || string.IsNullOrEmpty(folderPath))
            {
                return false;
            }

            try
            {
                // The trailing separator keeps C:\AppData from counting as inside C:\App.
                string normalizedFolderPath = ensureTrailingSeparator(Path.GetFullPath(folderPath));
                string normalizedCandidatePath = Path.GetFullPath(candidatePath);

                return normalizedCandidatePath.StartsWith(normalizedFolderPath, StringComparison.OrdinalIgnoreCase);
            }
            catch (IOException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null or empty input unchanged and appends the platform separator only when
        /// neither separator already ends the path.
        /// </summary>
        private static string ensureTrailingSeparator(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            if (path.EndsWith(Path.DirectorySeparatorChar) || path.EndsWith(Path.AltDirectorySeparatorChar))
            {
                return path;
            }

            return path + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Accepts an occurrence only when separators or the string ends surround it. For example,
        /// in "mypackaging\packaging\x" the hit at index 2 fails the start check, the search
        /// resumes at 11, and index 12 is returned.
        /// </summary>
        private static int findPackagingSegmentIndex(string path)
        {
            int startIndex = 0;

            while (startIndex < path.Length)
            {
                int currentIndex = path.IndexOf(PackagingFolderSegmentName, startIndex, StringComparison.OrdinalIgnoreCase);

                if (currentIndex < 0)
                {
                    return -1;
                }

                bool isStartBoundary = currentIndex == 0 || isDirectorySeparator(path[currentIndex - 1]);
                int afterIndex = currentIndex + PackagingFolderSegmentName.Length;
                bool isEndBoundary = afterIndex >= path.Length || isDirectorySeparator(path[afterIndex]);

                if (isStartBoundary && isEndBoundary)
                {
                    return currentIndex;
                }

                startIndex = currentIndex + PackagingFolderSegmentName.Length;
            }

            return -1;
        }

        /// <summary>
        /// Accepts both slash characters whatever the platform, so stored paths with either
        /// separator style are recognized.
        /// </summary>
        private static bool isDirectorySeparator(char character)
        {
            return character == Path.DirectorySeparatorChar || character == Path.AltDirectorySeparatorChar || character == '\\' || character == '/';
        }

        /// <summary>
        /// The new instance is built without a Source; CopyFrom then copies the base fields and
        /// this type's fields, including Source.
        /// </summary>
        public override object Clone()
        {
            RenderFileOperationJobInfo clone = new RenderFileOperationJobInfo(WebProject);
            clone.CopyFrom(this);

            return clone;
        }

        /// <summary>
        /// Set to the construction time and kept unless Load replaces it.
        /// </summary>
        DateTime _date = DateTime.Now;
        /// <summary>
        /// Stored form of path 1: placeholder-prefixed, project-relative, or empty.
        /// </summary>
        string _path1;
        string _path2;
        RenderFileOperationType _operationType;
        StoreInformation _storeInformation;
        /// <summary>
        /// A null cache means not yet computed or computed as null; Load and the path setters reset
        /// these caches.
        /// </summary>
        string _cacheForAbsolutePath1;
        string _cacheForAbsolutePath2;
        StringStringDictionary _dynamicSettings;

        /// <summary>
        /// Non-empty only between Load and the first parse by checkReadRawDynamicSettingsXml.
        /// </summary>
        string _rawDynamicSettingsXml;
        /// <summary>
        /// Matched case-insensitively at the start of a stored path and written by
        /// convertAbsolutePathToStoredPath.
        /// </summary>
        private const string InstallFolderPlaceholder = "$(InstallFolderPath)";
        private const string PackagingFolderSegmentName = "packaging";
        /// <summary>
        /// Used only for trimming leading separators from path remainders.
        /// </summary>
        private static readonly char[] DirectorySeparators = { '\\', '/' };
    }
}
