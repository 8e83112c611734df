using System;
using System.Drawing;
using System.Xml;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Snapshots;
using Ralvenor.VoyagerLibrary.Common;
using System.Linq;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.HeaderInformation
{
	/// <summary>
	/// Represents a layout in version V12.
	/// </summary>
	public class LayoutHeaderInformation : ILayout, IComparable, IComparable<LayoutHeaderInformation>
	{
		#region Fields

		private int _featurePriority;
		private bool _isProtected;

		private string metaFolderPath
		{
			get { return ZlpPathHelper.Combine(FolderPath, "meta"); }
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the minimum license.
		/// </summary>
		/// <value>The minimum license.</value>
		public MinimumLayoutLicense MinLic { get; private set; }

		/// <summary>
		/// Gets the XML file path.
		/// </summary>
		/// <value>The XML file path.</value>
		public string XmlFilePath
		{
			get
			{
				return ZlpPathHelper.Combine(FolderPath, TemplateProjectSettings.GetFixConfigurationFileName(new ZlpDirectoryInfo(FolderPath)));
			}
		}

        public string AlternativeFolderName { get; set; }

		public string FolderNameIntelligent
		{
			get
			{
				// The alternative name wins only when it is non-empty; otherwise the folder's own
				// name is used.
				if (!string.IsNullOrEmpty(AlternativeFolderName))
				{
					return AlternativeFolderName;
				}

				return FolderName;
			}
		}

		/// <summary>
		/// Gets the folder path.
		/// </summary>
		/// <value>The folder path.</value>
		public string FolderPath { get; private set; }

		/// <summary>
		/// Gets the name of the folder.
		/// </summary>
		/// <value>The name of the folder.</value>
		public string FolderName
		{
			get
			{
				// The parent of "<FolderPath>\meta" is the layout folder itself. For example,
				// "C:\t\Blue" gives "Blue".
				ZlpDirectoryInfo parent = new ZlpDirectoryInfo(metaFolderPath).Parent;

				if (parent == null)
				{
					return null;
				}

				return parent.Name;
			}
		}

		/// <summary>
		/// Gets the unique identifier.
		/// </summary>
		/// <value>The unique.</value>
		public string Unique { get; private set; }

		private Version _version = new Version();

		/// <summary>
		/// Gets the version.
		/// </summary>
		/// <value>The version.</value>
		public Version Version
		{
			get { return this._version; }
			private set { this._version = value; }
		}

		/// <summary>
		/// Gets a value indicating whether [was downloaded].
		/// </summary>
		/// <value><c>true</c> if [was downloaded]; otherwise, <c>false</c>.</value>
		public bool WasDownloaded { get; private set; }

		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; private set; }

		/// <summary>
		/// Gets the GUI color.
		/// </summary>
		/// <value>The GUI color.</value>
		public Color GuiColor { get; private set; }

		/// <summary>
		/// Gets the base folder path.
		/// </summary>
		/// <value>The base folder path.</value>
		public string BaseFolderPath
		{
			get
			{
				return FolderPath;
			}
		}

		/// <summary>
		/// Gets the variants folder path.
		/// </summary>
		/// <value>The variants folder path.</value>
		public ZlpDirectoryInfo VariantsFolderPath
		{
			get { return new ZlpDirectoryInfo(System.IO.Path.Combine(FolderPath, "variants")); }
		}

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description { get; private set; }

		/// <summary>
		/// Gets the url.
		/// </summary>
		/// <value>The url.</value>
		public string Url { get; private set; }

		/// <summary>
		/// Gets the category.
		/// </summary>
		/// <value>The category.</value>
		public string Category { get; private set; }

		internal static string ConfigurationFileName
		{
			get { return "configuration.xml"; }
		}

		internal static string PreviewSmallImageFileName
		{
			get { return "preview-image.png"; }
		}

		internal static string PreviewLargeImageFileName
		{
			get { return "preview-large-image.png"; }
		}

		/// <summary>
		/// Gets the file path of the projects configuration.
		/// </summary>
		/// <value>The configuration file path.</value>
		public string ConfigurationFilePath
		{
			get { return ZlpPathHelper.Combine(metaFolderPath, ConfigurationFileName); }
		}

		/// <summary>
		/// Gets the preview small image file path.
		/// </summary>
		/// <value>The preview small image file path.</value>
		public string PreviewSmallImageFilePath
		{
			get { return ZlpPathHelper.Combine(metaFolderPath, PreviewSmallImageFileName); }
		}

		/// <summary>
		/// Gets the preview large image file path.
		/// </summary>
		/// <value>The preview large image file path.</value>
		public string PreviewLargeImageFilePath
		{
			get { return ZlpPathHelper.Combine(metaFolderPath, PreviewLargeImageFileName); }
		}

		#endregion

		#region IComparable Members

		public int CompareTo(object obj)
		{
			// Any argument that is not a LayoutHeaderInformation makes this cast throw.
			return CompareTo((LayoutHeaderInformation)obj);
		}

		#endregion

		#region IComparable<LayoutHeaderInformation> Members

		public int CompareTo(LayoutHeaderInformation other)
		{
			// Higher feature priority sorts first: the int comparison is negated, so priorities 5
			// and 2 give -1. Equal priorities fall back to an ordinal, case-sensitive name order.
			// A null other throws.
			int ret = -this._featurePriority.CompareTo(other._featurePriority);

			if (ret != 0)
			{
				return ret;
			}

			return string.CompareOrdinal(Name, other.Name);
		}

		#endregion

		#region ILayout Members

		bool ILayout.IsProtected
		{
			get { return _isProtected; }
		}

		int ILayout.FeaturePriority
		{
			get { return _featurePriority; }
		}

		string ILayout.LayoutName
		{
			get { return Name; }
		}

		string ILayout.LayoutFolderName
		{
			get { return FolderName; }
		}

		string ILayout.ID
		{
			get { return Unique; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Converts the specified layout.
		/// </summary>
		/// <param name="layout">The layout.</param>
		/// <returns>LayoutHeaderInformation.</returns>
		public static LayoutHeaderInformation Convert(Layout layout)
		{
			LayoutHeaderInformation ret = new LayoutHeaderInformation();
			// The header is read again from the layout's folder on disk, not copied from the
			// layout object.
			ret.LoadFromFolder(layout.BaseFolderPath.FullName);

			return ret;
		}

		/// <summary>
		/// Loads from folder path.
		/// </summary>
		/// <param name="folderPath">The folder path.</param>
		public void LoadFromFolder(string folderPath)
		{
			// FolderPath must be set first, because ConfigurationFilePath is derived from it.
			FolderPath = folderPath;

			XmlDocument doc = XmlHelper.LoadXmlDocumentFromFile(ConfigurationFilePath);
			doLoad(doc);
		}

		private void doLoad(XmlNode doc)
		{
			// Without a /layout root every property keeps its previous or default value.
			XmlNode firstNode = doc.SelectSingleNode("/layout");

			if (firstNode != null)
			{
				string val;

				if (firstNode.Attributes != null)
				{
					XmlHelper.ReadAttribute(out val, firstNode.Attributes["id"]);
					Unique = val;
					XmlHelper.ReadAttribute(out val, firstNode.Attributes["version"]);
					// A missing version gives 0.0. Text that is not a valid version makes the
					// Version constructor throw.
					Version = string.IsNullOrEmpty(val) ? new Version() : new Version(val);
					XmlHelper.ReadAttribute(out val, firstNode.Attributes["wasDownloaded"]);
					WasDownloaded = ConvertHelper.ToBoolean(val);
					XmlHelper.ReadAttribute(out val, firstNode.Attributes["minLic"]);
					// An unrecognised minLic value throws, so the whole load fails.
					MinLic = GetMinLic(val);
					XmlHelper.ReadAttribute(out _featurePriority, firstNode.Attributes["featurePriority"]);
					XmlHelper.ReadAttribute(out _isProtected, firstNode.Attributes["isProtected"]);
					XmlHelper.ReadAttribute(out val, firstNode.Attributes["name"]);
					Name = val;
					XmlHelper.ReadAttribute(out val, firstNode.Attributes["guiColor"]);

					{
						// Color.FromArgb with three components always yields an opaque colour
						// (alpha 255).
						RgbColor color = ColorTools.ToColor(val);

						// Convert rgb tuple to color, make it color.empty if nothing
						GuiColor = color == null ? Color.Empty : Color.FromArgb((int)color.R, (int)color.G, (int)color.B);
					}

					XmlHelper.ReadAttribute(out val, firstNode.Attributes["category"]);
					Category = val;

					XmlHelper.ReadAttribute(out val, firstNode.Attributes["url"]);
					Url = val;
				}

				XmlNode node = firstNode.SelectSingleNode("description");

				// Description is left unchanged when the element is absent. Reusing an instance
				// for a second load can therefore keep the old text.
				if (node != null)
				{
					Description = node.InnerText;
				}
			}
		}

		internal static MinimumLayoutLicense GetMinLic(string s)
		{
			// A missing or whitespace-only value means no licence is required.
			if (string.IsNullOrEmpty(s) || s.Trim().Length <= 0)
			{
				return MinimumLayoutLicense.Level0;
			}

			// Matching ignores case and surrounding whitespace. For example, " X " maps to Level1.
			// Any value not listed falls through to the exception below.
			s = s.Trim().ToLowerInvariant();
            switch (s)
			{
				case "x":
				case "1":

					return MinimumLayoutLicense.Level1;

				case "b":
				case "2":

					return MinimumLayoutLicense.Level2;
			}

			throw new Exception(string.Format("Unknown license '{0}'.", s));
		}

		/// <summary>
		/// Gets the min lic.
		/// </summary>
		/// <param name="minLic">The min lic.</param>
		/// <returns>System.String.</returns>
		public static string GetMinLic(MinimumLayoutLicense minLic)
		{
			// This writes only "1" or "2", which the string overload reads back unchanged. Level0
			// becomes an empty string, which reads back as Level0.
			switch (minLic)
			{
				case MinimumLayoutLicense.Level0:
					return string.Empty;

				case MinimumLayoutLicense.Level1:
					return "1";

				case MinimumLayoutLicense.Level2:
					return "2";

				default:
					throw new ArgumentOutOfRangeException("minLic");
			}
		}

		/// <summary>
		/// Gets all variants from the variants folder.
		/// </summary>
		/// <returns>The sorted variant snapshots.</returns>
		public LayoutSnapshotCollection GetAllVariants()
		{
			LayoutSnapshotCollection ret = new LayoutSnapshotCollection();

			ZlpDirectoryInfo variantsFolder = VariantsFolderPath;
			// A missing variants folder yields an empty collection instead of an error.
			if (variantsFolder.Exists)
			{
				// Only .xml files directly inside the variants folder are listed.
				ZlpFileInfo[] files = variantsFolder.GetFiles("*.xml");
				ret.AddRange(files.Select(file => new LayoutSnapshot(file)));
			}

			ret.Sort((x, y) => x.CompareTo(y));

			return ret;
		}

		#endregion
	}
}
