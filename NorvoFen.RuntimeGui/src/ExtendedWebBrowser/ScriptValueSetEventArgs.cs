/*
 * Carries a script's assignment of a value under a function and key; all three are fixed at
 * construction and read-only to handlers.
 */
using System;

namespace NorvoFen.RuntimeGui.ExtendedWebBrowser
{
    public class ScriptValueSetEventArgs : EventArgs
    {
        public ScriptValueSetEventArgs(string function, string key, string value)
        {
            Function = function;
            Key = key;
            Value = value;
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
        /// Unlike ScriptCallEventArgs, the value here comes in through the constructor rather than
        /// from a handler.
        /// </summary>
        public string Value
        {
            get;
            private set;
        }
    }
}
