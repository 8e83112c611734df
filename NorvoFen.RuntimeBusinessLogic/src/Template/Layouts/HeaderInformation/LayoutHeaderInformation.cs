/*
 * Reads a layout's header metadata from the file meta/configuration.xml inside a layout folder and
 * exposes it through ILayout. LoadFromFolder stores FolderPath first, because every derived path
 * (meta folder, configuration file, preview images, variants folder) is rebuilt from it on each
 * access. doLoad then reads the attributes of the /layout root and its description child.
 * Instances sort by descending feature priority, then by ordinal name. The two GetMinLic overloads
 * convert licence codes in both directions, and GetAllVariants builds a sorted snapshot collection
 * from the variants folder.
 */
using System;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Snapshots;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.HeaderInformation
{
    public class LayoutHeaderInformation : ILayout, IComparable, IComparable<LayoutHeaderInformation>
    {
        #region properties

        /// <summary>
        /// Rebuilt from FolderPath on every read, so it follows whatever folder was last loaded.
        /// </summary>
        private string metaFolderPath
        {
            get
            {
                return ZetaLongPaths.ZlpPathHelper.Combine(FolderPath, "meta");
            }
        }

        public MinimumLayoutLicense MinLic { get; private set; }

        public string XmlFilePath
        {
            get
            {
                // Asks TemplateProjectSettings for a file name for this directory and joins it to
                // FolderPath itself. This is a different file from ConfigurationFilePath, which
                // sits under meta and is the one LoadFromFolder parses.
                return ZetaLongPaths.ZlpPathHelper.Combine(FolderPath, NorvoFen.RuntimeBusinessLogic.Template.Core.Entities.TemplateProjectSettings.GetFixConfigurationFileName(
                        new ZetaLongPaths.ZlpDirectoryInfo(FolderPath)));
            }
        }

        public string AlternativeFolderName { get; set; }

        // for beauty
        public string FolderNameIntelligent
        {
            get
            {
                // An empty AlternativeFolderName counts as unset, just like null, and the real
                // folder name is used instead.
                if (!String.IsNullOrEmpty(AlternativeFolderName))
                    return AlternativeFolderName;

                else
                    return FolderName;
            }
        }

        public string FolderPath { get; private set; }

        public string FolderName
        {
            get
            {
                // The parent of the meta folder is FolderPath itself, so this yields FolderPath's
                // last segment. For example, FolderPath "C:\layouts\Blue" gives meta
                // "C:\layouts\Blue\meta", whose parent is named "Blue".
                ZetaLongPaths.ZlpDirectoryInfo x = new ZetaLongPaths.ZlpDirectoryInfo(metaFolderPath).Parent;

                if (x == null)
                    return null;

                return x.Name;
            }
        }

        public string Unique { get; private set; }

        public Version Version
        {
            get
            {
                return _version;
            }
            private set
            {
                _version = value;
            }
        }

        public bool WasDownloaded { get; private set; }

        public string Name  { get; private set; }

        public System.Drawing.Color GuiColor { get; private set; }

        public string BaseFolderPath
        {
            get { return FolderPath; }
        }

        public ZetaLongPaths.ZlpDirectoryInfo VariantsFolderPath
        {
            // A new directory object is made on each read, so Exists reflects the disk at the
            // moment it is checked.
            get { return new ZetaLongPaths.ZlpDirectoryInfo(System.IO.Path.Combine(FolderPath, "variants")); }
        }

        public string Description
        {
            get;
            private set;
        }

        public string Url
        {
            get;
            private set;
        }

        public string Category
        {
            get;
            private set;
        }

        /// <summary>
        /// These three names are joined to metaFolderPath by the path properties below.
        /// </summary>
        internal static string ConfigurationFileName
        {
            get
            {
                return "configuration.xml";
            }
        }
        internal static string PreviewSmallImageFileName
        {
            get
            {
                return "preview-image.png";
            }
        }
        internal static string PreviewLargeImageFileName
        {
            get
            {
                return "preview-large-image.png";
            }
        }

        /// <summary>
        /// Resolves to FolderPath\meta\configuration.xml, the file LoadFromFolder reads.
        /// </summary>
        public string ConfigurationFilePath
        {
            get
            {
                return ZetaLongPaths.ZlpPathHelper.Combine(metaFolderPath, LayoutHeaderInformation.ConfigurationFileName);
            }
        }

        public string PreviewSmallImageFilePath
        {
            get
            {
                return ZetaLongPaths.ZlpPathHelper.Combine(metaFolderPath, LayoutHeaderInformation.PreviewSmallImageFileName);
            }
        }

        public string PreviewLargeImageFilePath
        {
            get
            {
                return ZetaLongPaths.ZlpPathHelper.Combine(metaFolderPath, LayoutHeaderInformation.PreviewLargeImageFileName);
            }
        }
        #endregion

        #region Members
        /// <summary>
        /// These fields have no setters. doLoad fills them through out parameters, and only the
        /// explicit ILayout members expose them.
        /// </summary>
        private int _featurePriority;
        private bool _isProtected;
        /// <summary>
        /// Starts as version 0.0, so Version is never null, even before a load or when the root
        /// element is missing.
        /// </summary>
        Version _version = new Version();
        #endregion

        #region Implements IComparable
        public int CompareTo(object obj)
        {
            // An argument of another type throws InvalidCastException. A null argument gets
            // through the cast and then fails with NullReferenceException on
            // other._featurePriority.
            return CompareTo((LayoutHeaderInformation)obj);
        }

        public int CompareTo(LayoutHeaderInformation other)
        {
            int result;

            // Negating the comparison gives descending order. With priorities 5 and 2,
            // 5.CompareTo(2) is 1, negated to -1, so priority 5 sorts first.
            result = -_featurePriority.CompareTo(other._featurePriority);

            // On equal priorities the ordinal comparison below decides by UTF-16 code units. That
            // puts "Zeta" before "alpha", and a null Name before any non-null one.
            if (result != 0)
                return result;

            // wichtig, nicht Caesir-Compare verwenden!
            result = String.CompareOrdinal(Name, other.Name);
            return result;
        }
        #endregion

        #region Implements ILayout

        /// <summary>
        /// Explicit implementations are reachable only through an ILayout reference. IsProtected
        /// and FeaturePriority have no public counterpart on the class.
        /// </summary>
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

        /// <summary>
        /// Builds a new instance by reading the layout's base folder from disk again, so it
        /// reflects the saved configuration rather than the in-memory Layout.
        /// </summary>
        public static LayoutHeaderInformation Convert(Layout layout)
        {
            NorvoFen.RuntimeBusinessLogic.Template.Layouts.HeaderInformation.LayoutHeaderInformation org;

            org = new LayoutHeaderInformation();
            org.LoadFromFolder(layout.BaseFolderPath.FullName);

            return org;
        }

        public void LoadFromFolder(string folderPath)
        {
            System.Xml.XmlDocument doc;
            // This must be set before ConfigurationFilePath is read below, because that path is
            // derived from it.
            FolderPath = folderPath;

            doc = Ralvenor.VoyagerLibrary.Common.XmlHelper.LoadXmlDocumentFromFile(
                this.ConfigurationFilePath);

            doLoad(doc);
        }

        void doLoad(System.Xml.XmlNode doc)
        {
            System.Xml.XmlNode root;
            string h;
            NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools.RgbColor color;

            // If the root element is not named layout, the method returns without changing
            // anything. A new instance then keeps its defaults, and a reused one keeps its
            // previous values.
            root = doc.SelectSingleNode("/layout");

            if (root == null)
                return;

            // Lese Hauptinformation aus

            if (root.Attributes != null)
            {
                Ralvenor.VoyagerLibrary.Common.XmlHelper.ReadAttribute(out h, root.Attributes["id"]);
                this.Unique = h;

                Ralvenor.VoyagerLibrary.Common.XmlHelper.ReadAttribute(out h, root.Attributes["version"]);

                // An empty version becomes 0.0. A non-empty one goes to the Version(string)
                // constructor, which throws for text like "1" that lacks a minor part.
                if (String.IsNullOrEmpty(h))
                    Version = new Version();
                else
                    Version = new Version(h);

                Ralvenor.VoyagerLibrary.Common.XmlHelper.ReadAttribute(out h, root.Attributes["wasDownloaded"]);
                this.WasDownloaded = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToBoolean(h);

                Ralvenor.VoyagerLibrary.Common.XmlHelper.ReadAttribute(out h, root.Attributes["minLic"]);
                // GetMinLic throws on unknown codes. In that case Unique, Version and
                // WasDownloaded have already been overwritten while the later attributes keep
                // their old values.
                this.MinLic = NorvoFen.RuntimeBusinessLogic.Template.Layouts.HeaderInformation.LayoutHeaderInformation.GetMinLic(h);

                Ralvenor.VoyagerLibrary.Common.XmlHelper.ReadAttribute(out _featurePriority, root.Attributes["featurePriority"]);
                Ralvenor.VoyagerLibrary.Common.XmlHelper.ReadAttribute(out _isProtected, root.Attributes["isProtected"]);

                Ralvenor.VoyagerLibrary.Common.XmlHelper.ReadAttribute(out h, root.Attributes["name"]);
                Name = h;
                
                Ralvenor.VoyagerLibrary.Common.XmlHelper.ReadAttribute(out h, root.Attributes["guiColor"]);

                color = NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools.ColorTools.ToColor(h);

                // A colour string that cannot be converted gives Color.Empty. Otherwise FromArgb
                // builds a fully opaque colour from the RGB parts.
                if ( color == null )
                    GuiColor = System.Drawing.Color.Empty;
                else
                    GuiColor = System.Drawing.Color.FromArgb((int)color.R, (int)color.G, (int)color.B);


                Ralvenor.VoyagerLibrary.Common.XmlHelper.ReadAttribute(out h, root.Attributes["category"]);
                this.Category = h;

                Ralvenor.VoyagerLibrary.Common.XmlHelper.ReadAttribute(out h, root.Attributes["url"]);
                this.Url = h;
            }

            // This path is relative to the root, so only the first direct description child
            // counts. If there is none, Description is left unchanged.
            var description = root.SelectSingleNode("description");

            if (description != null)
                this.Description = description.InnerText;
        }

        /// <summary>
        /// Whitespace-only input counts as empty and maps to Level0. Matching ignores case and
        /// surrounding spaces, so " X " becomes "x" and maps to Level1. Any other code, such as
        /// "3", throws.
        /// </summary>
        internal static MinimumLayoutLicense GetMinLic(string s)
        {
            if (string.IsNullOrEmpty(s) || s.Trim().Length <= 0)
                return MinimumLayoutLicense.Level0;

            s = s.Trim().ToLowerInvariant();

            switch (s)
            {
                case "x":
                case "1":
                    return MinimumLayoutLicense.Level1;

                case "b":
                case "2":
                    return MinimumLayoutLicense.Level2;

                default:
                    throw new System.Exception(
                        string.Format("Unknown license '{0}'.",
                                      s));
            }
        }

        /// <summary>
        /// Writes digits only, never "x" or "b". Level0 becomes the empty string, which the string
        /// overload maps back to Level0, so each level survives a round trip.
        /// </summary>
        public static string GetMinLic(MinimumLayoutLicense minLic)
        {
            switch (minLic)
            {
                case MinimumLayoutLicense.Level0:
                    return string.Empty;

                case MinimumLayoutLicense.Level1:
                    return "1";

                case MinimumLayoutLicense.Level2:
                    return "2";

                default:
                    throw new System.ArgumentOutOfRangeException("minLic");
            }
        }

        public LayoutSnapshotCollection GetAllVariants()
        {
            NorvoFen.RuntimeBusinessLogic.Template.Layouts.Snapshots.LayoutSnapshotCollection col;
            ZetaLongPaths.ZlpFileInfo[] files;
            ZetaLongPaths.ZlpDirectoryInfo info;

            col = new LayoutSnapshotCollection();

            info = this.VariantsFolderPath;

            // A missing variants folder yields an empty, still sorted collection rather than an
            // error.
            if (info.Exists)
            {
                // Only XML files directly in the variants folder are taken; subfolders are not
                // searched.
                files = info.GetFiles("*.xml");

                col.AddRange(files
                    .Select(file => new NorvoFen.RuntimeBusinessLogic.Template.Layouts.Snapshots.LayoutSnapshot(file)));
            }

            // Uses LayoutSnapshot's own CompareTo, so the order depends on that type rather than
            // on file enumeration order.
            col.Sort((x, y) => x.CompareTo(y));
            return col;
        }

    }
}
