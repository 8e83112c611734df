/*
 * Abstract property bag that exposes a layout, a reference to its variant, a hashtable of data,
 * and a lookup of configuration items by unique ID for derived providers to fill.
 */
using System.Collections;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.Sys.Properties;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Configuration;

public abstract class BaseLayoutConfigurationDesignerGridProvider : PropertyBag
{
    public abstract LayoutConfigurationItem GetItemByUniqueID(string uniqueID);

    public abstract Layout Layout { get; }

    public abstract Ref<LayoutVariant> Variant { get; }

    public abstract Hashtable Data { get; }
}
