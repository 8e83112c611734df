/*
 * Container settings attached to a paragraph, held as two dictionaries: string DynamicSettings,
 * which include the CSS class, inline CSS and the ID, and object Values. The container has no
 * storage of its own. Store gives it an ID if it has none, sets it as the paragraph's Container,
 * and stores the paragraph. WebContainerExtensions flattens both dictionaries into one string
 * dictionary using key prefixes and rebuilds a container from that form, so every entry passes
 * through as a string. For the dynamic dialog, the style comes from the page template's area info
 * for the paragraph's area.
 */
using System;
using System.Linq;
using MoreLinq;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Paragraphs;

public sealed class WebContainer : WebEntityBase, IDynamicDialogPartProvider, ISimpleNameValueStorage {

    public WebParagraph Paragraph { get; }

    public WebContainer(WebParagraph paragraph)
        : base(paragraph.WebProject) {
        Paragraph = paragraph;
    }

    public void Store() {
        // An ID of 0 marks a container as new (see IsNew). The current tick count becomes its ID
        // on the first Store.
        if (ID == 0) {
            ID = DateTime.Now.Ticks;
        }
        Paragraph.Container = this;
        Paragraph.Store();
    }

    private StringObjectDictionary _values = new StringObjectDictionary();
    public StringStringDictionary DynamicSettings { get; private set; } = new StringStringDictionary();


    internal void AssignDynamicSettings(StringStringDictionary dynamicSettings) {
        DynamicSettings = new StringStringDictionary(dynamicSettings);
    }

    internal void AssignValues(StringObjectDictionary values) {
        _values = new StringObjectDictionary(values);
    }

    public string CssClass {
        get { return DynamicSettings["cssClass"]; }
        set { DynamicSettings["cssClass"] = value; }
    }

    public string InlineCss {
        get { return DynamicSettings["inlineCss"]; }
        set { DynamicSettings["inlineCss"] = value; }
    }

    /// <summary>
    /// Each read runs applyArtificialDefaultValues before returning the dictionary.
    /// </summary>
    public StringObjectDictionary Values {
        get {
            applyArtificialDefaultValues();
            return _values;
        }
    }

    /// <summary>
    /// The ID lives in DynamicSettings under "id", written in invariant culture so it serializes
    /// and parses back the same on any machine.
    /// </summary>
    public long ID {
        get { return DynamicSettings["id"].ToInt64(); }
        private set { DynamicSettings["id"] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    }

    private void applyArtificialDefaultValues() {
    }

    #region IDynamicDialogPartProvider Member

    IArticleStyleLike IDynamicDialogPartProvider.ArticleStyle {
        // The style is found through a chain of lookups: paragraph area name, then the page's
        // template info, then that area's ContainerStyle.
        get {
            var paragraph = Paragraph;
            var paragraphArea = paragraph.AreaName;
            var page = paragraph.Page;
            var pti = PageTemplateFileManager.GetPageTemplateInfo(page);
            var ai = pti.GetAreaInfo(paragraphArea);
            var style = ai.ContainerStyle;
            return style;
        }
    }

    WebArticle IDynamicDialogPartProvider.Article => null;

    bool IDynamicDialogPartProvider.IsNew {
        get { return ID == 0; }
    }

    #endregion
}

public static class WebContainerExtensions {

    /// <summary>
    /// These prefixes separate the two dictionaries within one flat dictionary. For example,
    /// CssClass is stored under "webContainer.dynamicSettings.cssClass".
    /// </summary>
    private const string ContainerValuesPrefixKey = "webContainer.values.";
    private const string ContainerDynamicSettingsPrefixKey = "webContainer.dynamicSettings.";

    /// <summary>
    /// Keys are matched by prefix, ignoring case, and the prefix is stripped. Example:
    /// "webContainer.values.color" becomes Values["color"]. Keys with neither prefix are ignored,
    /// and values come back as strings.
    /// </summary>
    public static WebContainer Deserialize(WebParagraph paragraph, StringStringDictionary raw) {
        var wc = new WebContainer(paragraph);
        // values
        var values = new StringObjectDictionary();
        raw.Keys.Cast<string>()
            .Where(k => k.StartsWithNoCase(ContainerValuesPrefixKey))
            .ForEach(k => { values[k.Substring(ContainerValuesPrefixKey.Length)] = raw[k]; });
        wc.AssignValues(values);
        // settings
        var ds = new StringStringDictionary();
        raw.Keys.Cast<string>()
            .Where(k => k.StartsWithNoCase(ContainerDynamicSettingsPrefixKey))
            .ForEach(k => { ds[k.Substring(ContainerDynamicSettingsPrefixKey.Length)] = raw[k]; });
        wc.AssignDynamicSettings(ds);
        return wc;
    }

    /// <summary>
    /// Entries are written into the caller's dictionary, overwriting keys of the same prefixed
    /// name. Existing keys are never removed. Values are converted with ToString, and a null value
    /// is written as null.
    /// </summary>
    public static void Serialize(StringStringDictionary dynamicSettings, WebContainer container) {
        // values
        var values = container.Values;
        if (values != null) {
            values.Keys.Cast<string>().ForEach(k => { dynamicSettings[ContainerValuesPrefixKey + k] = container.Values[k]?.ToString(); });
        }
        // settings
        var settings = container.DynamicSettings;
        if (settings is not null)
            settings.Keys.Cast<string>().ForEach(k => { dynamicSettings[ContainerDynamicSettingsPrefixKey + k] = container.DynamicSettings[k]; });
    }
}
