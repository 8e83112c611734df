/*
 * Raises the data querier's command timeout to at least 300 seconds for the lifetime of a scope
 * and restores the old value on Dispose. It is meant to wrap long asset-usage queries, for example
 * in a using block around Begin. SqlCe projects get a scope that changes nothing.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets;

using System;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Data;

internal sealed class AssetUsageCommandTimeoutScope : IDisposable
{
    /// <summary>
    /// Example: a timeout of 30 becomes 300 while the scope is open. A timeout of 600 stays
    /// untouched.
    /// </summary>
    private const int MinimumCommandTimeoutSeconds = 300;

    private readonly IDataQuerier dataQuerier;
    private readonly int previousCommandTimeoutSeconds;
    /// <summary>
    /// Dispose restores the old value only when the constructor actually changed it, so a timeout
    /// that was already high is never overwritten.
    /// </summary>
    private readonly bool didChange;

    private AssetUsageCommandTimeoutScope(IDataQuerier dataQuerier)
    {
        this.dataQuerier = dataQuerier;

        if (dataQuerier == null)
        {
            return;
        }

        this.previousCommandTimeoutSeconds = dataQuerier.CommandTimeoutSeconds;
        if (this.previousCommandTimeoutSeconds >= MinimumCommandTimeoutSeconds)
        {
            return;
        }

        dataQuerier.CommandTimeoutSeconds = MinimumCommandTimeoutSeconds;
        this.didChange = true;
    }

    public static AssetUsageCommandTimeoutScope Begin(WebProject webProject)
    {
        // A null DatabaseInformation does not match SqlCe, so such projects fall through to the
        // querier path.
        if (webProject.DatabaseInformation?.DatabaseType == WebDatabaseType.SqlCe)
        {
            return new AssetUsageCommandTimeoutScope(null);
        }

        return new AssetUsageCommandTimeoutScope(webProject.DataQuerier);
    }

    public void Dispose()
    {
        if (!this.didChange || this.dataQuerier == null)
        {
            return;
        }

        this.dataQuerier.CommandTimeoutSeconds = this.previousCommandTimeoutSeconds;
    }
}
