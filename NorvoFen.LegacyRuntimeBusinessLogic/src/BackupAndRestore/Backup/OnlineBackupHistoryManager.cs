using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup
{
    internal sealed class OnlineBackupHistoryManager
    {
        private readonly WebProject _webProject;

        public OnlineBackupHistoryManager(WebProject webProject)
        {
            _webProject=webProject;
        }

        public OnlineBackupHistoryFile[] GetAllFiles()
        {
            List<OnlineBackupHistoryFile> lines=new List<OnlineBackupHistoryFile>();
            // The settings are reloaded before reading, so entries written since the last load are
            // included.
            _webProject.SettingsDynamic.Reload();
            string s=_webProject.SettingsDynamic["onlineBackup.files"] as String;
            // A missing or empty value gives an empty array rather than an error.
            if (!String.IsNullOrEmpty(s))
            {
                XmlDocument doc=new XmlDocument();
                doc.LoadXml(s);
                XmlNodeList nodes=doc.SelectNodes("/files/file");
                if (nodes!=null)
                {
                    foreach (XmlNode node in nodes)
                    {
                        // Elements without attributes are skipped. The rest are read even if their
                        // date or fileName attribute is absent.
                        if (node.Attributes!=null)
                        {
                            OnlineBackupHistoryFile ohl=new OnlineBackupHistoryFile();
                            DateTime d;
                            XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out d, node.Attributes["date"]);
                            ohl.CreatedAt=d;
                            string fileName;
                            XmlHelper.ReadAttribute(out fileName, node.Attributes["fileName"]);
                            ohl.FileName=fileName;
                            lines.Add(ohl);
                        }
                    }
                }
            }
            return lines.ToArray();
        }

        /// <summary>
        /// Replaces the stored history with exactly this array. A null or empty array writes an
        /// empty files element, which GetAllFiles reads back as no entries.
        /// </summary>
        public void SetAllFiles(OnlineBackupHistoryFile[] files)
        {
            XmlDocument doc=new XmlDocument();
            XmlElement files_=doc.CreateElement("files");
            doc.AppendChild(files_);
            if (files!=null && files.Length>0)
            {
                foreach (OnlineBackupHistoryFile ohl in files)
                {
                    XmlElement node=doc.CreateElement("file");
                    files_.AppendChild(node);
                    XmlAttribute a;
                    a=doc.CreateAttribute("date");
                    a.Value=ohl.CreatedAt.ToString(CultureInfo.InvariantCulture);
                    node.Attributes.Append(a);
                    a=doc.CreateAttribute("fileName");
                    a.Value=ohl.FileName;
                    node.Attributes.Append(a);
                }
            }
            // The value is flushed and then persisted, which pushes the new history out to the
            // project's stored settings.
            _webProject.SettingsDynamic["onlineBackup.files"]=doc.OuterXml;
            _webProject.SettingsDynamic.Flush();
            _webProject.SettingsDynamic.Persist();
        }
    }
}
