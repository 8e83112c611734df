using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Zeta.EnterpriseLibrary.Common;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.AccessControl;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages {
/// <summary>
/// Represents a collection of WebPages.
/// </summary>
[ComVisible(true)]
public class WebPageCollection : ArrayList {

    /// <summary>Initializes a new instance of the WebPageCollection class.</summary>
    public WebPageCollection() {
    }

    /// <summary>Initializes a new instance of the WebPageCollection class from the items of the specified collection.</summary>
    /// <param name="collection">An ICollection.</param>
    public WebPageCollection(ICollection collection)
        : base(collection) {
    }

    /// <summary>Initializes a new instance of the WebPageCollection class with the specified initial capacity.</summary>
    /// <param name="capacity">The initial number of elements that the new WebPageCollection can contain.</param>
    public WebPageCollection(int capacity)
        : base(capacity) {
    }

    /// <summary>Gets item with the specified index.</summary>
    /// <param name="index">The index the item.</param>
    /// <returns>The item.</returns>
    public WebPage GetItem(int index) {
        // Goes through the typed indexer, so a non-WebPage element comes back as null.
        return this[index];
    }

    /// <summary>Gets or sets item with the specified index.</summary>
    /// <param name="index">The index the item.</param>
    /// <returns>The item.</returns>
    public new WebPage this[int index] {
        // The "as" cast returns null instead of throwing when the slot holds something other than
        // a WebPage, because the base ArrayList accepts any object.
        get { return base[index] as WebPage; }
        // No type check on set; the base list stores any WebPage, including null.
        set { base[index] = value; }
    }
}
} // end of namespace
