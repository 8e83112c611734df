/*
 * Exposes a template project to scripts as "Template", with access to its text template manager.
 */
#region

using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Template
{
	[ComVisible(true)]
	public class TemplateProjectScriptObject : BaseScriptObject
	{
		private readonly TemplateProject _associatedObject;

		public TemplateProjectScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, TemplateProject associatedObject) : base(host, scriptContext)
		{
			this._associatedObject = associatedObject;
		}

		public override string NameForScript
		{
			get { return "Template"; }
		}

		public TextTemplateManagerScriptObject TextTemplateManager
		{
			// Each read builds a new wrapper around the project's current TextTemplateManager,
			// sharing this object's host and script context.
			get { return new TextTemplateManagerScriptObject(base.Host, RealScriptContext, this._associatedObject.TextTemplateManager); }
		}
	}
}
