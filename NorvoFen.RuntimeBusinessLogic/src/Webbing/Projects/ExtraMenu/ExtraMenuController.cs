/*
 * Reads and writes up to six extra-menu entries stored as numbered attributes of a web project,
 * either globally or for one page, plus global switches for showing the extra menu and the
 * language menu. Each slot N from 1 to 6 maps to four keys: extramenu_N, extramenu_url_N,
 * extramenu_target_N and extramenu_nofollow_N. GetModels always returns six models, including
 * empty slots. SetModels fills slots from the given models in order and writes null to the
 * remaining slots. On a page, a value is stored only when it differs from what the page would
 * otherwise inherit.
 */
using System.Diagnostics;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using RCommon = Ralvenor.VoyagerLibrary.Common;
using CollectionExtensionMethods = NorvoFen.RuntimeBase.Collections.CollectionExtensionMethods;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using RCollections = NorvoFen.RuntimeBase.Collections;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.ExtraMenu;

public sealed class ExtraMenuController
{
    private readonly WebProject aui;
    /// <summary>
    /// Slot numbers in attribute keys run from 1 to this value.
    /// </summary>
    private const int maxExtraMenus = 6;
    /// <summary>
    /// This category is passed with every extra-menu attribute write; the two switch properties
    /// pass null instead.
    /// </summary>
    private const string categoryName = "Extramenu";

    public ExtraMenuController(WebProject project)
    {
        this.aui = project;
    }

    /// <summary>
    /// Produces indented JSON with the six global models under ExtraMenus and both switch values.
    /// </summary>
    public string DumpAsJsonString()
    {
        return JsonConvert.SerializeObject(
            new
            {
                ExtraMenus = this.GetModels(),
                this.WantExtraMenu,
                this.WantLanguageMenu,
            },
            Formatting.Indented
        );
    }

    #region Get and set models

    public ExtraMenuModel[] GetModels(WebPage? page = null) =>
        getModels(page, aui.AttributeManager);

    /// <summary>
    /// Builds one model per slot whether or not the slot is filled. NoFollow is kept as text and
    /// converted with the invariant culture.
    /// </summary>
    private ExtraMenuModel[] getModels(WebPage? page, WebAttributeManager am)
    {
        var rawResults = new List<ExtraMenuModel>();
        for (int i = 1; i <= maxExtraMenus; i++)
        {
            string name = getAttribute(am, page, $"extramenu_{i}");
            rawResults.Add(
                new ExtraMenuModel
                {
                    Name = name,
                    Url = getAttribute(am, page, $"extramenu_url_{i}"),
                    Target = getAttribute(am, page, $"extramenu_target_{i}"),
                    NoFollow = RCommon.ConvertHelper.ToBoolean(
                        getAttribute(am, page, $"extramenu_nofollow_{i}"),
                        CultureInfo.InvariantCulture
                    ),
                }
            );
        }

        return rawResults.ToArray();
    }

    /// <summary>
    /// With a page, this reads the value the page inherits; without one, it reads the global
    /// attribute with an empty-string default.
    /// </summary>
    private string getAttribute(WebAttributeManager am, WebPage? page, string key)
    {
        if (page != null)
            return page.GetInheritedAttributeValue(key);
        else
            return am.GetGlobalAttribute(key, "", false);
    }

    public void SetModels(IEnumerable<ExtraMenuModel>? models, WebPage? page = null)
    {
        var modelsArray = models?.ToArray();
        // A null or empty sequence returns without writing anything, so passing no models leaves
        // the existing entries in place rather than clearing them.
        if (modelsArray == null || CollectionExtensionMethods.None(modelsArray))
            return;

        for (int i = 0; i < maxExtraMenus; i++)
        {
            int extraMenuNumber = i + 1;
            // For example, with two models, slots 1 and 2 take their values and slots 3 to 6 are
            // written with null.
            if (i < modelsArray.Length)
            {
                doSetAttribute($"extramenu_{extraMenuNumber}", modelsArray[i].Name, page);
                doSetAttribute($"extramenu_url_{extraMenuNumber}", modelsArray[i].Url, page);
                doSetAttribute($"extramenu_target_{extraMenuNumber}", modelsArray[i].Target, page);
                doSetAttribute(
                    $"extramenu_nofollow_{extraMenuNumber}",
                    modelsArray[i].NoFollow.ToString(CultureInfo.InvariantCulture),
                    page
                );
            }
            else
            {
                doSetAttribute($"extramenu_{extraMenuNumber}", null, page);
                doSetAttribute($"extramenu_url_{extraMenuNumber}", null, page);
                doSetAttribute($"extramenu_target_{extraMenuNumber}", null, page);
                doSetAttribute($"extramenu_nofollow_{extraMenuNumber}", null, page);
            }
        }
    }

    private void doSetAttribute(string name, string? value, WebPage? page)
    {
        var am = aui.AttributeManager;
        // Trimming happens before the comparison below, so values that differ only in surrounding
        // whitespace match the inherited value.
        value = value?.Trim();
        if (page == null)
        {
            am.SetGlobalAttributeIfModified(name, value, categoryName);
        }
        else
        {
            var pageAttribute = am.GetAttributeByName(
                page,
                name,
                AttributeSearchMode.DoNotSearchInheritance,
                false
            );
            var inheritedValueWithoutSelf = this.getInheritedPageValueWithoutSelf(page, name);
            // Null is treated as empty here. Clearing a slot whose inherited value is also empty
            // therefore removes the page attribute instead of storing an empty one.
            value ??= "";
            // For example, if the parent's URL is "a", setting "a" on the page deletes the page's
            // own attribute, while setting "b" stores "b" on the page.
            if (String.Equals(value, inheritedValueWithoutSelf ?? "", StringComparison.Ordinal))
            {
                if (pageAttribute != null)
                    am.DeletePageAttribute(page, name, false);
            }
            else
            {
                am.SetPageAttribute(page, name, value, categoryName);
            }
        }
    }

    /// <summary>
    /// Finds the value the page would have without its own attribute: the parent's inherited value,
    /// or the global attribute when there is no parent.
    /// </summary>
    private string? getInheritedPageValueWithoutSelf(WebPage page, string key)
    {
        var parent = page.ParentPageOrProjectFolder;
        if (parent == null)
            return aui.AttributeManager.GetGlobalAttribute(key, "", true, true, false);
        else
            return parent.GetInheritedAttributeValue(key);
    }

    #endregion

    /// <summary>
    /// Stored globally as lower-case "true" or "false"; SetGlobalAttributeIfModified receives the
    /// value on every set.
    /// </summary>
    public bool WantExtraMenu
    {
        get
        {
            return RCommon.ConvertHelper.ToBoolean(
                aui.AttributeManager.GetGlobalAttribute("show_extra_menu", "")
            );
        }
        set
        {
            aui.AttributeManager.SetGlobalAttributeIfModified(
                "show_extra_menu",
                value.ToString(CultureInfo.InvariantCulture).ToLowerInvariant(),
                null
            );
        }
    }

    /// <summary>
    /// Uses the same storage scheme as WantExtraMenu, under the show_language_menu key.
    /// </summary>
    public bool WantLanguageMenu
    {
        get
        {
            return RCommon.ConvertHelper.ToBoolean(
                aui.AttributeManager.GetGlobalAttribute("show_language_menu", "")
            );
        }
        set
        {
            aui.AttributeManager.SetGlobalAttributeIfModified(
                "show_language_menu",
                value.ToString(CultureInfo.InvariantCulture).ToLowerInvariant(),
                null
            );
        }
    }

    /// <summary>
    /// True only when the project has more than one project folder.
    /// </summary>
    public bool CanLanguageMenu => aui.PageManager.ProjectFolderCount() > 1;
}

/// <summary>
/// Represents one extra-menu slot. Its strings may be null, and NoFollow defaults to false.
/// </summary>
[DebuggerDisplay("Name = {Name}, URL = {Url}")]
public sealed class ExtraMenuModel
{
    public ExtraMenuModel() { }

    public string? Name { get; set; }

    public string? Url { get; set; }

    public string? Target { get; set; }

    public bool NoFollow { get; set; }
}
