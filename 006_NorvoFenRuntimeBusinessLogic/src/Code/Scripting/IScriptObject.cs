using System.Runtime.InteropServices;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Localization;
using NorvoFen.RuntimeBase.Code.Scripting;
using NorvoFen.RuntimeBase.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Properties;
using Resources = NorvoFen.RuntimeBusinessLogic.Properties.Resources;

namespace NorvoFen.RuntimeBusinessLogic.Code.Scripting
{
    /// <summary>
    /// Dual COM interface, so scripts can reach these objects by name through late binding.
    /// </summary>
    [InterfaceType( ComInterfaceType.InterfaceIsDual )]
    public interface IScriptObject
    {
        string NameForScript { get; }
        /// <summary>
        /// A second name under which scripts may also refer to the object.
        /// </summary>
        string AlternativeNameForScript { get; }
    }
}
