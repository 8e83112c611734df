/*
 * Holds script-visible collections as an ArrayList of script wrapper objects, tied to the host and
 * script context they were built in. Derived classes fill it by passing an already converted list
 * to the constructor, and they supply the name scripts use.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Engine;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base
{
    /// <summary>
    /// BaseCollection-class
    /// </summary>
    [SuppressMessage("SeldaNo.Reviewer", "LengthyStrings")]
    [ComVisible(true)]
    public abstract class BaseCollectionScriptObject : ArrayList, IScriptObject
    {
        public abstract string NameForScript { get; }

        protected BaseCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, IList list)
        {
            Host = host;
            ScriptContext = scriptContext;
            // A null or empty list leaves the collection empty. Otherwise the first element's type
            // is tested, and AddRange then copies the whole list in order.
            if (list != null && list.Count > 0)
            {
                if (!(list[0] is BaseScriptObject))
                {
                    const string errorText = "Element is not derived from type 'BaseScriptObject'.";
                    throw new InvalidCastException(errorText);
                }
                AddRange(list);
            }
        }

        protected IRuntimeBusinessLogicHost Host { get; private set; }

        internal ScriptContext ScriptContext { get; private set; }

        public virtual string AlternativeNameForScript
        {
            get { return NameForScript; }
        }
    }
}
