/*
 * Holds one link between a web project and a template folder: its raw settings, plus directories
 * for the template, output and preview locations that are built on first use and then cached. Raw
 * values come from XML through LoadValues or from another link through CopyFrom, and StoreValues
 * writes them back under the same attribute names. Each folder getter resolves its path against
 * the project's web folder or its output or preview base and creates most of these directories on
 * first access. ClearInMemoryCache drops every cached result; it runs after loading, when a link
 * becomes primary, on cloning, and whenever the project's general settings are loaded or stored.
 */
using System;
using System.Xml;


using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ICloneableExtended = Ralvenor.EnterpriseLibrary.Common.ICloneableExtended;


namespace NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection
{
	public class WebSettingsTemplateLink:ICloneableExtended
	{
		#region Fields

		/// <summary>
		/// Cached results of the folder getters, split into output and preview variants; null means
		/// the value has not been resolved since the last ClearInMemoryCache.
		/// </summary>
		private ZlpDirectoryInfo _cacheForOutputBaseFolder;
		private ZlpDirectoryInfo _cacheForOutputMediaFilesFolder;
		private ZlpDirectoryInfo _cacheForOutputMediaFolder;
		private ZlpDirectoryInfo _cacheForOutputMediaImagesFolder;
		private String _cacheForOutputMediaRelativeFolder;
		private ZlpDirectoryInfo _cacheForOutputTemplateMediaFolder;
		private String _cacheForOutputTemplateMediaRelativeFolder;

		private ZlpDirectoryInfo _cacheForPreviewBaseFolder;
		private ZlpDirectoryInfo _cacheForPreviewMediaFilesFolder;
		private ZlpDirectoryInfo _cacheForPreviewMediaFolder;
		private ZlpDirectoryInfo _cacheForPreviewMediaImagesFolder;
		private ZlpDirectoryInfo _cacheForPreviewTemplateMediaFolder;
		private ZlpDirectoryInfo _cacheForTemplateFolder;
		private TemplateProject _cacheForTemplateProject;
		private bool _isPrimary;


		/// <summary>
		/// Raw settings exactly as read from or written to XML; the folder values are combined with
		/// project folders by the getters.
		/// </summary>
		private String _rawOutputBaseFolder;
		private String _rawTemplateFolder;
		private String _symbolicName;
		private String _tag;
		private Int32 _templateProjectID;
		private bool _useSharedAssetFiles;

		/// <summary>
		/// Owning project; every path resolution, the primary-flag update and Delete go through it.
		/// </summary>
		private WebProject _webProject;

		#endregion

		/// <summary>
		/// Subscribes to the project's general settings so cached paths are dropped whenever those
		/// settings are loaded or stored; a null project throws here because it is dereferenced.
		/// </summary>
		public WebSettingsTemplateLink(WebProject webProject)
		{
			_webProject = webProject;
			webProject.SettingsGeneral.ItemStored.Add(onSettingsOnItemStored);
			webProject.SettingsGeneral.ItemLoaded.Add(onSettingsOnItemLoaded);
		}

		public bool IsEmpty
		{
			// True when there is no owning project or it has no general settings.
			get { return _webProject == null || _webProject.SettingsGeneral == null; }
		}

		public String SymbolicName
		{
			get { return _symbolicName; }
			set { _symbolicName = value; }
		}

		/// <summary>
		/// This setter leaves the cached output folders untouched, so they keep their old paths
		/// until ClearInMemoryCache runs.
		/// </summary>
		public string RawOutputBaseFolder
		{
			get { return _rawOutputBaseFolder;}
			set { _rawOutputBaseFolder = value; }
		}

		public string Tag
		{
			get { return _tag;}
			set { _tag = value; }
		}

		public string RawTemplateFolder
		{
			get { return _rawTemplateFolder; }
			set
			{
				_rawTemplateFolder = value;
				// The template folder and the project found from it both depend on this value, so
				// both are reset together.
				_cacheForTemplateFolder = null;
				_cacheForTemplateProject = null;
			}
		}

		public ZlpDirectoryInfo TemplateFolder
		{
			get
			{
				if (_cacheForTemplateFolder == null)
				{
					// GetAbsolutePath resolves the raw value against the project's web folder, so
					// a relative value lands inside the web folder.
					ZlpDirectoryInfo folder = new ZlpDirectoryInfo(ZlpPathHelper.GetAbsolutePath(RawTemplateFolder, _webProject.SettingsGeneral.WebFolder.FullName));
					folder.CheckCreate();
					_cacheForTemplateFolder = folder;
					// GetTemplateProject looks the project up by this folder, so a newly resolved
					// folder invalidates it.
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
				// Setting the same value again does nothing; clearing the flag touches only this
				// link.
				if (_isPrimary == value)
				{
					return;
				}
				if (value == false)
				{
					_isPrimary = false;
					return;
				}

				// Every link in the project's list loses the flag, this one included, before this
				// one takes it, so at most one link in that list is primary afterwards.
				foreach (WebSettingsTemplateLink templateLink in _webProject.SettingsTemplateLink.TemplateLinks)
				{
					var link = templateLink;
					if (link != null)
					{
						link._isPrimary = false;
					}
				}
				// The primary link always writes straight into the base output folder. The
				// caches are reset here, so the folders follow the new raw folder.
				_rawOutputBaseFolder = string.Empty;
				_isPrimary = true;
				ClearInMemoryCache();
			}

		}

		public bool UseSharedAssetFiles
		{
			get { return _useSharedAssetFiles; }
			set
			{
				_useSharedAssetFiles = value;
			}
		}


		private string outputMediaRelativeFolder
		{
			get
			{
				// Example: raw output folder "blog" gives "blog" combined with "media"; an empty
				// or null raw folder gives just "media".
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

		private string outputTemplateMediaRelativeFolder
		{
			get
			{
				// Same rule as the media folder with "_media": empty raw folder gives "_media",
				// "blog" gives "blog" combined with "_media".
				if (_cacheForOutputTemplateMediaRelativeFolder == null)
				{
					if (string.IsNullOrEmpty(_rawOutputBaseFolder))
					{
						_cacheForOutputTemplateMediaRelativeFolder = "_media";
					}
					else
					{
						_cacheForOutputTemplateMediaRelativeFolder = ZlpPathHelper.Combine(_rawOutputBaseFolder, "_media");
					}
				}
				return _cacheForOutputTemplateMediaRelativeFolder;
			}
		}


		/// <summary>
		/// Both handlers only drop caches, so paths follow the project's current general settings
		/// on the next access.
		/// </summary>
		private void onSettingsOnItemLoaded(object sender, EventArgs e)
		{
			ClearInMemoryCache();
		}

		private void onSettingsOnItemStored(object sender, EventArgs e)
		{
			ClearInMemoryCache();
		}

		public void LoadValues(XmlNode root)
		{
			// Attributes are read only when the node has any; the caches are cleared either way so
			// no stale path survives a reload.
			if (root.Attributes != null)
			{
				Ralvenor.VoyagerLibrary.Common.XmlHelper.ReadAttribute(out _symbolicName, root.Attributes["symbolicname"]);

				Ralvenor.VoyagerLibrary.Common.XmlHelper.ReadAttribute(out _rawTemplateFolder, root.Attributes["templatefolder"]);

				Ralvenor.VoyagerLibrary.Common.XmlHelper.ReadAttribute(out _rawOutputBaseFolder, root.Attributes["outputfolder"]);
				Ralvenor.VoyagerLibrary.Common.XmlHelper.ReadAttribute(out _isPrimary, root.Attributes["primary"]);
				Ralvenor.VoyagerLibrary.Common.XmlHelper.ReadAttribute(out _useSharedAssetFiles, root.Attributes["useSharedAssetFiles"]);
				Ralvenor.VoyagerLibrary.Common.XmlHelper.ReadAttribute(out _templateProjectID, root.Attributes["templateid"]);
				Ralvenor.VoyagerLibrary.Common.XmlHelper.ReadAttribute(out _tag, root.Attributes["tag"]);
			}
			ClearInMemoryCache();
		}

		public void StoreValues(XmlElement root)
		{
			// Attribute names must stay the same as in LoadValues; booleans and the ID are written
			// with Convert.ToString.
			root.SetAttribute("symbolicname", _symbolicName);
			root.SetAttribute("templatefolder", _rawTemplateFolder);
			root.SetAttribute("tag", _tag);
			root.SetAttribute("outputfolder", _rawOutputBaseFolder);
			root.SetAttribute("primary", Convert.ToString(_isPrimary));
			root.SetAttribute("useSharedAssetFiles", Convert.ToString(_useSharedAssetFiles));
			root.SetAttribute("templateid", Convert.ToString(_templateProjectID));
		}

		public void Delete(StoreInformation storeInformation)
		{
			// On a read-only project the call does nothing; otherwise the link is removed and the
			// template link settings are stored at once.
			if (!_webProject.IsReadOnly)
			{
				_webProject.SettingsTemplateLink.RemoveTemplateLink(this);
				_webProject.SettingsTemplateLink.Store();
			}
		}

		public void CopyFrom(WebSettingsTemplateLink source, StoreInformation storeInformation)
		{
			WebSettingsTemplateLink src = source;
			// A null source leaves this link unchanged.
			if (src != null)
			{
				_symbolicName = src._symbolicName;
				_rawOutputBaseFolder = src._rawOutputBaseFolder;
				_rawTemplateFolder = src._rawTemplateFolder;
				_tag = src._tag;
				_isPrimary = src._isPrimary;
				_useSharedAssetFiles = src._useSharedAssetFiles;
				_templateProjectID = src._templateProjectID;
				// The project reference is copied too. Clone sets it back to the target project
				// afterwards.
				_webProject = src._webProject;

				// Cached folders are copied as they are, so they still point to paths resolved for
				// the source's project.
				_cacheForOutputMediaFolder = src._cacheForOutputMediaFolder;
				_cacheForOutputBaseFolder = src._cacheForOutputBaseFolder;
				_cacheForTemplateFolder = src._cacheForTemplateFolder;
				_cacheForOutputTemplateMediaFolder = src._cacheForOutputTemplateMediaFolder;
				_cacheForOutputTemplateMediaRelativeFolder = src._cacheForOutputTemplateMediaRelativeFolder;
				_cacheForOutputMediaRelativeFolder = src._cacheForOutputMediaRelativeFolder;
				_cacheForOutputMediaFilesFolder = src._cacheForOutputMediaFilesFolder;
				_cacheForOutputMediaImagesFolder = src._cacheForOutputMediaImagesFolder;
				_cacheForPreviewBaseFolder = src._cacheForPreviewBaseFolder;
				_cacheForPreviewMediaFolder = src._cacheForPreviewMediaFolder;
				_cacheForPreviewMediaImagesFolder = src._cacheForPreviewMediaImagesFolder;
				_cacheForPreviewMediaFilesFolder = src._cacheForPreviewMediaFilesFolder;
				_cacheForPreviewTemplateMediaFolder = src._cacheForPreviewTemplateMediaFolder;
				_cacheForTemplateProject = src._cacheForTemplateProject;
			}
		}

		public override String ToString()
		{
			// Reading TemplateFolder can create the folder as a side effect.
			return TemplateFolder.Name;
		}

		public TemplateProject GetTemplateProject()
		{
			// The lookup is repeated when nothing is cached or the cached project has no Settings.
			if (_cacheForTemplateProject == null || _cacheForTemplateProject.Settings == null)
			{
				_cacheForTemplateProject = _webProject.TemplateProjectsManager.GetTemplateProjectByFolder(TemplateFolder.FullName);
			}
			return _cacheForTemplateProject;
		}

		public ZlpDirectoryInfo GetOutputBaseFolder(StoreInformation storeInformation)
		{
			// The Output flag is checked first, so when both flags are set the output folder wins;
			// with neither flag set the method throws.
			if ((storeInformation.OutputFlavor & OutputFlavor.Output) != 0)
			{
				if (_cacheForOutputBaseFolder == null)
				{
					// Example: output base "C:\out" and raw folder "blog" give "C:\out\blog"; with
					// an empty raw folder the link uses the output base itself, after
					// CompletePaths.
					ZlpDirectoryInfo d = new ZlpDirectoryInfo(_webProject.CompletePaths(ZlpPathHelper.Combine(
						_webProject.SettingsOutput.GetOutputBaseFolder().FullName, RawOutputBaseFolder)));
					d.CheckCreate();
					_cacheForOutputBaseFolder = d;
				}
				return _cacheForOutputBaseFolder;
			}

			if ((storeInformation.OutputFlavor & OutputFlavor.Preview) != 0)
			{
				if (_cacheForPreviewBaseFolder == null)
				{
					ZlpDirectoryInfo d = new ZlpDirectoryInfo(_webProject.CompletePaths(ZlpPathHelper.Combine(
						_webProject.SettingsOutput.GetPreviewBaseFolder().FullName, RawOutputBaseFolder)));
					d.CheckCreate();
					_cacheForPreviewBaseFolder = d;
				}
				return _cacheForPreviewBaseFolder;
			}

			throw new ArgumentException();
		}

		public ZlpDirectoryInfo GetOutputMediaFolder(StoreInformation storeInformation)
		{
			if ((storeInformation.OutputFlavor & OutputFlavor.Output) != 0)
			{
				if (_cacheForOutputMediaFolder == null)
				{
					// The media folder starts from the project's output base, not from
					// GetOutputBaseFolder; the raw output folder enters only through the relative
					// part.
					string mediaFolder = _webProject.CompletePaths(_webProject.SettingsOutput.GetOutputBaseFolder().FullName);
					String p = ZlpPathHelper.Combine(mediaFolder, outputMediaRelativeFolder);
					ZlpDirectoryInfo d = new ZlpDirectoryInfo(p);
					d.CheckCreate();
					_cacheForOutputMediaFolder = d;
				}
				return _cacheForOutputMediaFolder;
			}

			if ((storeInformation.OutputFlavor & OutputFlavor.Preview) != 0)
			{
				if (_cacheForPreviewMediaFolder == null)
				{
					string mediaFolder = _webProject.CompletePaths(_webProject.SettingsOutput.GetPreviewBaseFolder().FullName);
					String p = ZlpPathHelper.Combine(mediaFolder, outputMediaRelativeFolder);
					ZlpDirectoryInfo d = new ZlpDirectoryInfo(p);
					d.CheckCreate();
					_cacheForPreviewMediaFolder = d;
				}
				return _cacheForPreviewMediaFolder;
			}

			throw new ArgumentException();
		}

		public ZlpDirectoryInfo GetOutputMediaImagesFolder(StoreInformation storeInformation)
		{
			if ((storeInformation.OutputFlavor & OutputFlavor.Output) != 0)
			{
				if (_cacheForOutputMediaImagesFolder == null)
				{
					// Built below the media folder of the same flavor, so that folder is resolved
					// and created first.
					ZlpDirectoryInfo d = new ZlpDirectoryInfo(ZlpPathHelper.Combine(
						GetOutputMediaFolder(storeInformation).FullName, "images"));
					d.CheckCreate();
					_cacheForOutputMediaImagesFolder = d;
				}
				return _cacheForOutputMediaImagesFolder;
			}

			if ((storeInformation.OutputFlavor & OutputFlavor.Preview) != 0)
			{
				if (_cacheForPreviewMediaImagesFolder == null)
				{
					ZlpDirectoryInfo d = new ZlpDirectoryInfo(ZlpPathHelper.Combine(
						GetOutputMediaFolder(storeInformation).FullName, "images"));
					d.CheckCreate();
					_cacheForPreviewMediaImagesFolder = d;
				}
				return _cacheForPreviewMediaImagesFolder;
			}

			throw new ArgumentException();
		}

		public ZlpDirectoryInfo GetOutputMediaFilesFolder(StoreInformation storeInformation)
		{
			if ((storeInformation.OutputFlavor & OutputFlavor.Output) != 0)
			{
				if (_cacheForOutputMediaFilesFolder == null)
				{
					// The files folder path is only built and cached here; unlike the other
					// folders it is not created.
					ZlpDirectoryInfo d = new ZlpDirectoryInfo(ZlpPathHelper.Combine(
						GetOutputMediaFolder(storeInformation).FullName, "files"));
					_cacheForOutputMediaFilesFolder = d;
				}
				return _cacheForOutputMediaFilesFolder;
			}

			if ((storeInformation.OutputFlavor & OutputFlavor.Preview) != 0)
			{
				if (_cacheForPreviewMediaFilesFolder == null)
				{
					ZlpDirectoryInfo d = new ZlpDirectoryInfo(ZlpPathHelper.Combine(
						GetOutputMediaFolder(storeInformation).FullName, "files"));
					_cacheForPreviewMediaFilesFolder = d;
				}
				return _cacheForPreviewMediaFilesFolder;
			}

			throw new ArgumentException();
		}

		public ZlpDirectoryInfo GetOutputTemplateMediaFolder(StoreInformation storeInformation)
		{
			// Same layout as the media folder, using the "_media" relative folder instead.
			if ((storeInformation.OutputFlavor & OutputFlavor.Output) != 0)
			{
				if (_cacheForOutputTemplateMediaFolder == null)
				{
					string mediaFolder = _webProject.CompletePaths(_webProject.SettingsOutput.GetOutputBaseFolder().FullName);
					String p = ZlpPathHelper.Combine(mediaFolder, outputTemplateMediaRelativeFolder);
					ZlpDirectoryInfo d = new ZlpDirectoryInfo(p);
					d.CheckCreate();
					_cacheForOutputTemplateMediaFolder = d;
				}
				return _cacheForOutputTemplateMediaFolder;
			}
			if ((storeInformation.OutputFlavor & OutputFlavor.Preview) != 0)
			{
				if (_cacheForPreviewTemplateMediaFolder == null)
				{
					string mediaFolder = _webProject.CompletePaths(_webProject.SettingsOutput.GetPreviewBaseFolder().FullName);
					String p = ZlpPathHelper.Combine(mediaFolder, outputTemplateMediaRelativeFolder);
					ZlpDirectoryInfo d = new ZlpDirectoryInfo(p);
					d.CheckCreate();
					_cacheForPreviewTemplateMediaFolder = d;
				}
				return _cacheForPreviewTemplateMediaFolder;
			}
			throw new ArgumentException();
		}

		public void ClearInMemoryCache()
		{
			// Resets every cached folder and the template project; the next getter call resolves
			// them again from the current settings.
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

		#region ICloneable Members

		public object Clone(WebProject webProject, StoreInformation storeInformation)
		{

			// The constructor subscribes the new link to the target project's settings events.
			WebSettingsTemplateLink res = new WebSettingsTemplateLink(webProject);
			res.CopyFrom(this, storeInformation);
			res._webProject = webProject;
			// CopyFrom brought over the source's cached paths, which were resolved for the source
			// project, so they are dropped before the clone is used.
			res.ClearInMemoryCache();
			return res;
		}

		#endregion
	}
}
