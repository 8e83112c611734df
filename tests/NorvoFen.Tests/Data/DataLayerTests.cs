using System;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using NorvoFen.Data.SqlCe;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Xunit;

namespace NorvoFen.Tests.Data
{
    public class DataLayerTests : IDisposable
    {
        private readonly string _file = Path.Combine(Path.GetTempPath(), "data-layer-" + Guid.NewGuid().ToString("N") + ".sdf");
        private readonly SmartConnectionString _connectionString;

        public DataLayerTests()
        {
            _connectionString = new SmartConnectionString("Data Source=" + _file, "System.Data.SqlServerCe.4.0");
            new SqlCeEngine(_connectionString.ConnectionString).CreateDatabase();
        }

        public void Dispose() => File.Delete(_file);

        private DataSqlCeQuerier createQuerier(DataCacheManager cacheManager)
        {
            var querier = new DataSqlCeQuerier();
            querier.Initialize(cacheManager, _connectionString);
            querier.ExecuteNonQuery("CREATE TABLE [Page] ([ID] int IDENTITY (1,1) NOT NULL, [Name] nvarchar(100) NULL, [Active] bit NOT NULL, " +
                                    "CONSTRAINT [PK_Page] PRIMARY KEY ([ID]))");
            return querier;
        }

        // As 020's WebAsset.Store writes a new row, then as the managers read it back with a parameter.
        [Fact]
        public void UpdaterInsertsAndChangesRowsAndQuerierReadsThemBack()
        {
            var querier = createQuerier(null);

            var ids = new int[2];
            for (var i = 0; i < ids.Length; i++)
            {
                using (var updater = querier.CreateUpdater())
                {
                    updater.Open(new DataCacheInformation("Page"), "SELECT * FROM [Page] WHERE [ID]=" + ids[i]);
                    var row = updater.CheckGetOrAddNewRow();
                    row["Name"] = DBHelper.WriteField("Page " + i);
                    row["Active"] = DBHelper.WriteField(i == 1);
                    updater.Update(ref ids[i], "Page");
                }
            }
            Assert.Equal(new[] { 1, 2 }, ids);

            using (var updater = querier.CreateUpdater())
            {
                updater.Open("SELECT * FROM [Page] WHERE [ID]=" + ids[1]);
                Assert.True(updater.HasRow);
                updater.CheckGetOrAddNewRow()["Name"] = "Start";
                updater.Update();
            }

            var table = querier.ExecuteTable("SELECT * FROM [Page] WHERE [Active]=$(true) AND [Name]=@Name",
                querier.CreateParameterCollection(querier.CreateParameter("@Name", "Start")));
            Assert.Single(table.Rows);
            DBHelper.ReadField(out int id, table.Rows[0]["ID"]);
            Assert.Equal(ids[1], id);

            Assert.Equal(2, Convert.ToInt32(querier.ExecuteValue("SELECT COUNT(*) FROM [Page]")));
            Assert.Equal("Page 0", querier.ExecuteRow("SELECT [Name] FROM [Page] WHERE [ID]=@ID",
                querier.CreateParameterCollection(querier.CreateParameter("@ID", ids[0])))["Name"]);
            Assert.True(querier.ContainsTableColumn("Page", "Name"));
            Assert.False(querier.ContainsTableColumn("Page", "Title"));
        }

        // As 014's queriers handle QueryErrorOccurred: a handler may have the failed query run again, else it is thrown.
        [Fact]
        public void FailedQueryIsRetriedWhenTheHandlerSaysSoAndThrownOtherwise()
        {
            var querier = createQuerier(null);
            var retryCounts = new System.Collections.Generic.List<int>();
            querier.QueryErrorOccurred += (sender, args) =>
            {
                retryCounts.Add(args.RetryCount);
                if (retryCounts.Count == 1)
                {
                    querier.ExecuteNonQuery("CREATE TABLE [Asset] ([ID] int NOT NULL)");
                    args.ContinueMode = Ralvenor.VoyagerLibrary.Data.Common.ErrorContinueMode.Retry;
                }
            };

            Assert.Equal(0, Convert.ToInt32(querier.ExecuteValue("SELECT COUNT(*) FROM [Asset]")));
            Assert.Equal(new[] { 0 }, retryCounts);

            Assert.ThrowsAny<Exception>(() => querier.ExecuteTable("SELECT * FROM [Missing]"));
            Assert.Equal(new[] { 0, 0 }, retryCounts);
        }

        // A cached read is answered from the cache until a write names one of its related objects.
        [Fact]
        public void CachedQueryIsAnsweredFromCacheUntilARelatedWriteDropsIt()
        {
            var cacheManager = new DataCacheManager();
            cacheManager.Initialize(new DataCacheManagerConfiguration());
            var querier = createQuerier(cacheManager);
            querier.ExecuteNonQuery("INSERT INTO [Page] ([Name], [Active]) VALUES ('A', 1)");
            const string sql = "SELECT [Name] FROM [Page]";
            string readName() => (string)querier.ExecuteTable(sql, new DataCacheInformation("Page")).Rows[0]["Name"];

            Assert.Equal("A", readName());
            querier.ExecuteNonQuery("UPDATE [Page] SET [Name]='B'");
            Assert.Equal("A", readName());
            querier.ExecuteNonQuery("UPDATE [Page] SET [Active]=0", new DataCacheInformation("Asset"));
            Assert.Equal("A", readName());
            Assert.Equal(2, cacheManager.StatusInformation.HitCount);

            querier.ExecuteNonQuery("UPDATE [Page] SET [Active]=1", new DataCacheInformation("Page"));
            Assert.Equal("B", readName());

            using (var updater = querier.CreateUpdater())
            {
                updater.Open(new DataCacheInformation("Page"), "SELECT * FROM [Page]");
                updater.Row["Name"] = "C";
                updater.Update();
            }
            Assert.Equal("C", readName());
        }

        // Two queries whose cache keys (the connection string and the SQL, one a line) share a hash code.
        [Fact]
        public void CachedQueriesWithTheSameHashCodeKeepTheirOwnResults()
        {
            var cacheManager = new DataCacheManager();
            cacheManager.Initialize(new DataCacheManagerConfiguration());
            var querier = createQuerier(cacheManager);
            querier.ExecuteNonQuery("INSERT INTO [Page] ([Name], [Active]) VALUES ('A', 1)");
            string sql(int n) => "SELECT " + n + " AS [N] FROM [Page]";
            int hash(int n) => (_connectionString.ConnectionString + "\n" + sql(n)).GetHashCode();
            var seen = new System.Collections.Generic.Dictionary<int, int>();
            int first, second = 0;
            while (!seen.TryGetValue(hash(second), out first))
                seen[hash(second)] = second++;

            Assert.Equal(first, Convert.ToInt32(querier.ExecuteTable(sql(first), new DataCacheInformation("Page")).Rows[0]["N"]));
            Assert.Equal(second, Convert.ToInt32(querier.ExecuteTable(sql(second), new DataCacheInformation("Page")).Rows[0]["N"]));
        }

        // The background scavenger drops results older than their maximum age.
        [Fact]
        public void ScavengerDropsExpiredResults()
        {
            var cacheManager = new DataCacheManager();
            cacheManager.Initialize(new DataCacheManagerConfiguration { ObjectInCacheMaxLiveTimeSeconds = 0, BackgroundScavengerIntervalSeconds = 1 });
            var querier = createQuerier(cacheManager);
            querier.ExecuteTable("SELECT * FROM [Page]", new DataCacheInformation("Page"));
            Assert.Equal(1, cacheManager.StatusInformation.ItemsInCacheCount);

            cacheManager.StartScavenge();
            for (var i = 0; i < 50 && cacheManager.StatusInformation.ScavengeRunCount == 0; i++)
                System.Threading.Thread.Sleep(100);
            cacheManager.StopScavenge();

            Assert.Equal(0, cacheManager.StatusInformation.ItemsInCacheCount);
        }
    }
}
