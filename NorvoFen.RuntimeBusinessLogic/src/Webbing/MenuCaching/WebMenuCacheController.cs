/*
 * Keeps menu cache entries as string values in the project's dynamic settings. Each entry is
 * stored under the caller's key prefixed with "webMenuCache.", so the entries can be found and
 * cleared as a group. Get, Set and Remove map a key to its prefixed name. ClearCache lists every
 * name carrying the prefix, deletes each one and flushes. Every operation first writes an info log
 * line tagged with the settings' UniqueInstanceID.
 */
using System.Linq;
using MoreLinq.Extensions;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.MenuCaching;

public sealed class WebMenuCacheController
{
    private WebProject project;

    private const string prefix = "webMenuCache.";


    public WebMenuCacheController(WebProject project)
    {
        this.project = project;
    }


    public void ClearCache(string reason)
    {
        CommonInterfaces.LogAndTraceHelper.LogInfo($"[WebMenuCacheController, {this.project.SettingsDynamic.UniqueInstanceID}] Invalidating menu cache because of reason „{reason}“.");

        var keys = this.project.SettingsDynamic.GetAllNames(prefix);
        if (keys.Any())
        {
            // Deletes go one by one over the names returned with the prefix. Flush runs only if at
            // least one was found, so clearing an empty cache does not touch the store.
            keys.ForEach(name => this.project.SettingsDynamic.DeleteValue(name));
            this.project.SettingsDynamic.Flush();
        }
    }


    public string Get(string key, string fallback)
    {
        // A stored value that is not a string gives the fallback, because the as-cast yields null.
        // For example, a stored integer 5 returns the fallback, not "5".
        var result = this.project.SettingsDynamic.RetrieveValue(prefix + key, fallback) as string ?? fallback;

        CommonInterfaces.LogAndTraceHelper.LogInfo($"[WebMenuCacheController, {this.project.SettingsDynamic.UniqueInstanceID}] Getting for key „{key}“ (fallback „{fallback}) value: „{result}“.'");

        return result;
    }


    public void Set(string key, string value)
    {
        CommonInterfaces.LogAndTraceHelper.LogInfo($"[WebMenuCacheController, {this.project.SettingsDynamic.UniqueInstanceID}] Setting for key „{key}“ value: „{value}“.");

        // Unlike ClearCache, Set and Remove do not call Flush here.
        this.project.SettingsDynamic.PersistValue(prefix + key, value);
    }


    public void Remove(string key)
    {
        CommonInterfaces.LogAndTraceHelper.LogInfo($"[WebMenuCacheController, {this.project.SettingsDynamic.UniqueInstanceID}] Removing for key „{key}“.");

        this.project.SettingsDynamic.DeleteValue(prefix + key);
    }
}
