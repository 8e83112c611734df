/*
 * Wraps a render page for scripts with an empty script name and no members beyond those of the
 * base script object.
 */
#region

using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Rendering
{
	/// <summary>
	/// Zusammenfassung für RenderPageScriptObject.
	/// </summary>
	[ComVisible(true)]
	public class RenderPageScriptObject : BaseScriptObject
	{
		readonly RenderPage _associatedObject;

		/// <summary>
		/// The constructor is protected, so only derived classes create instances and hand over the
		/// page they wrap.
		/// </summary>
		protected RenderPageScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, RenderPage associatedObject) : base(host, scriptContext)
		{
			this._associatedObject = associatedObject;
		}

		public override string NameForScript
		{
			get { return string.Empty; }
		}
	}
}
