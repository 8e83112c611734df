/*
 * Describes one branch stored as a folder. LoadFromFolder records the folder path, then reads
 * branch.xml in that folder to fill in the unique, name, description, url and category values from
 * elements under /branch. The data folder, configuration file and preview image paths are all
 * worked out from FolderPath, so they only mean something after LoadFromFolder has run.
 */
using System.Xml;
using Ralvenor.EnterpriseLibrary.Common.Collections;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Branches
{
    public class BranchInformation
    {
        internal void LoadFromFolder(string folderPath)
        {
            // FolderPath must be set first, because ConfigurationFilePath is built from it on the
            // next line.
            FolderPath = folderPath;

            XmlDocument doc = XmlHelper.LoadXmlDocumentFromFile(ConfigurationFilePath);

            doLoad(doc);
        }

        private void doLoad(XmlNode doc)
        {
            // The single val variable is reused, and each ReadNode call overwrites it before its
            // value is copied to a property.
            string val;

            XmlHelper.ReadNode(out val, doc.SelectSingleNode("/branch/unique"));
            Unique = val;

            XmlHelper.ReadNode(out val, doc.SelectSingleNode("/branch/name"));
            Name = val;

            XmlHelper.ReadNode(out val, doc.SelectSingleNode("/branch/description"));
            Description = val;

            XmlHelper.ReadNode(out val, doc.SelectSingleNode("/branch/url"));
            Url = val;

            XmlHelper.ReadNode(out val, doc.SelectSingleNode("/branch/category"));
            Category = val;
        }

        /// <summary>
        /// Only LoadFromFolder sets this.
        /// </summary>
        public string FolderPath { get; private set; }

        public string DataFolderPath
        {
            get { return PathHelper.Combine(FolderPath, "Data"); }
        }

        public string Unique { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string Url { get; private set; }
        public string Category { get; private set; }

        /// <summary>
        /// This is static so that BranchManager can check whether the file exists before it creates
        /// and loads an instance.
        /// </summary>
        internal static string ConfigurationFileName { get { return "branch.xml"; } }
        internal static string PreviewImageFileName { get { return "branch.png"; } }

        internal string ConfigurationFilePath
        {
            get { return PathHelper.Combine(FolderPath, ConfigurationFileName); }
        }

        public string PreviewImageFilePath
        {
            get { return PathHelper.Combine(FolderPath, PreviewImageFileName); }
        }
    }
}
