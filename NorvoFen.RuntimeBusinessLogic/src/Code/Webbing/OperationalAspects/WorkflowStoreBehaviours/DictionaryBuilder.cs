using System.Collections;
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.WorkflowStoreBehaviours {
/// <summary>
/// Builds a dictionary of named values step by step.
/// </summary>
public class DictionaryBuilder {

//-------------------------------------------------------------
//  Private fields
//-------------------------------------------------------------

    private readonly Dictionary<string, object> _data = new Dictionary<string, object>();

//-------------------------------------------------------------
//  Methods
//-------------------------------------------------------------

    /// <summary>Gets the built dictionary.</summary>
    /// <returns>The dictionary.</returns>
    public IDictionary Get() {
        // Returns the live inner dictionary rather than a copy; later Set calls on this builder
        // show up in it.
        return _data;
    }

    /// <summary>Sets the value for the specified key.</summary>
    /// <param name="key">The key.</param>
    /// <param name="value">The value.</param>
    /// <returns>This builder, for chained calls.</returns>
    public DictionaryBuilder Set(string key, object value) {
        // The indexer overwrites an existing key instead of throwing, so setting a key twice keeps
        // the last value. A null key throws.
        _data[key] = value;
        return this;
    }
}
} // end of namespace
