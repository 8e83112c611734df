/*
 * Reads and writes the "typografische_zeichen" attribute, which says whether typographic
 * replacement should run for the whole project or for a page. It combines that attribute with a
 * process-wide switch. IsEnabled reads the persisted "Texturizer.Enable" value once and caches it
 * in a static field. WantApplyOnPage requires both that switch and the page's attribute, which is
 * looked up with inheritance. The flag is stored as the invariant strings "True" or "False".
 */
using System.Globalization;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Texturizing;

public sealed class TexturizerHelper
{
    /// <summary>
    /// With a null project, every read returns false and every write does nothing.
    /// </summary>
    private WebProject _project;

    public TexturizerHelper(WebProject project)
    {
        _project = project;
    }

    private const bool DefaultEnabled = false;

    /// <summary>
    /// Shared by all instances, so a later change to the persisted switch isn't seen by this
    /// process.
    /// </summary>
    private static bool? _isEnabled;

    public static bool IsEnabled
    {
        get
        {
            if (!_isEnabled.HasValue)
            {
                var isEnable = PersistanceHelper.RestoreValue("Texturizer.Enable", DefaultEnabled).ToBoolean(DefaultEnabled);
                _isEnabled = isEnable;
            }

            return _isEnabled == true;
        }
    }

    public bool WantApplyOnPage(WebPage page)
    {
        if (!IsEnabled)
        {
            return false;
        }

        var values = GetValues(page);

        return values.WantApply;
    }

    public TexturizerValuesModel GetValues()
    {
        var mgr = _project?.AttributeManager;

        return new TexturizerValuesModel
        {
            WantApply = mgr?.GetGlobalAttribute("typografische_zeichen", "")?.ToBoolean() == true
        };
    }

    public TexturizerValuesModel GetValues(WebPage page)
    {
        var mgr = _project?.AttributeManager;

        var modelGlobal = new TexturizerValuesModel()
        {
            WantApply = mgr?.GetAttributeByName(page, "typografische_zeichen", AttributeSearchMode.SearchInheritance)?.Value?.ToBoolean() == true
        };

        return modelGlobal;
    }

    public void SetValues(TexturizerValuesModel values)
    {
        var mgr = _project?.AttributeManager;

        if (mgr is null) { return; }

        mgr.SetGlobalAttributeIfModified("typografische_zeichen", values.WantApply.ToString(CultureInfo.InvariantCulture));
    }

    public void SetValues(TexturizerValuesModel values, WebPage page)
    {
        var mgr = _project?.AttributeManager;

        if (mgr is null) { return; }

        mgr.SetPageAttributeIfModified(page, "typografische_zeichen", values.WantApply.ToString(CultureInfo.InvariantCulture));
    }
}
