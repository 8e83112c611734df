/*
 * An immutable, COM-visible formula nesting depth. A default-constructed value has Level 0, which
 * is also the controller's default context.
 */
using System.Runtime.InteropServices;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting
{
    [ComVisible( true )]
    public struct LayoutScriptContext
    {
        private readonly int _level;

        public LayoutScriptContext( int level )
        {
            _level = level;       
        }

        public int Level
        {
            get { return _level; }
        }
    }
}
