using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Common.Collections;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Rendering;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core.Interpreter;

/// <summary>
/// This is the interface that provides infomration about a current content area and/or command scope in a template.
/// </summary>
public interface IScope
{
	/// <summary>
	/// The name of the area or of the command (e.g. "MAIN").
	/// </summary>
	string Name { get; }

	/// <summary>
	/// List of shortcut strings relating to a command.
	/// </summary>
	IList<MyTuple<string, string>> ShortCuts { get; }

	/// <summary>
	/// The RenderLibraryScriptObject instance used by this context.
	/// </summary>
	RenderLibraryScriptObject Library { get; }
}
