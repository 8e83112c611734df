/*
 * Callback interface whose single method takes an input string and returns its unescaped form.
 */
using System.Windows.Forms;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Engine
{
    /// <summary>
    /// Dienst-Aufruf Interpreter-Benutzer
    /// </summary>
    public interface IInterpreterUser
    {
        string OnUnescape(string input);
    }
}
