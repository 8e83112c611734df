/*
 * Abstract base for interpreter scopes, exposed to COM. It keeps the host and the parent
 * RenderInterpreter. Subclasses supply the render and library script objects, the name and the
 * shortcuts. Scripts meant to run once the page is finished are gathered in the parent's shared
 * list, so every scope of one interpreter adds to the same list.
 */
#region

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Rendering;
using Ralvenor.VoyagerLibrary.Common.Collections;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core.Interpreter
{
	[ComVisible(true)]
	public abstract class BaseScope : IScope
	{
		private readonly RenderInterpreter _parent;

		#region Properties

		protected IRuntimeBusinessLogicHost Host { get; private set; }

		public virtual String DebugInfo
		{
			// By default reports only the runtime type name.
			get { return String.Format("Type: '{0}'.", GetType().Name); }
		}

		#endregion

		#region Constructors

		protected BaseScope(IRuntimeBusinessLogicHost host, RenderInterpreter parent)
		{
			this.Host = host;
			_parent = parent;
		}

		#endregion

		#region IScope Members

		public abstract RenderFunctionalitiesScriptObject Render { get; }
		public abstract bool HasPageItem { get; }
		public abstract RenderLibraryScriptObject Library { get; }
		public abstract string Name { get; }
		public abstract IList<MyTuple<string, string>> ShortCuts { get; }

		#endregion

		public void AddScriptToRunOnFinishedPage(String scriptText)
		{
			// Null or empty text is ignored. Text that is already present, compared by exact
			// string, is added only once.
			if (!String.IsNullOrEmpty(scriptText) && !_parent.ScriptsToRunOnFinishedPage.Contains(scriptText))
			{
				_parent.ScriptsToRunOnFinishedPage.Add(scriptText);
			}
		}
	}
}
