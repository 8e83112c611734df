// Missing interface of this part, written from its callers (as the legacy business logic, 020, holds it): an object that scripts reach by name.
using System.Runtime.InteropServices;

namespace NorvoFen.RuntimeBusinessLogic.Scripting
{
    /// <summary>
    /// Dual COM interface, so scripts can reach these objects by name through late binding.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IScriptObject
    {
        string NameForScript { get; }

        /// <summary>
        /// A second name under which scripts may also refer to the object.
        /// </summary>
        string AlternativeNameForScript { get; }
    }
}
