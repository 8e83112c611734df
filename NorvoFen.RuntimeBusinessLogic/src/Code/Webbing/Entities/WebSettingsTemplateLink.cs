/*
 * Holds the settings of one link between a web project and a template folder: raw folder strings
 * and flags that are read from and written to XML attributes. Absolute folders are derived lazily
 * from those raw strings and the project's web and output base folders, passed through
 * ProducerFileHelper.CheckCreateFolder (all except the files folder), and kept in cache fields.
 * The caches are dropped after LoadValues and whenever the owning settings object raises
 * ItemStored or ItemLoaded, so derived paths follow reloaded raw values. Ordering and equality
 * compare display titles ignoring case, and Clone builds a new link on the same settings and then
 * copies every field across.
 */
using System;
using System.IO;
using System.Xml;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Data.Common;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Scripting;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.Settings;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities
{
    /// <summary>
    /// Link from Web to TemplateProject. Contains link specific settings, like outputfolder, templatepath etc.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class WebSettingsTemplateLink : WebEntityBase, IComparable, IComparable<WebSettingsTemplateLink>, IEquatable<WebSettingsTemplateLink>, IScriptObject, ICloneable
    {
        #region private fields
        /// <summary>
        /// Written to the symbolicname attribute; CompareTo uses it as the sort title when the
        /// template folder does not exist on disk.
        /// </summary>
        private string _symbolicName;
        /// <summary>
        /// Relative to the project's output base folder, and cleared when the link becomes primary;
        /// an empty value puts media and _media directly below that base.
        /// </summary>
        private string _rawOutputBaseFolder;
        /// <summary>
        /// Resolved against the project's web folder by TemplateFolder, whose full path is also the
        /// key for the TemplateProject lookup.
        /// </summary>
        private string _rawTemplateFolder;

        private bool _isPrimary;
        private bool _useSharedAssetFiles;
        /// <summary>
        /// Kept in the templateid attribute and refreshed by UpdateTemplateLinks; TemplateProject
        /// is found by folder, not by this ID.
        /// </summary>
        private int _templateProjectID;
        private bool _isActive;

        /// <summary>
        /// Owning settings: its stored and loaded events reset this link's caches, and Clone builds
        /// the copy on the same settings.
        /// </summary>
        private WebProjectSettings _settings;
        
        // For better performance one can cache the outputfolder
        private DirectoryInfo _cacheFor_OutputMediaFolder;
        /// <summary>
        /// Each cache field is null until its getter first runs; ClearInMemoryCache sets them all
        /// back to null so the next access recomputes.
        /// </summary>
        private DirectoryInfo _cacheFor_OutputBaseFolder;
        private DirectoryInfo _cacheFor_TemplateFolder;
        private DirectoryInfo _cacheFor_OutputTemplateMediaFolder;
        private string _cacheFor_OutputTemplateMediaRelativeFolder;
        private string _cacheFor_OutputMediaRelativeFolder;
        private DirectoryInfo _cacheFor_OutputMediaFilesFolder;
        private DirectoryInfo _cacheFor_OutputMediaImagesFolder;

        #endregion

        #region ctor
        /// <summary>
        /// The anonymous handlers registered here are attached to the settings object, so any later
        /// store or load of the project settings empties this link's path caches.
        /// </summary>
        public WebSettingsTemplateLink(WebProjectSettings settings)
            : base(settings.WebProject)
        {
            _settings = settings;
            _settings.ItemStored += delegate
                                           {
                                               ClearInMemoryCache();
                                           };
            _settings.ItemLoaded += delegate
                                           {
                                               ClearInMemoryCache();
                                           };
        } 
        #endregion

        #region Load/Store

        /// <summary>
        /// Load web settings template link values
        /// </summary>
        /// <param name="root">xml root</param>
        public override void LoadValues(System.Xml.XmlNode root)
        {
            // Base values are read first, then the link's own attributes, which use the same names
            // StoreValues writes.
            base.LoadValues(root);

            XmlHelper.ReadAttribute(out _symbolicName, root.Attributes["symbolicname"]);
            XmlHelper.ReadAttribute(out _rawTemplateFolder, root.Attributes["templatefolder"]);
            XmlHelper.ReadAttribute(out _rawOutputBaseFolder, root.Attributes["outputfolder"]);
            XmlHelper.ReadAttribute(out _isPrimary, root.Attributes["primary"]);
            XmlHelper.ReadAttribute(out _useSharedAssetFiles, root.Attributes["useSharedAssetFiles"]);
            XmlHelper.ReadAttribute(out _templateProjectID, root.Attributes["templateid"]);
            XmlHelper.ReadAttribute(out _isActive, root.Attributes["active"]);

            // A primary link is always treated as active, whatever the XML says: primary True with
            // active False loads as active.
            if (_isPrimary)
            {
                _isActive = true;
            }
            
            // Cached folders were derived from the previous raw values, so they are dropped only
            // after the new values are in place.
            ClearInMemoryCache();
        }

        /// <summary>
        /// Store web settings template link values
        /// </summary>
        /// <param name="root">xml root</param>
        public override void StoreValues(XmlElement root)
        {
            // The active flag is written as currently set; for a primary link the next LoadValues
            // forces it back to true anyway.
            base.StoreValues(root);

            root.SetAttribute("symbolicname", _symbolicName);
            root.SetAttribute("templatefolder", _rawTemplateFolder);
            root.SetAttribute("outputfolder", _rawOutputBaseFolder);
            root.SetAttribute("primary", Convert.ToString(_isPrimary));
            root.SetAttribute("useSharedAssetFiles", Convert.ToString(_useSharedAssetFiles));
            root.SetAttribute("active", Convert.ToString(_isActive));
            root.SetAttribute("templateid", Convert.ToString(_templateProjectID));
        }

        #endregion

        #region Database functions

        /// <summary>
        /// A link has no storage of its own: deleting removes it from the project's template link
        /// list and stores the whole settings at once.
        /// </summary>
        public override void Delete()
        {
            WebProject.Settings.RemoveTemplateLink(this);
            WebProject.Settings.Store();
        }

        public void UpdateTemplateLinks()
        {
            // The ID is copied from whatever project the manager finds at the template folder;
            // when none is found, the previous ID is kept.
            if (TemplateProject != null)
            {
                _templateProjectID = TemplateProject.ID;
            }
        }
        #endregion

        #region CopyFrom
        /// <summary>
        /// Copys all properties from source to this object.
        /// </summary>
        public override void CopyFrom(DBObjectBase source)
        {
            base.CopyFrom(source);

            // Only a WebSettingsTemplateLink source supplies link fields; any other DBObjectBase
            // contributes just the base part.
            WebSettingsTemplateLink wtl = source as WebSettingsTemplateLink;
            if (wtl != null)
            {
                _symbolicName = wtl._symbolicName;
                _rawOutputBaseFolder = wtl._rawOutputBaseFolder;
                _rawTemplateFolder = wtl._rawTemplateFolder;

                _isPrimary = wtl._isPrimary;
                _useSharedAssetFiles = wtl._useSharedAssetFiles;
                _templateProjectID = wtl._templateProjectID;
                _isActive = wtl._isActive;

                _settings = wtl._settings;

                // Caches are copied as well, so the copy reuses the source's resolved folders
                // until its own caches are cleared.
                _cacheFor_OutputMediaFolder = wtl._cacheFor_OutputMediaFolder;
                _cacheFor_OutputBaseFolder = wtl._cacheFor_OutputBaseFolder;
                _cacheFor_TemplateFolder = wtl._cacheFor_TemplateFolder;
                _cacheFor_OutputTemplateMediaFolder = wtl._cacheFor_OutputTemplateMediaFolder;
                _cacheFor_OutputTemplateMediaRelativeFolder = wtl._cacheFor_OutputTemplateMediaRelativeFolder;
                _cacheFor_OutputMediaRelativeFolder = wtl._cacheFor_OutputMediaRelativeFolder;
                _cacheFor_OutputMediaFilesFolder = wtl._cacheFor_OutputMediaFilesFolder;
                _cacheFor_OutputMediaImagesFolder = wtl._cacheFor_OutputMediaImagesFolder;
            }
        } 
        #endregion

        /// <summary>
        /// Reading TemplateFolder resolves the folder on first use, so ToString can touch the disk.
        /// </summary>
        public override string ToString()
        {
            return TemplateFolder.Name;
        }

        public override bool IsEmpty
        {
            get
            {
                // Emptiness depends only on the owning project and its settings, not on this
                // link's own fields.
                return ((WebProject == null) || (WebProject.Settings == null));
            }
        }

        #region Public properties
        public string TemplateFolderName
        {
            get
            {
                return TemplateFolder.Name;
            }
        }

        public string SymbolicName
        {
            get
            {
                return _symbolicName;
            }
            set
            {
                _symbolicName = value;
            }
        }

        public string RawOutputBaseFolder
        {
            get
            {
                return _rawOutputBaseFolder;
            }
            set
            {
                _rawOutputBaseFolder = value;
            }
        }

        public string RawTemplateFolder
        {
            get
            {
                return _rawTemplateFolder;
            }
            set
            {
                _rawTemplateFolder = value;
            }
        }

        /// <summary>
        /// Path to base outputfolder for this template
        /// </summary>
        public DirectoryInfo OutputBaseFolder
        {
            get
            {
                if (_cacheFor_OutputBaseFolder == null)
                {
                    // Appends the raw folder to the project's output base and then passes the
                    // result to CompletePaths; e.g. base C:\Out and raw folder en give C:\Out\en
                    // before completion.
                    DirectoryInfo result =
                        new DirectoryInfo(
                            WebProject.CompletePaths(
                                PathHelper.Combine(
                                    WebProject.Settings.OutputBaseFolder.FullName,
                                    RawOutputBaseFolder)));

                    // CheckCreateFolder runs before the result is cached, so it runs only on the
                    // first access after each cache reset.
                    ProducerFileHelper.CheckCreateFolder(result);

                    _cacheFor_OutputBaseFolder = result;
                }

                return _cacheFor_OutputBaseFolder;
            }
        }

        /// <summary>
        /// Path to template folder
        /// </summary>
        public DirectoryInfo TemplateFolder
        {
            get
            {
                if (_cacheFor_TemplateFolder == null)
                {
                    // GetAbsolutePath takes the project's web folder as its base for the raw
                    // template folder.
                    DirectoryInfo result =
                        new DirectoryInfo(
                            PathHelper.GetAbsolutePath(
                                RawTemplateFolder,
                                WebProject.Settings.WebFolder.FullName));

                    ProducerFileHelper.CheckCreateFolder(result);

                    _cacheFor_TemplateFolder = result;
                }

                return _cacheFor_TemplateFolder;
            }
        }

        public bool IsPrimary
        {
            get
            {
                return _isPrimary;
            }
            set
            {
                // Setting the current value does nothing, and clearing the flag only touches this
                // link. Setting it true first clears the flag on every link in the project's list,
                // so no other listed link stays primary.
                if (_isPrimary == value)
                    return;

                if (!value)
                {
                    _isPrimary = false;
                    return;
                }
                else
                {
                    foreach (WebSettingsTemplateLink wTemplLink in WebProject.Settings.TemplateLinks)
                    {
                        wTemplLink._isPrimary = false;
                    }
                    // With the raw output folder empty, the media folders resolve to media and
                    // _media directly below the output base.
                    RawOutputBaseFolder = string.Empty;

                    _isPrimary = true;
                }
            }
        }

        public bool UseSharedAssetFiles
        {
            get
            {
                return _useSharedAssetFiles;
            }
            set
            {
                _useSharedAssetFiles = value;
            }
        }

        /// <summary>
        /// Read-only here; it changes only through LoadValues, CopyFrom and UpdateTemplateLinks.
        /// </summary>
        public int TemplateProjectID
        {
            get
            {
                return _templateProjectID;
            }
        }

        /// <summary>
        /// only active templates will be used for working on the website. Don't forget to store settings!
        /// </summary>
        public bool IsActive
        {
            // Setting false on a primary link lasts only until the next LoadValues, which forces
            // it back to true.
            get
            {
                return _isActive;
            }
            set
            {
                _isActive = value;
            }
        }

        public TemplateProject TemplateProject
        {
            get
            {
                // Not cached: each access asks the manager for the project at the template
                // folder's full path, and the result can be null, as UpdateTemplateLinks expects.
                return WebProject.TemplateProjectsManager.GetTemplateProjectByFolder(TemplateFolder.FullName, true);
            }
        }

        /// <summary>
        /// output folder for media etc.
        /// </summary>
        public DirectoryInfo OutputMediaFolder
        {
            get
            {
                if (_cacheFor_OutputMediaFolder == null)
                {
                    // The base is the completed project output folder plus the relative media
                    // path, not OutputBaseFolder; e.g. base C:\Out with raw folder en gives
                    // C:\Out\en\media, and with an empty raw folder C:\Out\media.
                    string outputRoot = PathHelper.Combine(WebProject.CompletePaths(WebProject.Settings.OutputBaseFolder.FullName), OutputMediaRelativeFolder);


                    DirectoryInfo result = new DirectoryInfo(outputRoot);
                    ProducerFileHelper.CheckCreateFolder(result);

                    _cacheFor_OutputMediaFolder = result;
                }

                return _cacheFor_OutputMediaFolder;
            }
        }

        /// <summary>
        /// output folder for media etc.
        /// </summary>
        public DirectoryInfo OutputMediaImagesFolder
        {
            get
            {
                if (_cacheFor_OutputMediaImagesFolder == null)
                {
                    // The images folder sits under the media folder and shares its cache lifetime.
                    DirectoryInfo result = new DirectoryInfo(
                        PathHelper.Combine(
                            OutputMediaFolder.FullName,
                            "images"));
                    ProducerFileHelper.CheckCreateFolder(result);

                    _cacheFor_OutputMediaImagesFolder = result;
                }

                return _cacheFor_OutputMediaImagesFolder;
            }
        }

        /// <summary>
        /// output folder for media etc.
        /// </summary>
        public DirectoryInfo OutputMediaFilesFolder
        {
            get
            {
                if (_cacheFor_OutputMediaFilesFolder == null)
                {
                    // Unlike the images folder, the files folder is cached without a
                    // CheckCreateFolder call.
                    DirectoryInfo result = new DirectoryInfo(
                        PathHelper.Combine(
                            OutputMediaFolder.FullName,
                            "files"));

                    _cacheFor_OutputMediaFilesFolder = result;
                }

                return _cacheFor_OutputMediaFilesFolder;
            }
        }

        /// <summary>
        /// relative folder for output media
        /// </summary>
        public string OutputMediaRelativeFolder
        {
            get
            {
                // Computed once per cache reset from the raw output folder: empty gives media,
                // while en gives en combined with media.
                if (_cacheFor_OutputMediaRelativeFolder == null)
                {
                    if (string.IsNullOrEmpty(_rawOutputBaseFolder))
                    {
                        _cacheFor_OutputMediaRelativeFolder = "media";
                    }
                    else
                    {
                        _cacheFor_OutputMediaRelativeFolder = PathHelper.Combine(_rawOutputBaseFolder, "media");
                    }
                }

                return _cacheFor_OutputMediaRelativeFolder;
            }
        }

        /// <summary>
        /// output folder for media that are used by more than one template
        /// </summary>
        public DirectoryInfo OutputTemplateMediaFolder
        {
            get
            {
                if (_cacheFor_OutputTemplateMediaFolder == null)
                {
                    // Built like OutputMediaFolder but with the _media relative path, the folder
                    // for media that several templates share.
                    string outputRoot = PathHelper.Combine(WebProject.CompletePaths(WebProject.Settings.OutputBaseFolder.FullName), OutputTemplateMediaRelativeFolder);


                    DirectoryInfo result = new DirectoryInfo(outputRoot);
                    ProducerFileHelper.CheckCreateFolder(result);

                    _cacheFor_OutputTemplateMediaFolder = result;
                }

                return _cacheFor_OutputTemplateMediaFolder;
            }
        }

        /// <summary>
        /// relative folder for output templatemedia
        /// </summary>
        public string OutputTemplateMediaRelativeFolder
        {
            get
            {
                // Same rule as OutputMediaRelativeFolder with _media: empty raw folder gives
                // _media, en gives en combined with _media.
                if (_cacheFor_OutputTemplateMediaRelativeFolder == null)
                {
                    if (string.IsNullOrEmpty(_rawOutputBaseFolder))
                    {
                        _cacheFor_OutputTemplateMediaRelativeFolder = "_media";
                    }
                    else
                    {
                        _cacheFor_OutputTemplateMediaRelativeFolder = PathHelper.Combine(_rawOutputBaseFolder, "_media");
                    }
                }

                return _cacheFor_OutputTemplateMediaRelativeFolder;
            }
        } 

        #endregion

        #region Private functions
        /// <summary>
        /// Called after LoadValues and from the settings' stored and loaded events, so derived
        /// paths never outlive the raw values they came from.
        /// </summary>
        private void ClearInMemoryCache()
        {
            _cacheFor_OutputMediaFolder = null;
            _cacheFor_OutputBaseFolder = null;
            _cacheFor_TemplateFolder = null;
            _cacheFor_OutputTemplateMediaFolder = null;
            _cacheFor_OutputTemplateMediaRelativeFolder = null;
            _cacheFor_OutputMediaRelativeFolder = null;
            _cacheFor_OutputMediaFilesFolder = null;
            _cacheFor_OutputMediaImagesFolder = null;
        } 
        #endregion

        #region IComparable implementation
        public int CompareTo(object obj)
        {
            return this.CompareTo(obj as WebSettingsTemplateLink);
        }
        /// <summary>
        /// A null other returns -1. Each side's title is its template project's title when its
        /// template folder exists, else its symbolic name, and the titles compare ignoring case, so
        /// Blog and blog give 0.
        /// </summary>
        public int CompareTo(WebSettingsTemplateLink other)
        {
            if (other == null)
                return -1;

            string thisTitle = (TemplateFolder.Exists ? TemplateProject.Settings.Title : _symbolicName);
            string otherTitle = (other.TemplateFolder.Exists ? other.TemplateProject.Settings.Title : other._symbolicName);

            return (String.Compare(thisTitle, otherTitle, true));
        }
        #endregion

        #region IEquatable implementation
        public bool Equals(WebSettingsTemplateLink other)
        {
            // Equality is title equality, so two links to different folders whose titles match
            // ignoring case count as equal; Equals(null) is false because CompareTo returns -1.
            return (this.CompareTo(other) == 0);
        } 
        #endregion

        #region IScriptObject implementation
        /// <summary>
        /// These script names are fixed, so every link is exposed to scripts under the same two
        /// names.
        /// </summary>
        public string NameForScript
        {
            get
            {
                return "CurrentTemplate";
            }
        }

        public string AlternativeNameForScript
        {
            get
            {
                return "CurrentTemplateLink";
            }
        }
        #endregion

        #region ICloneable Member

        public object Clone()
        {
            // The constructor subscribes the new link to the same settings events, then CopyFrom
            // copies base fields, link fields and caches.
            WebSettingsTemplateLink wtl = new WebSettingsTemplateLink(_settings);
            wtl.CopyFrom(this);

            return wtl;
        }

        #endregion
    }
}
