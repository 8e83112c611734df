/*
 * Represents a layout stored as a folder: its configuration, user item definitions, stock images
 * and files under _media, and a Jet database file whose connection string and querier are created
 * lazily and cached. Clone and Delete change the layouts on disk and clear the LayoutManager cache
 * afterwards. CopyFolderContent is the recursive copy used here and by ColorScheme.Clone.
 * AllUsedColors gathers the colors of color-selection items from user values or defaults, sorted
 * by ColorSortingComparison, and ColorSchemeOfAllUsedColors wraps them in an unsaved color scheme.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Ralvenor.EnterpriseLibrary;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.Collections;
using Ralvenor.EnterpriseLibrary.Common.IO;
using Ralvenor.EnterpriseLibrary.Data;
using Ralvenor.EnterpriseLibrary.Data.Base;
using Ralvenor.EnterpriseLibrary.Data.Common;
using Ralvenor.EnterpriseLibrary.Data.OleDB;
using Ralvenor.EnterpriseLibrary.Tools;
using Ralvenor.EnterpriseLibrary.Windows;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Template.ColorSchemes;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.Layouts
{
	public class Layout
	{
		#region [ Fields ]

		private readonly DirectoryInfo _baseFolderPath;
		private LayoutConfiguration _configuration;
		private readonly LayoutUserItemDefinitionCollection _userItemDefinitions;
		private FileInfo _databaseFilePath;
		/// <summary>
		/// Filled on first use; only the DatabaseFilePath setter resets the connection string and
		/// querier caches, and the stock lists are never reset, so files added to the media folders
		/// later are not seen by this instance.
		/// </summary>
		private SmartConnectionString _cacheFor_ConnectionString;
		private List<LayoutStockImage> _cacheFor_StockImages;
		private List<LayoutStockFile> _cacheFor_StockFiles;
		private IAdoNetQuerier _dataQuerier;

		#endregion

		#region [ Constructors ]

		public Layout(DirectoryInfo baseFolderPath)
		{
			_baseFolderPath = baseFolderPath;

			// Assigning through the property rather than the field also clears the connection
			// string and querier caches; the database always sits at the fixed file name inside
			// the layout folder.
			this.DatabaseFilePath
				= new FileInfo(PathHelper.Combine(_baseFolderPath.FullName, TemplateProjectSettings.FixDatabaseFileName));

			_userItemDefinitions = new LayoutUserItemDefinitionCollection(this);
		}

		#endregion

		#region [ Methods ]

		public void Delete()
		{
			// The contents are deleted first, then the folder itself is removed recursively.
			SafeFileOperations.SafeDeleteDirectoryContents(BaseFolderPath.FullName);
			BaseFolderPath.Delete(true);

			Host.Current.LayoutManager.ClearCache();
		}

		public Layout Clone(string newName, string newCategory, string newDescription, bool toGlobalLayoutsFolder)
		{
			// Local clones go to the first entry of LayoutsFolders, global ones to
			// GlobalLayoutsFolder.
			DirectoryInfo layoutBaseFolder = toGlobalLayoutsFolder
				? Host.Current.GlobalLayoutsFolder
				: Host.Current.LayoutsFolders[0];

			// The folder name comes from the new layout name made unique within the target folder.
			DirectoryInfo newLayoutBaseFolder = new DirectoryInfo(
				PathHelper.Combine(layoutBaseFolder.FullName, makeUniqueLayoutFolderName(layoutBaseFolder, newName)));

			CopyFolderContent(this.BaseFolderPath, newLayoutBaseFolder);
			Layout newLayout = new Layout(newLayoutBaseFolder);

			// The copied configuration still carries the source ID and protection flag, so a new
			// ID is generated and the clone is always unprotected before it is stored.
			newLayout.Configuration.GenerateNewID();
			newLayout.Configuration.LayoutName = newName;
			newLayout.Configuration.LayoutCategory = newCategory;
			newLayout.Configuration.LayoutDescription = newDescription;
			newLayout.Configuration.IsProtected = false;
			newLayout.Configuration.Store();

			Host.Current.LayoutManager.ClearCache();

			return newLayout;
		}

		public LayoutStockImage GetStockImageByRelativeFilePath(string relativeFilePath)
		{
			// Linear search with a case-insensitive comparison of relative paths; the first match
			// wins and null means no match, so "Logo.PNG" finds an image recorded as "logo.png".
			foreach (LayoutStockImage stockImage in this.StockImages)
			{
				if (String.Compare(stockImage.RelativeFilePath, relativeFilePath, true) == 0)
				{
					return stockImage;
				}
			}

			return null;
		}

		public LayoutStockFile GetStockFileByRelativeFilePath(string relativeFilePath)
		{
			foreach (LayoutStockFile stockFile in this.StockFiles)
			{
				if (String.Compare(stockFile.RelativeFilePath, relativeFilePath, true) == 0)
				{
					return stockFile;
				}
			}

			return null;
		}

		#endregion

		#region [ CopyFolderContent ]

		internal static void CopyFolderContent(DirectoryInfo sourceFolderPath, DirectoryInfo destinationFolderPath)
		{
			// The destination goes through CheckCreateFolder even when the source is null, missing
			// or hidden, in which case nothing is copied.
			ProducerFileHelper.CheckCreateFolder(destinationFolderPath);

			if (sourceFolderPath != null &&
				sourceFolderPath.Exists &&
				(sourceFolderPath.Attributes & FileAttributes.Hidden) == 0)
			{
				FileInfo[] files = sourceFolderPath.GetFiles();
				foreach (FileInfo file in files)
				{
					// Hidden files and hidden subfolders are skipped at every depth.
					if ((file.Attributes & FileAttributes.Hidden) == 0)
					{
						// FileInfo.CopyTo without overwrite throws IOException if the target
						// exists, so copying into a folder that already holds a same-named file
						// fails.
						file.CopyTo(PathHelper.Combine(destinationFolderPath.FullName, file.Name));
					}
				}

				DirectoryInfo[] directories = sourceFolderPath.GetDirectories();
				foreach (DirectoryInfo directory in directories)
				{
					if ((directory.Attributes & FileAttributes.Hidden) == 0)
					{
						DirectoryInfo newDestinationFolderPath = new DirectoryInfo(PathHelper.Combine(destinationFolderPath.FullName, directory.Name));
						CopyFolderContent(directory, newDestinationFolderPath);
					}
				}
			}
		}

		#endregion

		#region [ Properties ]

		public LayoutConfiguration Configuration
		{
			get
			{
				// Created on first access and kept for the life of this instance.
				if (_configuration == null)
				{
					_configuration = new LayoutConfiguration(this);
				}
				return _configuration;
			}
		}

		public DirectoryInfo BaseFolderPath
		{
			get
			{
				return _baseFolderPath;
			}
		}

		public DirectoryInfo MetaFolderPath
		{
			get
			{
				return new DirectoryInfo(PathHelper.Combine(this.BaseFolderPath.FullName, "meta"));
			}
		}

		public DirectoryInfo TemplatesFolderPath
		{
			get
			{
				return new DirectoryInfo(PathHelper.Combine(this.BaseFolderPath.FullName, "templates"));
			}
		}

		public DirectoryInfo PreviewOutputRootFolderPath
		{
			get
			{
				return new DirectoryInfo(PathHelper.Combine(this.BaseFolderPath.FullName, "preview"));
			}
		}

		public DirectoryInfo StockImagesFolderPath
		{
			get
			{
				DirectoryInfo stockImagesFolderPath = new DirectoryInfo(PathHelper.Combine(this.BaseFolderPath.FullName, @"_media\stock-images"));
				return ProducerFileHelper.CheckCreateFolder(stockImagesFolderPath);
			}
		}

		public DirectoryInfo StockFilesFolderPath
		{
			get
			{
				DirectoryInfo stockImagesFolderPath = new DirectoryInfo(PathHelper.Combine(this.BaseFolderPath.FullName, @"_media\stock-files"));
				return ProducerFileHelper.CheckCreateFolder(stockImagesFolderPath);
			}
		}

		public LayoutStockImage[] StockImages
		{
			get
			{
				// Built once from the folder's top-level files; each call returns a new array, so
				// callers cannot change the cached list.
				if (_cacheFor_StockImages == null)
				{
					_cacheFor_StockImages = new List<LayoutStockImage>();

					FileInfo[] files = this.StockImagesFolderPath.GetFiles();
					foreach (FileInfo file in files)
					{
						_cacheFor_StockImages.Add(new LayoutStockImage(file));
					}
				}

				return _cacheFor_StockImages.ToArray();
			}
		}

		public LayoutStockFile[] StockFiles
		{
			get
			{
				if (_cacheFor_StockFiles == null)
				{
					_cacheFor_StockFiles = new List<LayoutStockFile>();

					FileInfo[] files = this.StockFilesFolderPath.GetFiles();
					foreach (FileInfo file in files)
					{
						_cacheFor_StockFiles.Add(new LayoutStockFile(file));
					}
				}

				return _cacheFor_StockFiles.ToArray();
			}
		}

		public FileInfo DatabaseFilePath
		{
			get
			{
				return _databaseFilePath;
			}
			private set
			{
				_databaseFilePath = value;
				_cacheFor_ConnectionString = null;
				_dataQuerier = null;
			}
		}

		public SmartConnectionString ConnectionString
		{
			get
			{
				// A Jet OLE DB connection string for the database file, built once until
				// DatabaseFilePath changes.
				if (_cacheFor_ConnectionString == null)
				{
					_cacheFor_ConnectionString = AdoNetOleDBQuerier.GetJetFilePathConnectionString(_databaseFilePath);
				}

				return _cacheFor_ConnectionString;
			}
		}

		public IAdoNetQuerier DataQuerier
		{
			get
			{
				if (_dataQuerier == null)
				{
					// The querier type is chosen from the connection string, initialised with the
					// host cache manager and then given the connection string.
					SmartConnectionString connectionString = this.ConnectionString;
					ConnectionStringInfo connectionStringInfo = new ConnectionStringInfo(connectionString);
					_dataQuerier = connectionStringInfo.CreateQuerierInstance();
					_dataQuerier.Initialize(Host.Current.CacheManager);
					_dataQuerier.ConnectionString = this.ConnectionString;
				}

				return _dataQuerier;
			}
		}

		public LayoutUserItemDefinitionCollection UserItemDefinitions
		{
			get
			{
				return _userItemDefinitions;
			}
		}

		public Color[] AllUsedColors
		{
			get
			{
				LayoutConfigurationItem[] items = this.Configuration.AllItems;

				Set<Color> allColors = new Set<Color>();
				foreach (LayoutConfigurationItem item in items)
				{
					// Only items whose editor type name matches the color-selection editor,
					// ignoring case, contribute.
					if (item.EditorTypeName.ToLowerInvariant() == "ralvenor.colorselection")
					{
						LayoutUserItemDefinition definition = this.UserItemDefinitions[item];
						string htmlColor = definition.Value as string;
						// The user's value wins; the item default is used only when the user value
						// is null or empty, and items with neither are skipped.
						if (String.IsNullOrEmpty(htmlColor))
						{
							htmlColor = item.DefaultValue as string;
						}
						if (!String.IsNullOrEmpty(htmlColor))
						{
							Color? color = Tools.ImageHelper.ConvertHtmlColorToColor(htmlColor);
							// A string that cannot be converted adds Color.Empty, so the result
							// can hold an empty color.
							allColors.Add(color.HasValue ? color.Value : Color.Empty);
						}
					}
				}

				allColors.Sort(ColorSortingComparison);

				return allColors.ToArray();
			}
		}

		public ColorScheme ColorSchemeOfAllUsedColors
		{
			get
			{
				// With no folder the constructor loads nothing, so this protected scheme exists
				// only in memory unless something calls Store on it.
				ColorScheme scheme = new ColorScheme(null)
					{
						Name = String.Format(Resources.SR_Layout_ColorSchemeOfAllUsedColors_LayoutName, this.Configuration.LayoutName),
						CategoryName = Resources.SR_Layout_ColorSchemeOfAllUsedColors_LayoutColorSchemes,
						IsProtected = true
					};

				Color[] allColors = this.AllUsedColors;
				foreach (Color color in allColors)
				{
					ColorSchemeColor schemeColor = new ColorSchemeColor(scheme)
						{
							Color = color
						};
					scheme.Colors.Add(schemeColor);
				}

				return scheme;
			}
		}

		public string FolderName
		{
			get
			{
				if (this.BaseFolderPath == null)
				{
					return null;
				}
				else
				{
					return this.BaseFolderPath.Name;
				}
			}
		}

		#endregion

		#region [ Private / Helpers ]

		private static string makeUniqueLayoutFolderName(FileSystemInfo layoutBaseFolder, string newName)
		{
			// The name is cleaned by MakeValidFileName, with a space passed as an extra character,
			// then made unique in the folder; the helper yields a full path, so a trailing
			// backslash is trimmed and only the last segment is returned.
			string fullUniqueLayoutFolderPath = ProducerFileHelper.GetUniqueFolderNameInFolder(layoutBaseFolder.FullName, ProducerStringHelper.MakeValidFileName(newName, new[] { ' ' }));
			string uniqueLayoutFolderName = PathHelper.GetNameWithExtension(fullUniqueLayoutFolderPath.TrimEnd('\\'));
			return uniqueLayoutFolderName;
		}

		#endregion

		/// <summary>
		/// Orders ascending by alpha, then hue, saturation and brightness: opaque red (hue 0)
		/// against opaque blue (hue 240) gives -1; colors equal in all four but not Equal, such as
		/// a named color and its plain ARGB twin, compare as 0.
		/// </summary>
		public static int ColorSortingComparison(Color color1, Color color2)
		{
			if (color1.Equals(color2))
			{
				return 0;
			}

			if (color1.A < color2.A) return -1;
			if (color1.A > color2.A) return 1;

			if (color1.GetHue() < color2.GetHue()) return -1;
			if (color1.GetHue() > color2.GetHue()) return 1;

			if (color1.GetSaturation() < color2.GetSaturation()) return -1;
			if (color1.GetSaturation() > color2.GetSaturation()) return 1;

			if (color1.GetBrightness() < color2.GetBrightness()) return -1;
			if (color1.GetBrightness() > color2.GetBrightness()) return 1;

			return 0;
		}

		public void ApplyChangesToUserItemDefinitions()
		{
			LayoutConfigurationItem[] allItems = this.Configuration.AllItems;
			foreach (LayoutConfigurationItem item in allItems)
			{
				LayoutUserItemDefinition userItemDefinition = this.UserItemDefinitions[item];
			}

			// Persists the user item definitions through the collection's Store.
			this.UserItemDefinitions.Store();
		}
	}
}
