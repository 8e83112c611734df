using NorvoFen.RuntimeBase.Code.Collections;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities
{
    /// <summary>
    /// Exposes a map of free-form named settings.
    /// </summary>
    public interface ISimpleNameValueStorage
    {
        StringStringDictionary DynamicSettings { get; }
    }
}
