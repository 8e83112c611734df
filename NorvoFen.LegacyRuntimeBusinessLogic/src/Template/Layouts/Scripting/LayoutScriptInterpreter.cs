// Stand-in for the layout formula host: formulas ran as VBScript over COM (see BaseInterpreter), which does not exist here; plain colours and numbers never reach it (LayoutScriptController).
using System.Collections.Generic;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Engine;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting
{
	/// <summary>
	/// Runs a layout formula with the global layout functions in reach.
	/// </summary>
	public sealed class LayoutScriptInterpreter : BaseInterpreter
	{
		public LayoutScriptInterpreter(Layout layout, LayoutScriptInformationCollection scriptInfos, LayoutScriptController scriptController,
			IRuntimeBusinessLogicHost host, IInterpreterUser user, LayoutScriptContext context, IList<string> touchedItemNames)
			: base(host, user)
		{
			Scope = new GlobalLayoutScriptFunctions(layout, scriptInfos, scriptController, touchedItemNames);
			Context = context;
		}

		public LayoutScriptContext Context { get; private set; }
	}
}
