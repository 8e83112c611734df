/*
 * Renders a piece of markup by swapping a fresh RenderInterpreter into the environment's plug-in
 * slot, running a RenderDispatcher over the text, and then putting the previous plug-in back. The
 * dispatcher overload depends on whether the rendering context is empty.
 */
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering;
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core.Interpreter;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Rendering;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Rendering
{
	#region Using directives

	

	#endregion

	/// <summary>
	/// Controller for scripting action: [call]RenderText[/call] 
	/// 
	/// ECMA: var result = Render.RenderText("Hello")
	/// </summary>
	internal sealed class RenderScriptObjectController
	{
		private readonly RenderingContext _context;
		private readonly IRenderEnvironment _environment;
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly IRenderingInputOutputContexts _inputOutputContexts;

		#region Construction

		public RenderScriptObjectController(IRuntimeBusinessLogicHost host, IRenderEnvironment environment, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts ) 
		{
			_host = host;
			_environment = environment;
			_inputOutputContexts = inputOutputContexts;
			_context = context;
		}

		#endregion

		private bool hasRenderingContext { get { return !_context.IsEmpty; } }

		public string RenderText(string text, bool removeInlineEditing)
		{
			var oldInterpreter = _environment.PlugIn;
			// A new interpreter gives the nested render its own ScriptContext and MixInterpreter,
			// so the outer interpreter's scope and finished-page script list are left untouched.
			var innerInterpreter = new RenderInterpreter(_host, _environment.WebProject);
			_environment.PlugIn = innerInterpreter;

			try
			{
				if(hasRenderingContext)
				{
					// The dispatcher does its work in the constructor and rewrites text through
					// the ref parameter. The instance itself is discarded.
					new RenderDispatcher(_host, _environment.Dispatcher, _context, _inputOutputContexts, ref text);
				}
				else
				{
					new RenderDispatcher(_host, _environment.Page, _inputOutputContexts, ref text);
				}
			}
			finally
			{
				// The finally block restores the outer plug-in even when dispatching throws.
				_environment.PlugIn = oldInterpreter;
			}

			_environment.PlugIn = oldInterpreter;

			return removeInlineEditing ? PreviewManager.RemoveInlineEditingPlaceholders(text, true) : text;
		}
	}
}
