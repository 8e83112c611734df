/*
 * Wraps a list of script objects in an ArrayList that scripts can reach through COM, and keeps the
 * host and script context with the items. Subclasses hand an already converted list to the
 * constructor, which copies it in. Subclasses must supply NameForScript; AlternativeNameForScript
 * returns it unless overridden.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Engine;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base {
    [ComVisible(true)]
    public abstract class BaseCollectionScriptObject : ArrayList, IScriptObject {
        public abstract string NameForScript {
            get;
        }

        protected BaseCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, IList list) {
            Host = host;
            ScriptContext = scriptContext;

            // A null or empty list leaves the collection empty. Only element 0 is type-checked: if
            // it is not a BaseScriptObject, the constructor throws InvalidCastException before
            // anything is added, and the remaining elements are added without a check.
            if (list != null && list.Count > 0) {
                if (!(list[0] is BaseScriptObject)) {
                    throw new InvalidCastException("Element is not derived from type 'BaseScriptObject'.");
                }

                base.AddRange(list);
            }
        }

        protected IRuntimeBusinessLogicHost Host { get; private set; }

        internal ScriptContext ScriptContext { get; private set; }

        public virtual string AlternativeNameForScript {
            get { return NameForScript; }
        }
    }
}
