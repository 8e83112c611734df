/*
 * Passes a script's request for a value, named by function and key, to a handler that answers by
 * setting Value.
 */
using System;

namespace NorvoFen.RuntimeGui.ExtendedWebBrowser
{
    public class ScriptCallEventArgs : EventArgs
    {
        public ScriptCallEventArgs(string function, string key)
        {
            Function = function;
            Key = key;
        }
        public string Function
        {
            get;
            private set;
        }

        public string Key
        {
            get;
            private set;
        }
        /// <summary>
        /// Stays null until a handler fills it in.
        /// </summary>
        public string Value
        {
            get;
            set;
        }
    }
}
