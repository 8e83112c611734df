using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Engine;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base {
	/// <summary>
	/// Lists the methods for base classes that can be offered to users for
	/// scripting
	/// </summary>
	[ComVisible(true)]
public abstract class BaseScriptObject : IScriptObject {

	readonly ScriptContext _scriptContext;

	#region Constructor

	/// <summary>
	/// Initializes a new instance of the <see cref="BaseScriptObject"/> class.
	/// </summary>
	/// <param name="scriptContext">The script context.</param>
	protected BaseScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext) {
		Host = host;
		_scriptContext = scriptContext;
	}
	#endregion

	#region Inherited Members

	#region IScriptObject Members

	/// <summary>
	/// Gets the name for scripting.
	/// </summary>
	/// <remarks>
	/// Must be implemented by the subclasses.
	/// </remarks>
	public abstract string NameForScript { get; }

	#endregion

	#endregion

	#region Extended Members

	/// <summary>
	/// Set once in the constructor; subclasses reach the host through it.
	/// </summary>
	protected IRuntimeBusinessLogicHost Host { get; private set; }
	public ScriptContextScriptObject ScriptContext {
		// Each access creates a new wrapper around the same context, so the returned objects
		// should not be compared by reference.
		get { return new ScriptContextScriptObject(RealScriptContext); }
	}
	/// <summary>
	/// Defaults to NameForScript; subclasses override this to give a second name to scripts.
	/// </summary>
	public virtual string AlternativeNameForScript {
		get { return NameForScript; }
	}
	public ScriptContext RealScriptContext {
		get { return _scriptContext; }
	}
	#endregion
}
}
