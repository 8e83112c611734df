/*
 * Holds one template link from the project settings: where its template folder lies, which output
 * subfolder it renders to, and whether it is primary or active. LoadValues and StoreValues move
 * these values to and from XML attributes. The folder getters resolve paths against the project's
 * web, output and preview base folders and cache each DirectoryInfo or relative path in its own
 * private field, filled on first use per flavor. ClearInMemoryCache drops all of these together
 * after LoadValues and whenever the owning settings raise ItemStored or ItemLoaded. Setting
 * IsPrimary to true clears the flag on every link in the project's settings.
 */
using System;
using System.Xml;
using System.IO;

using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Templates
{
	public class WebSettingsTemplateLink : WebEntityBase, ICloneableExtended
	{
		/// <summary>
		/// Both settings events clear the path caches, so paths computed before a settings save or
		/// reload are computed again on next use. The handlers capture this link, so the settings
		/// object keeps a reference to it.
		/// </summary>
		public WebSettingsTemplateLink(WebProjectSettings settings)
			: base(settings.WebProject)
		{
			_settings = settings;
			settings.ItemStored += (a, b) => ClearInMemoryCache();
			settings.ItemLoaded += (a, b) => ClearInMemoryCache();
		}

		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			// These attribute names must match the ones StoreValues writes.
			XmlHelper.ReadAttribute(out this._symbolicName, root.Attributes["symbolicname"]);
			XmlHelper.ReadAttribute(out this._rawTemplateFolder, root.Attributes["templatefolder"]);
			XmlHelper.ReadAttribute(out this._rawOutputBaseFolder, root.Attributes["outputfolder"]);
			XmlHelper.ReadAttribute(out this._isPrimary, root.Attributes["primary"]);
			XmlHelper.ReadAttribute(out this._useSharedAssetFiles, root.Attributes["useSharedAssetFiles"]);
			XmlHelper.ReadAttribute(out this._templateProjectID, root.Attributes["templateid"]);
			XmlHelper.ReadAttribute(out this._isActive, root.Attributes["active"]);

			// A primary link is always treated as active, whatever the active attribute says.
			if (this._isPrimary)
			{
				this._isActive = true;
			}

			// The raw folders may have changed, so every cached path is dropped.
			this.ClearInMemoryCache();
		}

		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);

			root.SetAttribute("symbolicname", this._symbolicName);
			root.SetAttribute("templatefolder", this._rawTemplateFolder);
			root.SetAttribute("outputfolder", this._rawOutputBaseFolder);
			// Convert.ToString writes the booleans as "True" or "False".
			root.SetAttribute("primary", Convert.ToString(this._isPrimary));
			root.SetAttribute("useSharedAssetFiles", Convert.ToString(this._useSharedAssetFiles));
			root.SetAttribute("active", Convert.ToString(this._isActive));
			root.SetAttribute("templateid", Convert.ToString(_templateProjectID));
		}

		public override void Delete(StoreInformation outputInformation)
		{
			// The base Delete is not called; the link is removed from the settings list, and then
			// the project's general settings are stored with the given information.
			WebProject.Settings.RemoveTemplateLink(this);
			WebProject.SettingsGeneral.Store(outputInformation);
		}

		public override void CopyFrom(WebObjectBase source, StoreInformation outputInformation)
		{
			base.CopyFrom(source, outputInformation);

			// Along with the settings values, the cached folders and relative paths are copied by
			// reference, so the target returns the same DirectoryInfo objects without computing
			// them again until its cache is cleared.
			WebSettingsTemplateLink s = source as WebSettingsTemplateLink;
			if (s != null)
			{
				_symbolicName = s._symbolicName;
				_rawOutputBaseFolder = s._rawOutputBaseFolder;
				_rawTemplateFolder = s._rawTemplateFolder;
				_isPrimary = s._isPrimary;
				_useSharedAssetFiles = s._useSharedAssetFiles;
				_templateProjectID = s._templateProjectID;
				_isActive = s._isActive;
				_settings = s._settings;

				this._cacheForOutputMediaFolder = s._cacheForOutputMediaFolder;
				this._cacheForOutputBaseFolder = s._cacheForOutputBaseFolder;
				this._cacheForTemplateFolder = s._cacheForTemplateFolder;
				this._cacheForOutputTemplateMediaFolder = s._cacheForOutputTemplateMediaFolder;
				this._cacheForOutputTemplateMediaRelativeFolder = s._cacheForOutputTemplateMediaRelativeFolder;
				this._cacheForOutputMediaRelativeFolder = s._cacheForOutputMediaRelativeFolder;
				this._cacheForOutputMediaFilesFolder = s._cacheForOutputMediaFilesFolder;
				this._cacheForOutputMediaImagesFolder = s._cacheForOutputMediaImagesFolder;
				this._cacheForPreviewBaseFolder = s._cacheForPreviewBaseFolder;
				this._cacheForPreviewMediaFolder = s._cacheForPreviewMediaFolder;
				this._cacheForPreviewMediaImagesFolder = s._cacheForPreviewMediaImagesFolder;
				this._cacheForPreviewMediaFilesFolder = s._cacheForPreviewMediaFilesFolder;
				this._cacheForPreviewTemplateMediaFolder = s._cacheForPreviewTemplateMediaFolder;
			}
		}

		public override string ToString()
		{
			// Reads TemplateFolder, so the first call also resolves and caches the template folder
			// and passes it to CheckCreateFolder.
			return TemplateFolder.Name;
		}

		#region Properties MayBeNull

		public override bool IsEmpty
		{
			// Empty only when no project or no project settings are attached; the link's own
			// values play no part.
			get { return WebProject == null || WebProject.Settings == null; }
		}

		#endregion

		public string TemplateFolderName
		{
			get
			{
				return this.TemplateFolder.Name;
			}
		}

		public string SymbolicName
		{
			get { return _symbolicName; }
			set { this._symbolicName = value; }
		}

		public string RawOutputBaseFolder
		{
			get { return _rawOutputBaseFolder; }
			set { this._rawOutputBaseFolder = value; }
		}

		public TemplateProject GetTemplateProject()
		{
			// The template project is found by the full path of TemplateFolder, not by
			// TemplateProjectID.
			return WebProject.TemplateProjectsManager.GetTemplateProjectByFolder(TemplateFolder.FullName, true);
		}

		public string RawTemplateFolder
		{
			get { return this._rawTemplateFolder; }
			set { this._rawTemplateFolder = value; }
		}
        public DirectoryInfo GetOutputBaseFolder(OutputInformation outputInformation)
        {
			// The OutputFlavor bit is tested first, so a flavor with both bits set gets the output
			// folder, and a flavor with neither bit throws ArgumentException. Output and preview
			// results are cached in separate fields.
			if ((outputInformation.OutputFlavor & OutputFlavor.OutputFlavor) != 0)
			{
				if (this._cacheForOutputBaseFolder == null)
				{
                    // The raw output folder is combined with the project's output base folder
                    // before CompletePaths runs on the whole path, while the media getters
                    // complete the base folder first and then append their relative folder.
                    DirectoryInfo folder = new DirectoryInfo(WebProject.CompletePaths(PathHelper.Combine(WebProject.SettingsOutput.GetOutputBaseFolder().FullName, this.RawOutputBaseFolder)));
					ProducerFileHelper.CheckCreateFolder(folder);
					this._cacheForOutputBaseFolder = folder;
				}
				return this._cacheForOutputBaseFolder;
            }
			else if ((outputInformation.OutputFlavor & OutputFlavor.PreviewFlavor) != 0)
			{
				if (this._cacheForPreviewBaseFolder == null)
				{
                    DirectoryInfo folder = new DirectoryInfo(WebProject.CompletePaths(PathHelper.Combine(WebProject.SettingsOutput.GetPreviewBaseFolder().FullName, this.RawOutputBaseFolder)));
					ProducerFileHelper.CheckCreateFolder(folder);
					this._cacheForPreviewBaseFolder = folder;
				}
				return this._cacheForPreviewBaseFolder;
			}

			throw new ArgumentException();
		}

		public DirectoryInfo TemplateFolder
		{
			get
			{
				if (this._cacheForTemplateFolder == null)
				{
					// A relative RawTemplateFolder is resolved against the project's web folder.
					// One cache serves both flavors, since the result does not depend on output
					// information.
					DirectoryInfo folder = new DirectoryInfo(PathHelper.GetAbsolutePath(this.RawTemplateFolder, WebProject.SettingsGeneral.WebFolder.FullName));
					ProducerFileHelper.CheckCreateFolder(folder);
					this._cacheForTemplateFolder = folder;
				}

				return this._cacheForTemplateFolder;
			}
		}

		public bool IsPrimary
		{
			get { return this._isPrimary; }
			set
			{
				// Setting the current value does nothing, and setting false clears only this
				// link's flag.
				if (this._isPrimary == value)
				{
					return;
				}

				if (!value)
				{
					this._isPrimary = false;
					return;
				}

				// Every link in the project settings, this one included, loses its primary flag,
				// and then only this one gets it. The raw output folder is emptied, so the
				// relative media folders become "media" and "_media" at the base folder root once
				// the caches are cleared.
				foreach (WebSettingsTemplateLink templateLink in WebProject.Settings.TemplateLinks)
				{
					templateLink._isPrimary = false;
				}

				this._rawOutputBaseFolder = string.Empty;
				this._isPrimary = true;
			}
		}

		public bool UseSharedAssetFiles
		{
			get { return this._useSharedAssetFiles; }
			set { this._useSharedAssetFiles = value; }
		}

		/// <summary>
		/// There is no setter; the value changes only through LoadValues or CopyFrom.
		/// </summary>
		public int TemplateProjectID
		{
			get { return _templateProjectID; }
		}

		public bool IsActive
		{
			get { return _isActive; }
			set { this._isActive = value; }
		}

        /// <summary>
        /// Internal
        /// </summary>
        public DirectoryInfo GetOutputMediaFolder(OutputInformation outputInformation)
        {
            // Built from the completed output or preview base folder plus
            // OutputMediaRelativeFolder, so it uses neither GetOutputBaseFolder nor its cache. For
            // example, a raw output folder "en" puts the media folder at the base folder combined
            // with en and media.
            if ((outputInformation.OutputFlavor & OutputFlavor.OutputFlavor) != 0)
            {
                if (this._cacheForOutputMediaFolder == null)
                {
                    string path = PathHelper.Combine(WebProject.CompletePaths(WebProject.SettingsOutput.GetOutputBaseFolder().FullName), this.OutputMediaRelativeFolder);
                    DirectoryInfo folder = new DirectoryInfo(path);

                    ProducerFileHelper.CheckCreateFolder(folder);
                    this._cacheForOutputMediaFolder = folder;
                }

                return this._cacheForOutputMediaFolder;
            }
            else if ((outputInformation.OutputFlavor & OutputFlavor.PreviewFlavor) != 0)
            {
                if (this._cacheForPreviewMediaFolder == null)
                {
                    string path = PathHelper.Combine(WebProject.CompletePaths(WebProject.SettingsOutput.GetPreviewBaseFolder().FullName), this.OutputMediaRelativeFolder);
                    DirectoryInfo folder = new DirectoryInfo(path);

                    ProducerFileHelper.CheckCreateFolder(folder);
                    this._cacheForPreviewMediaFolder = folder;
                }

                return this._cacheForPreviewMediaFolder;
            }

            throw new ArgumentException();
        }

        /// <summary>
        /// Internal
        /// </summary>
        public DirectoryInfo GetOutputMediaImagesFolder(OutputInformation outputInformation)
        {
            if ((outputInformation.OutputFlavor & OutputFlavor.OutputFlavor) != 0)
            {
                if (this._cacheForOutputMediaImagesFolder == null)
                {
                    // Calls GetOutputMediaFolder with the same output information, so the images
                    // folder always sits under the media folder of the same flavor.
                    DirectoryInfo folder = new DirectoryInfo(PathHelper.Combine(GetOutputMediaFolder(outputInformation).FullName, "images"));

                    ProducerFileHelper.CheckCreateFolder(folder);
                    this._cacheForOutputMediaImagesFolder = folder;
                }

                return this._cacheForOutputMediaImagesFolder;
            }
            else if ((outputInformation.OutputFlavor & OutputFlavor.PreviewFlavor) != 0)
            {
                if (this._cacheForPreviewMediaImagesFolder == null)
                {
                    DirectoryInfo folder = new DirectoryInfo(PathHelper.Combine(GetOutputMediaFolder(outputInformation).FullName, "images"));

                    ProducerFileHelper.CheckCreateFolder(folder);
                    this._cacheForPreviewMediaImagesFolder = folder;
                }

                return this._cacheForPreviewMediaImagesFolder;
            }

            throw new ArgumentException();
        }

		public DirectoryInfo GetOutputMediaFilesFolder(OutputInformation outputInformation)
		{
			if ((outputInformation.OutputFlavor & OutputFlavor.OutputFlavor) != 0)
			{
				if (this._cacheForOutputMediaFilesFolder == null)
				{
					// Unlike the other folder getters, the files folder is cached without being
					// passed to CheckCreateFolder.
					DirectoryInfo folder = new DirectoryInfo(PathHelper.Combine(GetOutputMediaFolder(outputInformation).FullName, "files"));
					//is not created directly

					this._cacheForOutputMediaFilesFolder = folder;
				}

				return this._cacheForOutputMediaFilesFolder;
			}
			else if ((outputInformation.OutputFlavor & OutputFlavor.PreviewFlavor) != 0)
			{
				if (this._cacheForPreviewMediaFilesFolder == null)
				{
					DirectoryInfo folder = new DirectoryInfo(PathHelper.Combine(GetOutputMediaFolder(outputInformation).FullName, "files"));
					//is not created directly

					this._cacheForPreviewMediaFilesFolder = folder;
				}

				return this._cacheForPreviewMediaFilesFolder;
			}

			throw new ArgumentException();
		}

        /// <summary>
        /// Internal
        /// </summary>
		public string OutputMediaRelativeFolder
		{
			get
			{
				if (this._cacheForOutputMediaRelativeFolder == null)
				{
					// One value is shared by output and preview: "media" when no raw output folder
					// is set, as for a primary link, and otherwise the raw folder combined with
					// "media", so "en" gives en plus media. It is cached once, so both flavors see
					// the same value until the cache is cleared.
					this._cacheForOutputMediaRelativeFolder = string.IsNullOrEmpty(_rawOutputBaseFolder)
						? "media" : PathHelper.Combine(_rawOutputBaseFolder, "media");
				}

				return this._cacheForOutputMediaRelativeFolder;
			}
		}
		
		/// <summary>
		/// Internal
		/// </summary>
		public DirectoryInfo GetOutputTemplateMediaFolder(OutputInformation outputInformation)
		{
			if ((outputInformation.OutputFlavor & OutputFlavor.OutputFlavor) != 0)
			{
				if (this._cacheForOutputTemplateMediaFolder == null)
				{
					// Template media is placed under the completed base folder of the chosen
					// flavor, apart from the "media" folder, with its own cache per flavor.
					DirectoryInfo folder = new DirectoryInfo(PathHelper.Combine(WebProject.CompletePaths(WebProject.SettingsOutput.GetOutputBaseFolder().FullName), OutputTemplateMediaRelativeFolder));
					ProducerFileHelper.CheckCreateFolder(folder);
					this._cacheForOutputTemplateMediaFolder = folder;
				}

				return this._cacheForOutputTemplateMediaFolder;
			}
			else if ((outputInformation.OutputFlavor & OutputFlavor.PreviewFlavor) != 0)
			{
				if (this._cacheForPreviewTemplateMediaFolder == null)
				{
					DirectoryInfo folder = new DirectoryInfo(PathHelper.Combine(WebProject.CompletePaths(WebProject.SettingsOutput.GetPreviewBaseFolder().FullName), OutputTemplateMediaRelativeFolder));
					ProducerFileHelper.CheckCreateFolder(folder);
					this._cacheForPreviewTemplateMediaFolder = folder;
				}

				return this._cacheForPreviewTemplateMediaFolder;
			}

			throw new ArgumentException();
		}

		/// <summary>
		/// Internal
		/// </summary>
		public string OutputTemplateMediaRelativeFolder
		{
			get
			{
				if (this._cacheForOutputTemplateMediaRelativeFolder == null)
				{
					// Same rule as OutputMediaRelativeFolder but with "_media".
					this._cacheForOutputTemplateMediaRelativeFolder = string.IsNullOrEmpty(_rawOutputBaseFolder)
						? "_media" : PathHelper.Combine(_rawOutputBaseFolder, "_media");
				}

				return this._cacheForOutputTemplateMediaRelativeFolder;
			}
		}

		private void ClearInMemoryCache()
		{
			// Resets all thirteen cache fields, for both flavors and the two relative strings. A
			// new cache field must be added here and in CopyFrom, or it is never reset or copied.
			this._cacheForTemplateFolder = null;
			this._cacheForOutputMediaFolder = null;
			this._cacheForOutputBaseFolder = null;
			this._cacheForOutputTemplateMediaFolder = null;
			this._cacheForOutputTemplateMediaRelativeFolder = null;
			this._cacheForOutputMediaRelativeFolder = null;
			this._cacheForOutputMediaFilesFolder = null;
			this._cacheForOutputMediaImagesFolder = null;
			this._cacheForPreviewBaseFolder = null;
			this._cacheForPreviewMediaFolder = null;
			this._cacheForPreviewMediaImagesFolder = null;
			this._cacheForPreviewMediaFilesFolder = null;
			this._cacheForPreviewTemplateMediaFolder = null;
		}

		//internals

		private string _symbolicName;
		/// <summary>
		/// Raw values as read from and written to XML; every folder getter derives its path from
		/// these.
		/// </summary>
		private string _rawOutputBaseFolder;
		private string _rawTemplateFolder;
		private bool _isPrimary;
		private bool _useSharedAssetFiles;
		private int _templateProjectID;
		private bool _isActive;
		/// <summary>
		/// Owning settings passed to the constructor; Clone uses them to build a new link that
		/// subscribes to the same settings events.
		/// </summary>
		private WebProjectSettings _settings;

		/// <summary>
		/// Lazy caches, where null means not computed yet.
		/// </summary>
		private DirectoryInfo _cacheForTemplateFolder;
		private DirectoryInfo _cacheForOutputMediaFolder;
		private DirectoryInfo _cacheForOutputBaseFolder;
		private DirectoryInfo _cacheForOutputTemplateMediaFolder;
		private string _cacheForOutputTemplateMediaRelativeFolder;
		private string _cacheForOutputMediaRelativeFolder;
		private DirectoryInfo _cacheForOutputMediaFilesFolder;
		private DirectoryInfo _cacheForOutputMediaImagesFolder;
		private DirectoryInfo _cacheForPreviewMediaFolder;
		private DirectoryInfo _cacheForPreviewBaseFolder;
		private DirectoryInfo _cacheForPreviewMediaImagesFolder;
		private DirectoryInfo _cacheForPreviewMediaFilesFolder;
		private DirectoryInfo _cacheForPreviewTemplateMediaFolder;

		#region IComparable Members

		public int CompareTo(object obj)
		{
			return CompareTo(obj as WebSettingsTemplateLink);
		}

		#endregion

		#region IComparable<WebSettingsTemplateLink> Members

		// This method returns an integer greater than, less than, or equal to zero, corresponding to 
		// whether the current object is greater than, less than, or equal to the given object. 
		public int CompareTo(WebSettingsTemplateLink other)
		{
			// A null other gives -1. Otherwise links are ordered by the template project's title,
			// ignoring case, when the template folder exists, and by symbolic name when it does
			// not; reading TemplateFolder here can fill its cache.
			if (other == null)
			{
				return -1;
			}

			string title = this.TemplateFolder.Exists ? this.GetTemplateProject().Settings.Title : this._symbolicName;
			string otherTitle = other.TemplateFolder.Exists ? other.GetTemplateProject().Settings.Title : other._symbolicName;

			return string.Compare(title, otherTitle, true);
		}

		#endregion

		#region IEquatable<WebSettingsTemplateLink> Members

		public bool Equals(WebSettingsTemplateLink other)
		{
			// Equality means the titles compare equal ignoring case, so two links whose template
			// projects share a title are equal.
			return CompareTo(other) == 0;
		}

		#endregion

		#region INameAware Members

		public string NameForScript
		{
			// Constant names, the same for every link instance.
			get { return "CurrentTemplate"; }
		}

		public string AlternativeNameForScript
		{
			get { return "CurrentTemplateLink"; }
		}

		#endregion

		#region ICloneableExtended Members

		public object Clone(OutputInformation outputInformation)
		{
			// The clone is built on the same settings object, so it subscribes to their events,
			// and then CopyFrom copies the values and the caches.
			WebSettingsTemplateLink clone = new WebSettingsTemplateLink(this._settings);
			clone.CopyFrom(this, outputInformation);
			return clone;
		}

		#endregion
	}
}
