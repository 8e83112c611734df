using System;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

/// <summary>
/// Counts of a project's rows whose active state a build checks and sets (BuildParameterInfo
/// decides from them whether that runs with a progress window).
/// </summary>
public sealed class WebProjectStatistics
{
    private readonly WebProject _webProject;
    private readonly bool _useCache;

    public WebProjectStatistics(WebProject webProject, bool useCache)
    {
        _webProject = webProject;
        _useCache = useCache;
    }

    public int GetPagesActiveStateCount() => count("Page");

    public int GetPageItemsActiveStateCount() => count("PageItem");

    private int count(string tableName)
    {
        var sql = $"SELECT COUNT(*) FROM [{tableName}]";
        return Convert.ToInt32(_useCache
            ? _webProject.DataQuerier.ExecuteValue(sql, new DataCacheInformation(tableName))
            : _webProject.DataQuerier.ExecuteValue(sql));
    }
}
