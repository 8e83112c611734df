/*
 * Represents one theme folder and its lazily created configuration. The path to theme.xml is fixed
 * when the theme is constructed. Themes sort by configured theme name, and Clone produces an
 * independent copy whose configuration is bound to the new theme.
 */
using System;
using System.IO;
using Ralvenor.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.AppHost;

namespace NorvoFen.RuntimeBusinessLogic.Template.Themes
{
	/// <summary>
	/// Holds infos about a single theme.
	/// </summary>
	public sealed class Theme : IComparable, IComparable<Theme>
	{
		private readonly DirectoryInfo _baseFolderPath;
		private ThemeConfiguration _configuration;
		private string _xmlFilePath;
		private readonly IRuntimeBusinessLogicHost _host;

		public Theme(IRuntimeBusinessLogicHost host, DirectoryInfo baseFolderPath)
		{
			_host = host;
			_baseFolderPath = baseFolderPath;
			// The theme.xml path is set only if the folder exists at construction time. A folder
			// created later keeps the path null for this instance.
			if (_baseFolderPath == null || !_baseFolderPath.Exists)
			{
				_xmlFilePath = null;
			}
			else
			{
				_xmlFilePath = PathHelper.Combine(_baseFolderPath.FullName, "theme.xml");
			}
		}

		public string FolderName
		{
			get
			{
				DirectoryInfo f = BaseFolderPath;
				if (f == null)
				{
					return null;
				}
				return BaseFolderPath.Name;
			}
		}

		public ThemeConfiguration Configuration
		{
			get
			{
				if (_configuration == null)
				{
					// The configuration is created on first access and receives this theme as its
					// owner.
					_configuration = new ThemeConfiguration(this);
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

		int IComparable.CompareTo(object obj)
		{
			return ((IComparable<Theme>)this).CompareTo((Theme)obj);
		}

		int IComparable<Theme>.CompareTo(Theme other)
		{
			int val = 0;
			// Ordering uses the string CompareTo of the configuration's ThemeName, which builds
			// both configurations if they do not exist yet.
			val = Configuration.ThemeName.CompareTo(other.Configuration.ThemeName);
			return val;
		}

		public Theme Clone()
		{
			Theme theme = new Theme(_host, _baseFolderPath);
			theme.CopyFrom(this);
			return theme;
		}

		/// <summary>
		/// Reading source.Configuration creates the source's configuration if needed. Cloning it
		/// with this theme makes the copy belong to the clone and not to the source.
		/// </summary>
		private void CopyFrom(Theme source)
		{
			_xmlFilePath = source._xmlFilePath;
			_configuration = source.Configuration.Clone(this);
		}
	}
}
