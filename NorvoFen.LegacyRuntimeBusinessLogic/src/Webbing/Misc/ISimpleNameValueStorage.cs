/*
 * Exposes a dictionary of dynamic settings, mapping string names to string values.
 */
using NorvoFen.LegacyRuntimeBase.Collections;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc
{
    public interface ISimpleNameValueStorage
    {
        StringStringDictionary DynamicSettings { get; }
    }
}
