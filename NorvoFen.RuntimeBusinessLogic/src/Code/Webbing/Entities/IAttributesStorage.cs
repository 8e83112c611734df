/*
 * Exposes a dictionary of attributes, with string keys and values, through a getter only.
 */
using NorvoFen.RuntimeBase.Code.Collections;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities
{
    public interface IAttributesStorage
    {
        NorvoFen.RuntimeBase.Code.Collections.StringStringDictionary Attributes { get; }
    }
}
