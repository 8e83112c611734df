/*
 * Represents one template link of a web project. The link holds names and raw folder strings that
 * are round-tripped through XML attributes, and absolute folders that are resolved lazily: the
 * template folder, the output and preview base folders, and their media subfolders. Each folder
 * getter builds its path on first use, passes it to ProducerFileHelper.CheckCreateFolder (except
 * the media files folder) and caches it in a field until ClearInMemoryCache nulls every cache.
 * Output and preview keep separate caches, chosen by bits of StoreInformation.OutputFlavor, and
 * the output bit is tested first. Reloading or storing the project's general settings, LoadValues,
 * becoming primary and Clone all clear the caches.
 */
using ICloneableExtended = Ralvenor.EnterpriseLibrary.Common.ICloneableExtended;
using System;
using System.Xml;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection
{
    public class WebSettingsTemplateLink :
        ICloneableExtended
    {
        /// <summary>
        /// Resolved folders, each null until its getter first runs and reset by ClearInMemoryCache;
        /// output and preview variants are separate because the same link resolves against two
        /// different base folders.
        /// </summary>
        private ZlpDirectoryInfo _cacheForOutputBaseFolder;
        private ZlpDirectoryInfo _cacheForOutputMediaFilesFolder;
        private ZlpDirectoryInfo _cacheForOutputMediaFolder;
        private ZlpDirectoryInfo _cacheForOutputMediaImagesFolder;
        /// <summary>
        /// Relative folder strings derived from _rawOutputBaseFolder, cached the same way and
        /// cleared together with the folders built from them.
        /// </summary>
        private string _cacheForOutputMediaRelativeFolder;
        private ZlpDirectoryInfo _cacheForOutputTemplateMediaFolder;
        private string _cacheForOutputTemplateMediaRelativeFolder;
        private ZlpDirectoryInfo _cacheForPreviewBaseFolder;
        private ZlpDirectoryInfo _cacheForPreviewMediaFilesFolder;
        private ZlpDirectoryInfo _cacheForPreviewMediaFolder;
        private ZlpDirectoryInfo _cacheForPreviewMediaImagesFolder;
        private ZlpDirectoryInfo _cacheForPreviewTemplateMediaFolder;
        private ZlpDirectoryInfo _cacheForTemplateFolder;
        /// <summary>
        /// Looked up by the template folder's full name, so it is dropped whenever that folder's
        /// cache is dropped.
        /// </summary>
        private TemplateProject _cacheForTemplateProject;
        /// <summary>
        /// The IsPrimary setter keeps at most one link in the project's list true when it is
        /// switched on; LoadValues and CopyFrom write this field directly.
        /// </summary>
        private bool _isPrimary;
        private string _rawOutputBaseFolder;
        private string _rawTemplateFolder;
        private string _symbolicName;
        private string _tag;
        /// <summary>
        /// Only read from and written back to the "templateid" attribute in this class.
        /// </summary>
        private int _templateProjectID;
        private bool _useSharedAssetFiles;
        private WebProject _webProject;

        /// <summary>
        /// Subscribes to the general settings' ItemStored and ItemLoaded so cached folders are
        /// rebuilt after those settings change, since the template folder is resolved against
        /// SettingsGeneral.WebFolder. A null webProject throws here at the subscription, even
        /// though IsEmpty tests for a null project.
        /// </summary>
        public WebSettingsTemplateLink(WebProject webProject)
        {
            _webProject = webProject;

            webProject.SettingsGeneral.ItemStored.Add(onSettingsOnItemStored);
            webProject.SettingsGeneral.ItemLoaded.Add(onSettingsOnItemLoaded);
        }

        /// <summary>
        /// The folder getters dereference both the project and its general settings, so they need
        /// this to be false.
        /// </summary>
        public bool IsEmpty
        {
            get { return _webProject == null || _webProject.SettingsGeneral == null; }
        }

        public string SymbolicName
        {
            get { return _symbolicName; }
            set { _symbolicName = value; }
        }

        /// <summary>
        /// Changing this does not touch the caches; already resolved output folders and relative
        /// media strings keep the old value until ClearInMemoryCache runs.
        /// </summary>
        public string RawOutputBaseFolder
        {
            get { return _rawOutputBaseFolder; }
            set { _rawOutputBaseFolder = value; }
        }

        public string Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public string RawTemplateFolder
        {
            get { return _rawTemplateFolder; }
            set
            {
                // Only the template folder and template project derive from this value, so only
                // those two caches are dropped; output folders stay cached.
                _rawTemplateFolder = value;
                _cacheForTemplateFolder = null;
                _cacheForTemplateProject = null;
            }
        }

        /// <summary>
        /// Resolves RawTemplateFolder against the full name of the project's web folder through
        /// ZlpPathHelper.GetAbsolutePath, so a relative raw path lands under the web folder. The
        /// resolved folder goes through CheckCreateFolder once and is then reused.
        /// </summary>
        public ZlpDirectoryInfo TemplateFolder
        {
            get
            {
                if (_cacheForTemplateFolder == null)
                {
                    var folder = new ZlpDirectoryInfo(ZlpPathHelper.GetAbsolutePath(RawTemplateFolder,
                        _webProject.SettingsGeneral.WebFolder.FullName));
                    ProducerFileHelper.CheckCreateFolder(folder);
                    _cacheForTemplateFolder = folder;
                    // The cached template project was found by the old folder path, so it is
                    // discarded along with it.
                    _cacheForTemplateProject = null;
                }
                return _cacheForTemplateFolder;
            }
        }

        public bool IsPrimary
        {
            get { return _isPrimary; }
            set
            {
                // Setting the current value does nothing, so re-marking a primary link true
                // neither resets its output folder nor clears caches.
                if (_isPrimary == value) return;
                if (!value)
                {
                    _isPrimary = false;
                }
                else
                {
                    // Writes the other links' fields directly rather than through this setter,
                    // which avoids re-entering it; null entries in the list are skipped.
                    foreach (WebSettingsTemplateLink t in _webProject.SettingsTemplateLink.TemplateLinks)
                    {
                        WebSettingsTemplateLink link = t;
                        if (link != null) link._isPrimary = false;
                    }
                    // A primary link has no output subfolder: an empty raw value makes
                    // GetOutputBaseFolder return the base folder itself and makes the media
                    // strings plain "media" and "_media". The caches are cleared so the folders
                    // are rebuilt from that.
                    _rawOutputBaseFolder = string.Empty;
                    _isPrimary = true;
                    ClearInMemoryCache();
                }
            }
        }

        public bool UseSharedAssetFiles
        {
            get { return _useSharedAssetFiles; }
            set { _useSharedAssetFiles = value; }
        }

        /// <summary>
        /// Media path relative to the output or preview base folder. An empty raw base gives
        /// "media"; a raw base of "shop" gives "shop" combined with "media", e.g. "shop\media". The
        /// result is cached until ClearInMemoryCache.
        /// </summary>
        string outputMediaRelativeFolder
        {
            get
            {
                if (_cacheForOutputMediaRelativeFolder == null)
                {
                    if (string.IsNullOrEmpty(_rawOutputBaseFolder))
                    {
                        _cacheForOutputMediaRelativeFolder = "media";
                    }
                    else
                    {
                        _cacheForOutputMediaRelativeFolder = ZlpPathHelper.Combine(_rawOutputBaseFolder, "media");
                    }
                }
                return _cacheForOutputMediaRelativeFolder;
            }
        }

        /// <summary>
        /// Same rule as outputMediaRelativeFolder but with "_media", which keeps template media
        /// apart from content media: raw "shop" gives "shop\_media", empty gives "_media".
        /// </summary>
        string outputTemplateMediaRelativeFolder
        {
            get
            {
                if (_cacheForOutputTemplateMediaRelativeFolder == null)
                {
                    if (string.IsNullOrEmpty(_rawOutputBaseFolder))
                    {
                        _cacheForOutputTemplateMediaRelativeFolder = "_media";
                    }
                    else
                    {
                        _cacheForOutputTemplateMediaRelativeFolder = ZlpPathHelper.Combine(_rawOutputBaseFolder,
                                                                                           "_media");
                    }
                }
                return _cacheForOutputTemplateMediaRelativeFolder;
            }
        }

        /// <summary>
        /// Registered in the constructor on the general settings' ItemLoaded; the ItemStored
        /// handler below does the same.
        /// </summary>
        void onSettingsOnItemLoaded(object sender, EventArgs e)
        {
            ClearInMemoryCache();
        }

        void onSettingsOnItemStored(object sender, EventArgs e)
        {
            ClearInMemoryCache();
        }

        /// <summary>
        /// Reads each value straight into its field, which bypasses the setters' side effects; for
        /// example, a primary link loaded here does not unset the others. A node without attributes
        /// leaves the fields as they were, but caches are cleared in either case.
        /// </summary>
        public void LoadValues(XmlNode root)
        {
            if (root.Attributes != null)
            {
                XmlHelper.ReadAttribute(out _symbolicName, root.Attributes["symbolicname"]);
                XmlHelper.ReadAttribute(out _rawTemplateFolder, root.Attributes["templatefolder"]);
                XmlHelper.ReadAttribute(out _rawOutputBaseFolder, root.Attributes["outputfolder"]);
                XmlHelper.ReadAttribute(out _isPrimary, root.Attributes["primary"]);
                XmlHelper.ReadAttribute(out _useSharedAssetFiles, root.Attributes["useSharedAssetFiles"]);
                XmlHelper.ReadAttribute(out _templateProjectID, root.Attributes["templateid"]);
                XmlHelper.ReadAttribute(out _tag, root.Attributes["tag"]);
            }
            ClearInMemoryCache();
        }

        /// <summary>
        /// Uses the same attribute names LoadValues reads; booleans and the ID are written with
        /// Convert.ToString, so a primary link is stored as "True".
        /// </summary>
        public void StoreValues(XmlElement root)
        {
            root.SetAttribute("symbolicname", _symbolicName);
            root.SetAttribute("templatefolder", _rawTemplateFolder);
            root.SetAttribute("tag", _tag);
            root.SetAttribute("outputfolder", _rawOutputBaseFolder);
            root.SetAttribute("primary", Convert.ToString(_isPrimary));
            root.SetAttribute("useSharedAssetFiles", Convert.ToString(_useSharedAssetFiles));
            root.SetAttribute("templateid", Convert.ToString(_templateProjectID));
        }

        /// <summary>
        /// Does nothing on a read-only project; otherwise it removes this link from the project's
        /// list and stores the template link settings at once.
        /// </summary>
        public void Delete(StoreInformation storeInformation)
        {
            if (!_webProject.IsReadOnly)
            {
                _webProject.SettingsTemplateLink.RemoveTemplateLink(this);
                _webProject.SettingsTemplateLink.Store();
            }
        }

        /// <summary>
        /// Copies values and every cache from the source, including its project reference; a null
        /// source leaves this instance unchanged. Event subscriptions are not copied: this instance
        /// stays hooked to the project given to its own constructor.
        /// </summary>
        public void CopyFrom(WebSettingsTemplateLink source, StoreInformation storeInformation)
        {
            WebSettingsTemplateLink link = source;

            if (link != null)
            {
                _symbolicName = link._symbolicName;
                _rawOutputBaseFolder = link._rawOutputBaseFolder;
                _rawTemplateFolder = link._rawTemplateFolder;
                _tag = link._tag;
                _isPrimary = link._isPrimary;
                _useSharedAssetFiles = link._useSharedAssetFiles;
                _templateProjectID = link._templateProjectID;
                // Clone replaces this project reference afterwards and clears the copied caches.
                _webProject = link._webProject;

                _cacheForOutputMediaFolder = link._cacheForOutputMediaFolder;
                _cacheForOutputBaseFolder = link._cacheForOutputBaseFolder;
                _cacheForTemplateFolder = link._cacheForTemplateFolder;
                _cacheForOutputTemplateMediaFolder = link._cacheForOutputTemplateMediaFolder;
                _cacheForOutputTemplateMediaRelativeFolder = link._cacheForOutputTemplateMediaRelativeFolder;
                _cacheForOutputMediaRelativeFolder = link._cacheForOutputMediaRelativeFolder;
                _cacheForOutputMediaFilesFolder = link._cacheForOutputMediaFilesFolder;
                _cacheForOutputMediaImagesFolder = link._cacheForOutputMediaImagesFolder;
                _cacheForPreviewBaseFolder = link._cacheForPreviewBaseFolder;
                _cacheForPreviewMediaFolder = link._cacheForPreviewMediaFolder;
                _cacheForPreviewMediaImagesFolder = link._cacheForPreviewMediaImagesFolder;
                _cacheForPreviewMediaFilesFolder = link._cacheForPreviewMediaFilesFolder;
                _cacheForPreviewTemplateMediaFolder = link._cacheForPreviewTemplateMediaFolder;
                _cacheForTemplateProject = link._cacheForTemplateProject;
            }
        }

        /// <summary>
        /// Goes through TemplateFolder, so calling it resolves the folder, may create it and needs
        /// a non-empty project.
        /// </summary>
        public override string ToString()
        {
            return TemplateFolder.Name;
        }

        /// <summary>
        /// Looks the project up again when nothing is cached or the cached project's Settings has
        /// become null; the lookup key is the resolved template folder's full name.
        /// </summary>
        public TemplateProject GetTemplateProject()
        {
            if (_cacheForTemplateProject == null || _cacheForTemplateProject.Settings == null)
            {
                _cacheForTemplateProject =
                    _webProject.TemplateProjectsManager.GetTemplateProjectByFolder(TemplateFolder.FullName);
            }
            return _cacheForTemplateProject;
        }

        /// <summary>
        /// If both flavor bits are set, the output branch wins; with neither set an
        /// ArgumentException is thrown. The path is the settings' output (or preview) base folder
        /// combined with RawOutputBaseFolder, and CompletePaths is applied to the combined string.
        /// </summary>
        public ZlpDirectoryInfo GetOutputBaseFolder(StoreInformation storeInformation)
        {
            if ((storeInformation.OutputFlavor & OutputFlavor.OutputFlavor) != 0)
            {
                if (_cacheForOutputBaseFolder == null)
                {
                    var folder =
                        new ZlpDirectoryInfo(
                            _webProject.CompletePaths(
                                ZlpPathHelper.Combine(_webProject.SettingsOutput.GetOutputBaseFolder().FullName,
                                                      RawOutputBaseFolder)));
                    ProducerFileHelper.CheckCreateFolder(folder);
                    _cacheForOutputBaseFolder = folder;
                }
                return _cacheForOutputBaseFolder;
            }
            if ((storeInformation.OutputFlavor & OutputFlavor.PreviewFlavor) != 0)
            {
                if (_cacheForPreviewBaseFolder == null)
                {
                    var folder =
                        new ZlpDirectoryInfo(_webProject.CompletePaths(ZlpPathHelper.Combine(
                                                                           _webProject.SettingsOutput.GetPreviewBaseFolder
                                                                               ().FullName, RawOutputBaseFolder)));
                    ProducerFileHelper.CheckCreateFolder(folder);
                    _cacheForPreviewBaseFolder = folder;
                }
                return _cacheForPreviewBaseFolder;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Unlike GetOutputBaseFolder, this starts from the settings' base folder and not from this
        /// link's base folder; the raw output folder enters through outputMediaRelativeFolder
        /// instead. CompletePaths is applied to the base before combining. With a completed base
        /// "D:\out" and raw "shop" the result is "D:\out\shop\media"; a primary link gets
        /// "D:\out\media".
        /// </summary>
        public ZlpDirectoryInfo GetOutputMediaFolder(StoreInformation storeInformation)
        {
            if ((storeInformation.OutputFlavor & OutputFlavor.OutputFlavor) != 0)
            {
                if (_cacheForOutputMediaFolder == null)
                {
                    string mediaFolder =
                        ZlpPathHelper.Combine(
                            _webProject.CompletePaths(_webProject.SettingsOutput.GetOutputBaseFolder().FullName),
                            outputMediaRelativeFolder);
                    var folder = new ZlpDirectoryInfo(mediaFolder);
                    ProducerFileHelper.CheckCreateFolder(folder);
                    _cacheForOutputMediaFolder = folder;
                }
                return _cacheForOutputMediaFolder;
            }
            if ((storeInformation.OutputFlavor & OutputFlavor.PreviewFlavor) != 0)
            {
                if (_cacheForPreviewMediaFolder == null)
                {
                    string mediaFolder =
                        ZlpPathHelper.Combine(
                            _webProject.CompletePaths(_webProject.SettingsOutput.GetPreviewBaseFolder().FullName),
                            outputMediaRelativeFolder);
                    var folder = new ZlpDirectoryInfo(mediaFolder);
                    ProducerFileHelper.CheckCreateFolder(folder);
                    _cacheForPreviewMediaFolder = folder;
                }
                return _cacheForPreviewMediaFolder;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Built on GetOutputMediaFolder with the same storeInformation, so preview images end up
        /// under the preview media folder, e.g. "D:\out\shop\media\images" for output.
        /// </summary>
        public ZlpDirectoryInfo GetOutputMediaImagesFolder(StoreInformation storeInformation)
        {
            if ((storeInformation.OutputFlavor & OutputFlavor.OutputFlavor) != 0)
            {
                if (_cacheForOutputMediaImagesFolder == null)
                {
                    var folder = new ZlpDirectoryInfo(ZlpPathHelper.Combine(GetOutputMediaFolder(storeInformation).FullName,
                                                                            "images"));
                    ProducerFileHelper.CheckCreateFolder(folder);
                    _cacheForOutputMediaImagesFolder = folder;
                }
                return _cacheForOutputMediaImagesFolder;
            }
            if ((storeInformation.OutputFlavor & OutputFlavor.PreviewFlavor) != 0)
            {
                if (_cacheForPreviewMediaImagesFolder == null)
                {
                    var folder = new ZlpDirectoryInfo(ZlpPathHelper.Combine(GetOutputMediaFolder(storeInformation).FullName,
                                                                            "images"));
                    ProducerFileHelper.CheckCreateFolder(folder);
                    _cacheForPreviewMediaImagesFolder = folder;
                }
                return _cacheForPreviewMediaImagesFolder;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Combines the media folder with "files" the same way as the images folder, but the path
        /// is never passed to CheckCreateFolder here.
        /// </summary>
        public ZlpDirectoryInfo GetOutputMediaFilesFolder(StoreInformation storeInformation)
        {
            if ((storeInformation.OutputFlavor & OutputFlavor.OutputFlavor) != 0)
            {
                if (_cacheForOutputMediaFilesFolder == null)
                {
                    var actualfolder = new ZlpDirectoryInfo(ZlpPathHelper.Combine(GetOutputMediaFolder(storeInformation).FullName,"files"));
                    _cacheForOutputMediaFilesFolder = actualfolder;
                }
                return _cacheForOutputMediaFilesFolder;
            }
            if ((storeInformation.OutputFlavor & OutputFlavor.PreviewFlavor) != 0)
            {
                if (_cacheForPreviewMediaFilesFolder == null)
                {
                    var actualfolder = new ZlpDirectoryInfo(ZlpPathHelper.Combine(GetOutputMediaFolder(storeInformation).FullName,"files"));
                    _cacheForPreviewMediaFilesFolder = actualfolder;
                }
                return _cacheForPreviewMediaFilesFolder;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Mirrors GetOutputMediaFolder but uses outputTemplateMediaRelativeFolder, giving for
        /// example "D:\out\shop\_media" next to the "media" folder.
        /// </summary>
        public ZlpDirectoryInfo GetOutputTemplateMediaFolder(StoreInformation storeInformation)
        {
            if ((storeInformation.OutputFlavor & OutputFlavor.OutputFlavor) != 0)
            {
                if (_cacheForOutputTemplateMediaFolder == null)
                {
                    string mediaFolder =
                        ZlpPathHelper.Combine(
                            _webProject.CompletePaths(_webProject.SettingsOutput.GetOutputBaseFolder().FullName),
                            outputTemplateMediaRelativeFolder);
                    var folder = new ZlpDirectoryInfo(mediaFolder);
                    ProducerFileHelper.CheckCreateFolder(folder);
                    _cacheForOutputTemplateMediaFolder = folder;
                }
                return _cacheForOutputTemplateMediaFolder;
            }
            if ((storeInformation.OutputFlavor & OutputFlavor.PreviewFlavor) != 0)
            {
                if (_cacheForPreviewTemplateMediaFolder == null)
                {
                    string mediaFolder =
                        ZlpPathHelper.Combine(
                            _webProject.CompletePaths(_webProject.SettingsOutput.GetPreviewBaseFolder().FullName),
                            outputTemplateMediaRelativeFolder);
                    var folder = new ZlpDirectoryInfo(mediaFolder);
                    ProducerFileHelper.CheckCreateFolder(folder);
                    _cacheForPreviewTemplateMediaFolder = folder;
                }
                return _cacheForPreviewTemplateMediaFolder;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Nulls all fourteen cache fields, the template project included, so the next getter call
        /// rebuilds its path and passes it to CheckCreateFolder again.
        /// </summary>
        public void ClearInMemoryCache()
        {
            _cacheForTemplateFolder = null;
            _cacheForOutputMediaFolder = null;
            _cacheForOutputBaseFolder = null;
            _cacheForOutputTemplateMediaFolder = null;
            _cacheForOutputTemplateMediaRelativeFolder = null;
            _cacheForOutputMediaRelativeFolder = null;
            _cacheForOutputMediaFilesFolder = null;
            _cacheForOutputMediaImagesFolder = null;
            _cacheForPreviewBaseFolder = null;
            _cacheForPreviewMediaFolder = null;
            _cacheForPreviewMediaImagesFolder = null;
            _cacheForPreviewMediaFilesFolder = null;
            _cacheForPreviewTemplateMediaFolder = null;
            _cacheForTemplateProject = null;
        }

        /// <summary>
        /// The new link subscribes to the given project's events; after CopyFrom it is pointed
        /// back at that project, and its folders are resolved anew.
        /// </summary>
        public object Clone(WebProject webProject, StoreInformation storeInformation)
        {
            var clone = new WebSettingsTemplateLink(webProject);
            clone.CopyFrom(this, storeInformation);
            // CopyFrom copied the source's project, so without this reassignment the clone would
            // keep resolving against the source project.
            clone._webProject = webProject;
            // The caches copied by CopyFrom point at folders resolved for the source project.
            clone.ClearInMemoryCache();
            return clone;
        }
    }
}
