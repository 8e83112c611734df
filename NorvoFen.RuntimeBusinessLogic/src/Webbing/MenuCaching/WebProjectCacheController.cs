/*
 * Works like the menu cache controller, storing string values in the project's dynamic settings,
 * but under the prefix "webProjectCache." and without logging. Get, Set and Remove prefix the
 * caller's key. ClearCache deletes every name carrying the prefix and flushes only if any were
 * found.
 */
using System.Linq;
using MoreLinq.Extensions;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.MenuCaching;

public sealed class WebProjectCacheController
{
    private WebProject project;

    private const string prefix = "webProjectCache.";


    public WebProjectCacheController(WebProject project)
    {
        this.project = project;
    }


    public void ClearCache(string reason)
    {
        var keys = this.project.SettingsDynamic.GetAllNames(prefix);
        if (keys.Any())
        {
            keys.ForEach(name => this.project.SettingsDynamic.DeleteValue(name));
            this.project.SettingsDynamic.Flush();
        }
    }


    public string Get(string key, string fallback)
    {
        // A missing entry, or a stored value that is not a string, returns the fallback.
        var result = this.project.SettingsDynamic.RetrieveValue(prefix + key, fallback) as string ?? fallback;
        return result;
    }


    public void Set(string key, string value)
    {
        // Set and Remove do not flush; only ClearCache calls Flush.
        this.project.SettingsDynamic.PersistValue(prefix + key, value);
    }


    public void Remove(string key)
    {
        this.project.SettingsDynamic.DeleteValue(prefix + key);
    }
}
