/*
 * Declares the names by which an object is known to script code, as a dual COM interface so
 * callers can bind either through IDispatch or through the vtable.
 */
using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBase.Collections;
using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using Resources = NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting
{
    [InterfaceType( ComInterfaceType.InterfaceIsDual )]
    public interface IScriptObject
    {
        string NameForScript { get; }
        string AlternativeNameForScript { get; }
    }
}
