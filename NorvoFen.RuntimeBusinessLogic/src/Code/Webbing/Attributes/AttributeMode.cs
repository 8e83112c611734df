/*
 * COM-visible attribute scopes, each carrying a symbolic name, global or page.
 */
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBase.Code.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Attributes
{
    [ComVisible( true )]
    public enum AttributeMode
    {
        [SymbolicName( "global" )]
        Global,

        [SymbolicName( "page" )]
        Page
    };
}
