/*
 * Definition of one shop text: its key, category, kind, description and the default values per
 * language read from texts.json.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Texts;

public sealed class ShopTextInfo
{
    #region P
    public string Category { get; set; }

    public string Key { get; set; }

    public ShopTextKind Kind { get; set; }

    public string Description { get; set; }

    /// <summary>
    /// Read-only property with a list created per instance, so the loader can add entries without
    /// null checks.
    /// </summary>
    public List<ShopTextInfoDefaultValue> DefaultValues { get; } = new();
    #endregion
}
