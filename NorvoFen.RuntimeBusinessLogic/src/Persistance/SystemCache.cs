/*
 * Stores string key/value pairs as Record documents in a "records" collection of a LiteDB file,
 * cache-v5.db, in the misc settings folder. Each public method opens its own database from the
 * connection string and disposes it when the method ends, so no connection is held between calls.
 */
#nullable enable
using LiteDB;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Persistance
{
    public sealed class SystemCache : ISystemCache
    {
        private readonly IGlobalFolderEnvironment environment;

        public SystemCache(IGlobalFolderEnvironment environment)
          => this.environment = environment;

        /// <summary>
        /// Removes every record in the collection but leaves the database file in place.
        /// </summary>
        public void ClearCache(string? reason)
        {
            using var db = new LiteDatabase(cs);

            var collection = 
                db.GetCollection<Record>("records");
            collection.DeleteMany(r => true);
        }

        public string? Get(string? key, string? fallback)
        {
            using var db = new LiteDatabase(cs);

            var col = db.GetCollection<Record>("records");

            // FindOne returns the first record whose Name equals the key. With no match the
            // fallback is returned, so a stored null value is returned as null, not as the
            // fallback.
            var res = col.FindOne(r => r.Name == key);

            return res == null ? fallback : res.Value;
        }

        public void Set(string? key, string? value)
        {
            using var db = new LiteDatabase(cs);

            var col = db.GetCollection<Record>("records");
            // The index on Name lets the key lookups avoid a full collection scan, and EnsureIndex
            // creates it only if it does not already exist.
            col.EnsureIndex(x => x.Name);

            var res = col.FindOne(r => r.Name == key);

            if (res == null)
            {
                col.Insert(new Record
                {
                    Name = key,
                    Value = value
                });
            }
            else
            {
                // Null and empty text count as equal, so changing a stored null to "" or back
                // writes nothing. Only a real change of text reaches Update.
                if (string.Equals(value ?? string.Empty, res.Value ?? string.Empty) == false)
                {
                    res.Value = value;
                    col.Update(res);
                }
            }
        }

        public void Remove(string? key)
        {
            using var db = new LiteDatabase(cs);

            var collection =
                db.GetCollection<Record>("records");

            collection.DeleteMany(r => r.Name == key);
        }

        /// <summary>
        /// The connection string is rebuilt on every access, so it always follows the current
        /// settings folder path.
        /// </summary>
        private string cs => getConnectionString(environment);

        private static string getConnectionString(IGlobalFolderEnvironment environment)
        {
            var file = environment.
                FolderStorageManager.
                MiscSettingsFolderPath.
                CombineFile("cache-v5.db");

            var fullFilePath = file?.FullName;

            // "Upgrade=true" lets LiteDB open a data file in an older format by upgrading it.
            var result = 
                "Filename=" + fullFilePath + ";Upgrade=true";

            return result;
        }

        /// <summary>
        /// Id is the document key, which LiteDB fills automatically on Insert for an int left at
        /// zero.
        /// </summary>
        private sealed class Record
        {
            public int Id { get; set; }

            public string? Name { get; set; }

            public string? Value { get; set; }
        }
    }
}
