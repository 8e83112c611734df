/*
 * Loads the project-wide settings from the project's Settings table into a name-to-value
 * dictionary on first use and answers later lookups from it. Only rows whose UserName and
 * ComputerName are null or empty are loaded. A name that appears again overwrites the earlier
 * value. Each instance queries and caches separately.
 */
using System.Collections.Generic;
using System.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.Upgrading.NewConverterRuntime.Webbing
{
    public sealed class WebProjectDynamicSettingsHelper
    {
        readonly string _webProjectFileOrFolderPath;
        Dictionary<string, string> _values;

        public WebProjectDynamicSettingsHelper(string webProjectFileOrFolderPath)
        {
            _webProjectFileOrFolderPath = webProjectFileOrFolderPath;
        }

        #region Values

        /// <summary>
        /// Returns null for unknown keys as well as for stored null values. The first call opens
        /// the database, so it throws when the path is not a valid project.
        /// </summary>
        public string GetValue(string key)
        {
            checkRead();
            string s;
            if (!_values.TryGetValue(key, out s))
            {
                return null;
            }
            return s;
        }

        #endregion

        #region Read

        private void checkRead()
        {
            if (_values == null)
            {
                // The dictionary is assigned before the query runs. After a failed query, a later
                // call therefore finds this empty dictionary and does not query again.
                _values = new Dictionary<string, string>();

                var querier = WebProjectDataQuerierController.GetQuerier(_webProjectFileOrFolderPath);
                DataTable qTable = querier.ExecuteTable(@"SELECT * 
                    FROM [Settings] 
                    WHERE ([UserName] IS NULL OR [UserName]='') 
                    AND ([ComputerName] IS NULL OR [ComputerName]='')",
                    new DataCacheInformation("Settings"));

                if (qTable != null)
                {
                    foreach (DataRow returnRow in qTable.Rows)
                    {
                        string name;
                        DBHelper.ReadField(out name, returnRow["Name"]);

                        string value;
                        DBHelper.ReadField(out value, returnRow["Value"]);

                        _values[name] = value;
                    }
                }
            }
        }

        #endregion
    }
}
