/*
 * Base for interpreter scopes, the objects scripts see while rendering. It holds the host and the
 * owning RenderInterpreter, whose list of finished-page scripts every scope shares. Subclasses
 * supply the name, script shortcuts and render and library objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Rendering;
using Ralvenor.VoyagerLibrary.Common.Collections;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core.Interpreter {
    [ComVisible(true)]
    public abstract class BaseScope : IScope {
        private readonly RenderInterpreter _parent;


        protected BaseScope(IRuntimeBusinessLogicHost host, RenderInterpreter parent) {
            Host = host;
            this._parent = parent;
        }

        public virtual string DebugInfo {
            get { return string.Format("Type: '{0}'.", GetType().Name); }
        }

        #region IScope Members

        public abstract RenderFunctionalitiesScriptObject Render { get; }

        /// <summary>
        /// Empty text is ignored, and text already in the parent's list is not added again. Each
        /// distinct script therefore appears once, however many scopes register it.
        /// </summary>
        public void AddScriptToRunOnFinishedPage(string scriptText) {
            if (!string.IsNullOrEmpty(scriptText) && !this._parent.ScriptsToRunOnFinishedPage.Contains(scriptText)) {
                this._parent.ScriptsToRunOnFinishedPage.Add(scriptText);
            }
        }

        public abstract bool HasPageItem { get; }

        protected IRuntimeBusinessLogicHost Host { get; private set; }

        public abstract RenderLibraryScriptObject Library { get; }
        public abstract string Name {
            get;
        }
        public abstract IList<MyTuple<string, string>> ShortCuts {
            get;
        }

        #endregion
    }
}
