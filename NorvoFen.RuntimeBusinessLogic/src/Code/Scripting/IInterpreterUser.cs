/*
 * Host-side hooks that return strings on request: an advanced library text, the text for a named
 * include of a given type, and the unescaped form of an input.
 */
using System.Windows.Forms;


using NorvoFen.RuntimeBase.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Scripting
{
    public interface IInterpreterUser
    {
        string GetAdvancedLibrary();
        string OnNeedInclude( string includeType, string includeName );

        string OnUnescape( string input );
    }
}
