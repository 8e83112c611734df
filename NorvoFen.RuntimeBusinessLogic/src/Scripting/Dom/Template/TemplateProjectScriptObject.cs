using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Template
{
	/// <summary>
	/// Exposes the template project to JScript under the name "Template", so templates reach the
	/// text template manager through it.
	/// </summary>
	[ComVisible(true)]
	public class TemplateProjectScriptObject : BaseScriptObject
	{
		#region | Construction and assignment |

		private readonly TemplateProject _associatedObject;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="host">Host.</param>
		/// <param name="scriptContext">Script context.</param>
		/// <param name="associatedObject">Associated object caused by this script object.</param>

		public TemplateProjectScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, TemplateProject associatedObject) :
			base(host, scriptContext)
		{
			_associatedObject = associatedObject;
		}

		/// <summary>
		/// Name used when this class is mapped to JScript.
		/// </summary>

		public override string NameForScript
		{
			get { return "Template"; }
		}

		/// <summary>
		/// Get text template manager.
		/// </summary>

		public TextTemplateManagerScriptObject TextTemplateManager
		{
			// A new wrapper is built on every read, so two reads from a script give two distinct
			// objects over the same manager.
			get { return new TextTemplateManagerScriptObject(Host, RealScriptContext, _associatedObject.TextTemplateManager); }
		}

		#endregion
	}
}
