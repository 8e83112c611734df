/*
 * Adds "TrustServerCertificate=True" to SQL Server connection strings that lack the option,
 * returning a new SmartConnectionString. Other providers pass through unchanged, and a null input
 * or null connection string gives null.
 */
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;

public static class SmartConnectionStringZpExtensions
{
    extension(SmartConnectionString? scs)
    {
        public SmartConnectionString? CheckAddSqlServerTrustServerCertificate()
        {
            if (scs == null)
            {
                return null;
            }
            else if (scs.ProviderName == ProjectDatabaseInformationSqlServer.ProviderName)
            {
                string? cs = scs.ConnectionString;

                if (cs is null)
                {
                    return null;
                }
                else if (cs.ContainsNoCase("TrustServerCertificate"))
                {
                    return scs;
                }

                // SqlServer: add much needed "TrustServerCertificate=True" option
                cs += ";TrustServerCertificate=True";
                return new SmartConnectionString(cs, scs.ProviderName);
            }

            return scs;
        }
    }
}
