/*
 * Resolves every folder the application reads or writes, starting from the host's installation and
 * applications folders. Most properties first read an app-settings key, expand it through the
 * host, and use it only if that directory already exists. Otherwise they build a path under the
 * per-user base folder, sometimes falling back to the same path under the installation root, and
 * some create the folder on demand. Nothing is cached: each read re-reads configuration and
 * re-checks the disk, and derived folders recompute their parent. Subclasses supply
 * ApplicationTitle.
 */
using System;
using System.IO;
using System.Reflection;
using System.Configuration;

using NorvoFen.RuntimeBase.Code.App;
using NorvoFen.RuntimeBase.Code.Helpper;
using NorvoFen.RuntimeBase.Code.Sys;



using Ralvenor.EnterpriseLibrary.Common.IO;


namespace NorvoFen.RuntimeBusinessLogic.Code.FolderStorages
{
	#region Stuff

	/// <summary>
	/// Because every property recomputes its path, a changed setting or a newly created directory
	/// takes effect on the next read. Reading some properties can create directories as a side
	/// effect.
	/// </summary>
	internal abstract class FolderStorageImplementationBase
	{
		/// <summary>
		/// Set once in the constructor; its Host provides the installation root, the applications
		/// folder, the UI language code and parameter expansion.
		/// </summary>
		private readonly FolderStorageManager _owner;
		public FolderStorageImplementationBase(FolderStorageManager owner)
		{
			_owner = owner;
		}

		public FolderStorageManager Owner
		{
			get { return _owner; }
		}

		public virtual DirectoryInfo RootInstallationFolder
		{
			get { return Owner.Host.GetRootInstallationFolder(); }
		}

		/// <summary>
		/// The chosen base decides where settings, logs, backups and the per-user candidates for
		/// layouts, color schemes, stationary and projects are placed.
		/// </summary>
		public virtual DirectoryInfo CurrentUserStorageBaseFolderPath
		{
			get 
			{
				// A configured path that does not exist is skipped, not created, and resolution
				// falls through to the next rule.
				string alternativeCurrentUserStorageBaseFolderPath = Owner.Host.ExpandCommonUrlParameters(ConfigurationManager.AppSettings["alternativeCurrentUserStorageBaseFolderPath"]);
				if (!string.IsNullOrEmpty(alternativeCurrentUserStorageBaseFolderPath))
				{
					DirectoryInfo alternative = new DirectoryInfo(alternativeCurrentUserStorageBaseFolderPath);
					if (alternative.Exists)
					{
						return alternative;
					}
				}

				// Portable mode is checked before compatibility mode, so it wins when both apply;
				// its "User" folder sits under the installation root and is created if missing.
				if (ProducerCommandLineInfo.Current.IsPortable)
				{
					DirectoryInfo path = new DirectoryInfo(PathHelper.Combine(RootInstallationFolder.FullName, "User"));
					return ProducerFileHelper.CheckCreateFolder(path);
				}
				
				if (Owner.Host.IsWindowsVistaCompatibilityMode)
				{
					// The only place ApplicationTitle is used: the folder is named by it under the
					// user's Personal folder.
					DirectoryInfo path2 = new DirectoryInfo(PathHelper.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ApplicationTitle));
					return ProducerFileHelper.CheckCreateFolder(path2);
				}
				
				// In this case the base equals ClassicCurrentUserStorageBaseFolderPath, so both
				// candidate paths in the lookups below are the same directory.
				return RootInstallationFolder;
			}
		}

		/// <summary>
		/// Always the installation root, whatever the mode; it is the second candidate for folders
		/// that may exist there instead of under the per-user base.
		/// </summary>
		protected DirectoryInfo ClassicCurrentUserStorageBaseFolderPath
		{
			get { return RootInstallationFolder; }
		}

		public virtual DirectoryInfo LayoutsFolder
		{
			get 
			{
				string alternativeLayoutFolderPath = Owner.Host.ExpandCommonUrlParameters(ConfigurationManager.AppSettings["alternativeLayoutFolderPath"]);
				if (!string.IsNullOrEmpty(alternativeLayoutFolderPath))
				{
					DirectoryInfo alternative = new DirectoryInfo(alternativeLayoutFolderPath);
					if (alternative.Exists)
					{
						return alternative;
					}
				}

				// Example: with language code "deu" the candidates are <user base>\Layouts\deu,
				// then <installation root>\Layouts\deu; the first existing one wins.
				DirectoryInfo path = new DirectoryInfo(PathHelper.Combine(CurrentUserStorageBaseFolderPath.FullName, "Layouts", Owner.Host.UsedUILanguage3));
				if (path.Exists)
				{
					return path;
				}

				DirectoryInfo path2 = new DirectoryInfo(PathHelper.Combine(ClassicCurrentUserStorageBaseFolderPath.FullName, "Layouts", Owner.Host.UsedUILanguage3));
				if (path2.Exists)
				{
					return path2;
				}
				
				// When neither candidate exists, only the per-user path is created, never the one
				// under the installation root.
				return ProducerFileHelper.CheckCreateFolder(path);
			}
		}

		public virtual DirectoryInfo ColorSchemesFolder
		{
			get 
			{
				string alternativeColorSchemeFolderPath = Owner.Host.ExpandCommonUrlParameters(ConfigurationManager.AppSettings["alternativeColorSchemeFolderPath"]);
				if (!string.IsNullOrEmpty(alternativeColorSchemeFolderPath))
				{
					DirectoryInfo alternative = new DirectoryInfo(alternativeColorSchemeFolderPath);
					if (alternative.Exists)
					{
						return alternative;
					}
				}

				// Same two-candidate lookup and creation rule as LayoutsFolder, with
				// "ColorSchemes" as the subfolder.
				DirectoryInfo path = new DirectoryInfo(PathHelper.Combine(CurrentUserStorageBaseFolderPath.FullName, "ColorSchemes", Owner.Host.UsedUILanguage3));
				if (path.Exists)
				{
					return path;
				}

				DirectoryInfo path2 = new DirectoryInfo(PathHelper.Combine(ClassicCurrentUserStorageBaseFolderPath.FullName, "ColorSchemes", Owner.Host.UsedUILanguage3));
				if (path2.Exists)
				{
					return path2;
				}

				return ProducerFileHelper.CheckCreateFolder(path);
			}
		}

		public virtual DirectoryInfo StationaryFolder
		{
			get 
			{
				string alternativeStationaryFolderPath = Owner.Host.ExpandCommonUrlParameters(ConfigurationManager.AppSettings["alternativeStationaryFolderPath"]);
				if (!string.IsNullOrEmpty(alternativeStationaryFolderPath))
				{
					DirectoryInfo alternative = new DirectoryInfo(alternativeStationaryFolderPath);
					if (alternative.Exists)
					{
						return alternative;
					}
				}

				// Same two-candidate lookup as LayoutsFolder; the stationary subfolders below
				// depend on whichever path wins here.
				DirectoryInfo path = new DirectoryInfo(PathHelper.Combine(CurrentUserStorageBaseFolderPath.FullName, "Stationary", Owner.Host.UsedUILanguage3));
				if (path.Exists)
				{
					return path;
				}

				DirectoryInfo path2 = new DirectoryInfo(PathHelper.Combine(ClassicCurrentUserStorageBaseFolderPath.FullName, "Stationary", Owner.Host.UsedUILanguage3));
				if (path2.Exists)
				{
					return path2;
				}
				
				return ProducerFileHelper.CheckCreateFolder(path);
			}
		}

		public virtual DirectoryInfo MiscSettingsFolderPath
		{
			get 
			{
				string alternativeSettingsFolderPath = Owner.Host.ExpandCommonUrlParameters(ConfigurationManager.AppSettings["alternativeSettingsFolderPath"]);
				if (!string.IsNullOrEmpty(alternativeSettingsFolderPath))
				{
					DirectoryInfo alternative = new DirectoryInfo(alternativeSettingsFolderPath);
					if (alternative.Exists)
					{
						return alternative;
					}
				}

				// No fallback to the installation root: settings always live under the per-user
				// base and the folder is created if missing.
				DirectoryInfo path = new DirectoryInfo(PathHelper.Combine(CurrentUserStorageBaseFolderPath.FullName, "Settings"));
				return ProducerFileHelper.CheckCreateFolder(path);
			}
		}

		public virtual DirectoryInfo BackupFolder
		{
			get
			{
				string alternativeBackupFolderPath = Owner.Host.ExpandCommonUrlParameters(ConfigurationManager.AppSettings["alternativeBackupFolderPath"]);
				if (!string.IsNullOrEmpty(alternativeBackupFolderPath))
				{
					DirectoryInfo alternative = new DirectoryInfo(alternativeBackupFolderPath);
					if (alternative.Exists)
					{
						return alternative;
					}
				}

				// Like settings, backups have no classic fallback and the folder is created on
				// each read if needed.
				DirectoryInfo path = new DirectoryInfo(PathHelper.Combine(CurrentUserStorageBaseFolderPath.FullName, "Backup"));
				return ProducerFileHelper.CheckCreateFolder(path);
			}
		}

		public virtual DirectoryInfo ActiveObjectsFolder
		{
			get 
			{
				// Not created here, but reading StationaryFolder may itself create the stationary
				// language folder.
				DirectoryInfo path = new DirectoryInfo(PathHelper.Combine(StationaryFolder.FullName, "ActiveObjects"));
				return path;
			}
		}

		public virtual DirectoryInfo ApplicationResourcesFolder
		{
			get
			{
				string alternativeResourcesFolderPath = Owner.Host.ExpandCommonUrlParameters(ConfigurationManager.AppSettings["alternativeResourcesFolderPath"]);
				if (!string.IsNullOrEmpty(alternativeResourcesFolderPath))
				{
					DirectoryInfo alternative = new DirectoryInfo(alternativeResourcesFolderPath);
					if (alternative.Exists)
					{
						return alternative;
					}
				}
				
				// Built from ApplicationsFolder rather than the per-user base, and never created.
				DirectoryInfo path = new DirectoryInfo(PathHelper.Combine(ApplicationsFolder.FullName, "Resources"));
				return path;
			}
		}

		public virtual DirectoryInfo ApplicationsFolder
		{
			get { return Owner.Host.GetApplicationsFolder(); }
		}

        public virtual DirectoryInfo PackagingFolder
        {
            get
            {
                // Packaging, like Documentation below, is fixed under the installation root with
                // no configured alternative and no creation.
                DirectoryInfo path = new DirectoryInfo(PathHelper.Combine(RootInstallationFolder.FullName, "Packaging"));
                return path;
            }
        }

		public virtual DirectoryInfo ApplicationPlugInsFolder
		{
			get 
			{
				string alternativeFolderPath = Owner.Host.ExpandCommonUrlParameters(ConfigurationManager.AppSettings["alternativePlugInsFolderPath"]);
				if (!string.IsNullOrEmpty(alternativeFolderPath))
				{
					DirectoryInfo alternative = new DirectoryInfo(alternativeFolderPath);
					if (alternative.Exists)
					{
						return alternative;
					}
				}
				
				// The plug-ins fallback is not created; callers get a path that may not exist.
				DirectoryInfo path = new DirectoryInfo(PathHelper.Combine(ApplicationsFolder.FullName, "PlugIns"));
				return path;
			}
		}

		public virtual DirectoryInfo ProjectsFolder
		{
			get
			{
				// No configured alternative and no creation; when neither candidate exists, the
				// missing per-user path is returned.
				DirectoryInfo path = new DirectoryInfo(PathHelper.Combine(CurrentUserStorageBaseFolderPath.FullName, "Projects"));
				if (path.Exists)
				{
					return path;
				}

				DirectoryInfo path2 = new DirectoryInfo(PathHelper.Combine(ClassicCurrentUserStorageBaseFolderPath.FullName, "Projects"));
				if (path2.Exists)
				{
					return path2;
				}

				return path;
			}
		}


        public virtual DirectoryInfo LanguageDependentApplicationResourcesFolder
        {
            get
            {
                // Follows the resources folder, so the configured alternative resources folder
                // also relocates this language subfolder.
                DirectoryInfo path = new DirectoryInfo(PathHelper.Combine(ApplicationResourcesFolder.FullName, Owner.Host.UsedUILanguage3));
                return path;
            }
        }

        public virtual DirectoryInfo DocumentationFolder
        {
            get
            {
                DirectoryInfo path = new DirectoryInfo(PathHelper.Combine(RootInstallationFolder.FullName, "Documentation"));
                return path;
            }
        }

        public virtual DirectoryInfo StationaryNewFolder
        {
            get
            {
                // Like the other stationary subfolders, this path is returned without being
                // checked or created.
                DirectoryInfo path = new DirectoryInfo(PathHelper.Combine(StationaryFolder.FullName, "New"));
                return path;
            }
        }

        public virtual DirectoryInfo StationaryReceiveProjectFolder
        {
            get
            {
                DirectoryInfo path = new DirectoryInfo(PathHelper.Combine(StationaryFolder.FullName, "ReceiveProject"));
                return path;
            }
        }

        public virtual DirectoryInfo StationaryFirstStartFolder
        {
            get
            {
                DirectoryInfo path = new DirectoryInfo(PathHelper.Combine(StationaryFolder.FullName, "FirstStart"));
                return path;
            }
        }

        public virtual DirectoryInfo LogFilesFolder
        {
            get
            {
                // Log files always go under the per-user base, and the folder is created if
                // missing.
                DirectoryInfo path = new DirectoryInfo(PathHelper.Combine(CurrentUserStorageBaseFolderPath.FullName, "LogFiles"));
                return ProducerFileHelper.CheckCreateFolder(path);
            }
        }

        public FileInfo ExternalConfigurationFilePath
        {
            get
            {
                // The key has no "alternative" prefix, and a configured path is returned as is,
                // with no existence check, unlike the folder properties.
                string alternativeExternalConfigPath = Owner.Host.ExpandCommonUrlParameters(ConfigurationManager.AppSettings["externalConfigurationFilePath"]);
                if (!string.IsNullOrEmpty(alternativeExternalConfigPath))
                {
                    return new FileInfo(alternativeExternalConfigPath);
                }

                Assembly assembly = Assembly.GetEntryAssembly();
                // Assembly.GetEntryAssembly returns null when the process was not started from a
                // managed executable, so the caller then gets null.
                if (assembly == null)
                {
                    return null;
                }

                string assemblyPath = assembly.Location;
                // Example: an entry assembly App.exe yields App.settings.config in the settings
                // folder. Reading MiscSettingsFolderPath here may create that folder.
                string externalConfigPath = PathHelper.Combine(MiscSettingsFolderPath.FullName, Path.GetFileNameWithoutExtension(assemblyPath) + ".settings.config");
                return new FileInfo(externalConfigPath);
            }
        }
                
        /// <summary>
        /// The base class always answers true.
        /// </summary>
        public virtual bool PerformFirstStartOperations
        {
            get
            {
                return true;
            }
        }

        #region virtual

        /// <summary>
        /// Used only for the per-user folder name in compatibility mode.
        /// </summary>
        protected abstract string ApplicationTitle
        {
            get;

        }

        #endregion
	}

	#endregion
}
