using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.IO;
using Xunit;

namespace NorvoFen.Tests.SqlCeStandIn
{
    public class SqlCeStandInTests
    {
        // The SELECT is 006's WebParagraphManager.GetFirstParagraphIDForPageAndArea; the insert is the command builder's
        // with " SET @ID = @@identity " appended, as 019's AdoNetVistaDBUpdater.OnBeforeUpdate (and 018's SQL updater) do.
        [Fact]
        public void ProjectSqlWithParametersTopAndIdentityRunsOnTheStandIn()
        {
            string file = Path.Combine(Path.GetTempPath(), "sqlce-standin-" + System.Guid.NewGuid().ToString("N") + ".sdf");
            new SqlCeEngine("Data Source=" + file).CreateDatabase();
            using (var connection = new SqlCeConnection("Data Source=" + file))
            {
                connection.Open();
                new SqlCeCommand("CREATE TABLE [Paragraph] ([ID] int IDENTITY (1,1) NOT NULL, [PageID] int NOT NULL, [AreaName] nvarchar(100) NULL, " +
                                 "[OrderPosition] int NOT NULL, CONSTRAINT [PK_Paragraph] PRIMARY KEY ([ID]))", connection).ExecuteNonQuery();

                var adapter = new SqlCeDataAdapter("SELECT * FROM [Paragraph]", connection);
                var builder = new SqlCeCommandBuilder(adapter);
                var table = new DataTable();
                adapter.Fill(table);
                var insert = (SqlCeCommand)builder.GetInsertCommand().Clone();
                insert.CommandText += " SET @ID = @@identity ";
                insert.Parameters.Add(new SqlCeParameter { ParameterName = "@ID", Direction = ParameterDirection.Output, DbType = DbType.Int32 });
                adapter.InsertCommand = insert;
                var newIds = new List<object>();
                adapter.RowUpdated += (sender, e) => newIds.Add(((DbParameter)e.Command.Parameters["@ID"]).Value);
                table.Rows.Add(null, 7, "content", 2);
                table.Rows.Add(null, 7, "content", 1);
                table.Rows.Add(null, 8, "content", 0);
                adapter.Update(table);
                Assert.Equal(new object[] { 1, 2, 3 }, newIds);

                var select = new SqlCeCommand(
                    @"SELECT TOP 1 [ID]
    				FROM [Paragraph] 
	    			WHERE [PageID]=@ID
		    		AND [AreaName]=@AreaName
			    	ORDER BY [OrderPosition], [ID]", connection);
                select.Parameters.Add(new SqlCeParameter("@ID", 7));
                select.Parameters.Add(new SqlCeParameter("@AreaName", "content"));
                Assert.Equal(2, select.ExecuteScalar());
            }
            File.Delete(file);
        }
    }
}
