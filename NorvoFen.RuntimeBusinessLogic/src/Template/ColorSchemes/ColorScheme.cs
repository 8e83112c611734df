/*
 * Represents one named color scheme stored as color-scheme.xml inside its own folder, and reads
 * that file as soon as it is constructed. The constructor attaches the color collection to this
 * scheme and then calls load, which fills the name, category, protection flag, description and
 * colors from the XML. Clone builds a fresh instance for the same folder, which re-reads the file.
 * It then overwrites everything with this instance's in-memory values and copies each color
 * through its own Clone.
 */
using System;
using Ralvenor.EnterpriseLibrary.Common.IO;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using Ralvenor.EnterpriseLibrary.Common;
using System.Xml;

namespace NorvoFen.RuntimeBusinessLogic.Template.ColorSchemes
{
    /// <summary>
    /// Ein Farbschema (mehrere Farben) - das Ununterscheidungsmerkmal ist der Name.
    /// </summary>
    public class ColorScheme : ICloneable
    {
        private readonly IRuntimeBusinessLogicHost _host;
        private ZlpDirectoryInfo _baseFolderPath;
        private bool _isProtected;
        private string _name;
        private string _description;
        private string _categoryName;

        private readonly ColorSchemeColorCollection _colors;

        public ColorScheme(IRuntimeBusinessLogicHost host, ZlpDirectoryInfo baseFolderPath)
        {
            _host = host;
            _baseFolderPath = baseFolderPath;
            // The collection must exist before load runs, because load fills it from the scheme's
            // colors node.
            _colors = new ColorSchemeColorCollection(this);

            load();
        }
        private void CopyFrom(ColorScheme source)
        {
            _baseFolderPath = source._baseFolderPath;
            _categoryName = source._categoryName;
            _description = source._description;
            _name = source._name;

            _isProtected = source._isProtected;

            // Clearing first drops the colors the target's constructor just loaded from disk. The
            // result then holds exactly the source's colors, each as its own clone.
            _colors.Clear();
            foreach (ColorSchemeColor color in source._colors)
                _colors.Add((ColorSchemeColor)color.Clone());
        }
        #region Calculated Properties

        private ZlpFileInfo configurationFilePath
        {
            get
            {
                return new ZlpFileInfo(PathHelper.Combine(_baseFolderPath.FullName, "color-scheme.xml"));
            }
        }

        #endregion
        #region Properties

        private string folderName
        {
            get
            {
                if (_baseFolderPath == null)
                {
                    return null;
                }
                else
                {
                    return _baseFolderPath.Name;
                }
            }
        }

        internal bool IsProtected
        {
            set { _isProtected = value; }
        }
        public string Name
        {
            // Falls back to the folder name when no name was read or set. For example, a folder
            // named Ocean with no name attribute gives Ocean, and with no folder at all the result
            // is null.
            get { if (string.IsNullOrEmpty(_name)) return folderName; else return _name; }
            set { _name = value; }
        }
        public string CategoryName { set { _categoryName = value; } }
        public ColorSchemeColorCollection Colors
        {
            get { return _colors; }
        }

        #endregion
        #region Methods

        private void load()
        {
            // The null check must come first, since configurationFilePath dereferences
            // _baseFolderPath. With no folder or no file, every field keeps its default and the
            // colors are not loaded.
            if (_baseFolderPath != null && configurationFilePath.Exists)
            {
                XmlDocument configDoc = XmlHelper.LoadXmlDocumentFromFile(configurationFilePath.FullName);

                XmlNode configurationNode = configDoc.SelectSingleNode("/scheme/configuration");
                if (configurationNode != null)
                {
                    if (configurationNode.Attributes != null)
                    {
                        XmlHelper.ReadAttribute(out _isProtected, configurationNode.Attributes["isProtected"]);
                        XmlHelper.ReadAttribute(out _name, configurationNode.Attributes["name"]);
                        XmlHelper.ReadAttribute(out _categoryName, configurationNode.Attributes["categoryName"]);
                    }

                    // The description is the inner text of a child element, unlike the other
                    // settings, which are attributes of the configuration element.
                    XmlNode descriptionNode = configurationNode.SelectSingleNode("description");
                    if (descriptionNode != null)
                    {
                        _description = descriptionNode.InnerText;
                    }
                }

                XmlNode schemeColorsNode = configDoc.SelectSingleNode("/scheme/colors");
                _colors.Load(schemeColorsNode);
            }
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // The host is passed through unchanged, so the clone shares it with this instance.
            ColorScheme cs = new ColorScheme(_host, _baseFolderPath);
            cs.CopyFrom(this);
            return cs;
        }

        #endregion
    }
}
