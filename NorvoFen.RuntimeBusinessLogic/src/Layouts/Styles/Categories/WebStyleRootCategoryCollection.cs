/*
 * Holds the root widget categories and persists them to a JSON file shaped as a "settings" object
 * carrying "version" plus a "categories" array. LoadFromJsonFile remembers the file, so a later
 * StoreToJsonFile with no argument writes back to it. Loading replaces the list contents and
 * numbers OrderPosition by array index. Storing first sorts the list itself, so saving also
 * reorders it in memory.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using ZetaShortPaths;


namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Categories;

public class WebStyleRootCategoryCollection : List<WebStyleRootCategory>
{
    /// <summary>
    /// This is set before the file is read, so a failed load still makes StoreToJsonFile default to
    /// this path.
    /// </summary>
    private FileInfo _loadedFromJsonFilePath;

    public WebStyleRootCategoryCollection() { }

    public WebStyleRootCategoryCollection(IEnumerable<WebStyleRootCategory> collection)
    {
        if (collection != null)
        {
            AddRange(collection);
        }
    }

    public Version Version { get; set; }

    public void LoadFromJsonFile(FileInfo jsonFilePath)
    {
        _loadedFromJsonFilePath = jsonFilePath;
        var json = jsonFilePath.CheckExists().ReadAllText(Encoding.UTF8);
        JsonReadProtector.Protect(jsonFilePath, json, () => LoadFromJsonString(json));
    }

    private void LoadFromJsonString(string json)
    {
        // Parsing happens before Clear, so invalid JSON leaves the current items untouched.
        var root = JObject.Parse(json);

        var settings = root["settings"];
        // A "categories" value that is not an array throws InvalidCastException.
        var categories = ((JArray)root["categories"]);

        Clear();

        if (settings != null)
        {
            // A missing version becomes new Version(), which is 0.0. A malformed string makes the
            // Version constructor throw. Without a "settings" object, Version keeps its previous
            // value.
            var ver = settings["version"].ValueLazy((string)null);
            Version = ver == null ? new Version() : new Version(ver);
        }

        if (categories != null)
        {
            var index = 0;
            foreach (JObject category in categories)
            {
                var cat = new WebStyleRootCategory();
                cat.LoadFromJson(category);
                // Positions follow file order, so the third array element gets OrderPosition 2.
                cat.OrderPosition = index++;
                Add(cat);
            }
        }
    }

    /// <summary>
    /// With no path given, the remembered load path is used. It throws ArgumentException when
    /// neither is available.
    /// </summary>
    public void StoreToJsonFile(FileInfo jsonFilePath=null)
    {
        if (jsonFilePath == null)
        {
            jsonFilePath = _loadedFromJsonFilePath;
        }

        if (jsonFilePath == null)
        {
            throw new ArgumentException("Kein Dateiname zum Speichern angegeben und zuvor nicht geladen.");
        }

        // Creates any missing parent directories so that the write does not fail on a new
        // location.
        jsonFilePath.Directory?.Create();

        var json = StoreToJsonString();
        jsonFilePath.WriteAllText(json, Encoding.UTF8);
    }

    private string StoreToJsonString()
    {
        var root = new JObject();

        var settings = new JObject
        {
            {"version", Version?.ToString()}
        };
        root.Add("settings", settings);

        Sort();

        var cats = new JArray();
        foreach (var webStyleCategory in this)
        {
            cats.Add(webStyleCategory.StoreToJson());
        }

        // An empty list omits the "categories" key, which LoadFromJsonString accepts by leaving
        // the list empty.
        if(cats.Count>0)
            root.Add("categories", cats);

        return root.AsString() ?? string.Empty;
    }

    /// <summary>
    /// Matches ignoring case and returns the first hit. A null or empty name returns null without
    /// searching.
    /// </summary>
    public WebStyleRootCategory GetByInternalName(string internalName)
    {
        if (!string.IsNullOrEmpty(internalName))
        {
            return this.FirstOrDefault(c => c.InternalName.EqualsNoCase(internalName));
        }

        return null;
    }
}
