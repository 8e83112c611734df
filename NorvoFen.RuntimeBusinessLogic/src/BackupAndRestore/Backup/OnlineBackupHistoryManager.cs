/*
 * Stores the online backup history as an XML string under the "onlineBackup.files" key of the
 * project's dynamic settings. GetAllFiles reloads the settings and parses file elements below a
 * files root into OnlineBackupHistoryFile objects. SetAllFiles serializes a full list in the same
 * shape and flushes it. Dates are written and read with the invariant culture, so the stored text
 * does not depend on the machine's culture. Callers always replace the whole list at once, since
 * there is no call for adding or removing a single entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup
{
    /// <summary>
    /// Verwaltet den Speicherort / Einstellungsspeicherort der Online-Backup-Historie.
    /// </summary>
    internal sealed class OnlineBackupHistoryManager
    {
        private WebProject project;

        public OnlineBackupHistoryManager(WebProject project)
        {
            this.project = project;
        }

        /// <summary>
        /// Returns an empty array when the key is missing, holds a non-string value or is empty.
        /// Nodes without attributes are skipped.
        /// </summary>
        public IEnumerable<OnlineBackupHistoryFile> GetAllFiles()
        {
            var result = new List<OnlineBackupHistoryFile>();

            // Dynamische Einstellungsdatei neu einlesen
            this.project.SettingsDynamic.Reload();

            // The "as string" cast gives null for any non-string value, and the method then treats
            // it like an empty history.
            string s = this.project.SettingsDynamic["onlineBackup.files"] as string;

            // This variable is reused as the out target of the date read for every node. Each
            // entry still gets its own value, since DateTime is a value type.
            DateTime a = default;

            if (!string.IsNullOrEmpty(s))
            {
                var doc = new System.Xml.XmlDocument();
                doc.LoadXml(s);

                System.Xml.XmlNodeList list = doc.SelectNodes("/files/file");

                if (list != null)
                {
                    foreach (System.Xml.XmlNode node in list)
                    {
                        if (node.Attributes != null)
                        {
                            var f = new OnlineBackupHistoryFile();

                            XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out a, node.Attributes["date"]);
                            f.CreatedAt = a;
                            XmlHelper.ReadAttribute(out string fn, node.Attributes["fileName"]);
                            f.FileName = fn;

                            result.Add(f);
                        }
                    }
                }
            }

            return result.ToArray();
        }

        public void SetAllFiles(OnlineBackupHistoryFile[] files)
        {
            var doc = new System.Xml.XmlDocument();

            System.Xml.XmlElement root = doc.CreateElement("files");
            doc.AppendChild(root);

            // A null or empty array still writes an empty files root, which clears the stored
            // history.
            if (files != null && files.Length > 0)
            {
                foreach (var file in files)
                {
                    System.Xml.XmlElement cur = doc.CreateElement("file");
                    root.AppendChild(cur);
                    System.Xml.XmlAttribute a = doc.CreateAttribute("date");
                    // The date is written with the invariant culture, the same culture GetAllFiles
                    // uses to read it back.
                    a.Value = file.CreatedAt.ToString(CultureInfo.InvariantCulture);
                    cur.Attributes.Append(a);
                    a = doc.CreateAttribute("fileName");
                    a.Value = file.FileName;
                    cur.Attributes.Append(a);
                }
            }

            this.project.SettingsDynamic["onlineBackup.files"] = doc.OuterXml;
            // GetAllFiles reloads the settings, which drops what is not saved.
            this.project.SettingsDynamic.Flush();
        }
    }
}
