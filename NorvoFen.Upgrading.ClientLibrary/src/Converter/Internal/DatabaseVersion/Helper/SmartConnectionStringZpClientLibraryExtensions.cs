/*
 * Appends TrustServerCertificate=True to SqlClient connection strings that don't already mention
 * that setting; other providers pass through unchanged.
 */
using Ralvenor.VoyagerLibrary.Data;
using ZetaShortPaths;

namespace NorvoFen.Upgrading.ClientLibrary.Converter.Internal.DatabaseVersion.Helper;

public static class SmartConnectionStringZpClientLibraryExtensions
{
    #region Public extension methods

    /// <summary>
    /// Null input, or a SqlClient entry whose string is null, yields null. A string already naming
    /// the key, in any letter case, returns the same instance; otherwise a new instance is built.
    /// </summary>
    public static SmartConnectionString CheckAddSqlServerTrustServerCertificate(this SmartConnectionString scs)
    {
        if(scs == null)
            return null;

        if(scs.ProviderName == "System.Data.SqlClient")
        {
            string csNoPwOrig = scs.ConnectionString;
            if(csNoPwOrig == null)
                return null;

            if(csNoPwOrig.ContainsNoCase("TrustServerCertificate"))
                return scs;

            csNoPwOrig += ";TrustServerCertificate=True";

            return new SmartConnectionString(csNoPwOrig, scs.ProviderName);
        }

        return scs;
    }

    #endregion Public extension methods
}
