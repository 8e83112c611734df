/*
 * Base for COM-visible objects exposed to scripts, holding the host and the script context given
 * at construction. Subclasses must supply NameForScript, which AlternativeNameForScript returns
 * unless a subclass overrides it.
 */
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Common;
using NorvoFen.RuntimeBusinessLogic.Scripting.Engine;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base
{
    [ComVisible(true)]
    public abstract class BaseScriptObject : IScriptObject
    {
        private readonly ScriptContext _scriptContext;

        protected BaseScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext)
        {
            Host = host;
            _scriptContext = scriptContext;
        }

        protected IRuntimeBusinessLogicHost Host { get; private set; }
        // ------------------------------------------------------------
        // public scripting interface
        // ------------------------------------------------------------
        public ScriptContextScriptObject ScriptContext { get { return new ScriptContextScriptObject(RealScriptContext); } }

        #region public virtual string AlternativeNameForScript
        public virtual string AlternativeNameForScript
        {
            get
            {
                return NameForScript;
            }
        }
        #endregion

        // ------------------------------------------------------------
        // public method
        // ------------------------------------------------------------
        #region public abstract string NameForScript
        public abstract string NameForScript
        {
            get;
        }
        #endregion

        /// <summary>
        /// Returns the stored context itself. The ScriptContext property instead builds a new
        /// ScriptContextScriptObject wrapper around this context on every read, so two reads give
        /// two different wrapper objects.
        /// </summary>
        public ScriptContext RealScriptContext
        {
            get { return _scriptContext; }
        }
    }
}
