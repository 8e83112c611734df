using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Zeta.EnterpriseLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.AccessControl;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets {
/// <summary>
/// Represents a collection of WebImageAssets.
/// </summary>
[ComVisible(true)]
public class WebImageAssetCollection : ArrayList {
    /// <summary>Initializes a new instance of the WebImageAssetCollection class.</summary>
    public WebImageAssetCollection()
        : base() {
    }

    /// <summary>Initializes a new instance of the WebImageAssetCollection class from the items of the specified collection.</summary>
    /// <param name="collection">An ICollection.</param>
    public WebImageAssetCollection(ICollection collection)
        : base(collection) {
    }

    /// <summary>Initializes a new instance of the WebImageAssetCollection class with the specified initial capacity.</summary>
    /// <param name="capacity">The initial number of elements that the new WebImageAssetCollection can contain.</param>
    public WebImageAssetCollection(int capacity)
        : base(capacity) {
    }

    /// <summary>Gets item with the specified index.</summary>
    /// <param name="index">The index the item.</param>
    /// <returns>The item.</returns>
    public WebImageAsset GetItem(int index) {
        // Goes through the typed indexer, so a foreign element comes back as null.
        return this[index];
    }

    /// <summary>Adds an item to the end of the collection.</summary>
    /// <param name="value">The item.</param>
    /// <returns>
    /// The index at which the value has been added.
    /// </returns>
    public new int Add(WebImageAsset value) {
        // Hides the untyped ArrayList.Add only for callers holding this type; through an ArrayList
        // or IList reference any object can still be added.
        return base.Add(value);
    }

    /// <summary>Gets or sets item with the specified index.</summary>
    /// <param name="index">The index the item.</param>
    /// <returns>The item.</returns>
    public new WebImageAsset this[int index] {
        // The "as" cast yields null for an element that is not a WebImageAsset, since the
        // inherited untyped Add and indexer can still store other objects.
        get { return base[index] as WebImageAsset; }
        set { base[index] = value; }
    }
}
} // end of namespace
