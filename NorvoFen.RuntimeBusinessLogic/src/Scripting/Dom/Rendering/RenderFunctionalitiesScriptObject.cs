/*
 * Exposes a "Render" object to scripts that turns markup into rendered output. RenderText hands
 * the text to a new RenderScriptObjectController built from the four dependencies stored at
 * construction. Area builds grid markup from its arguments and sends it through RenderText.
 */
using System;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering;
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Scripting.Engine;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Rendering
{
	#region Using directives

	

	#endregion

	/// <summary>
	/// Provides rendering functionality for scripting.
	/// 
	/// ECMA: Render
	/// </summary>
	[ComVisible(true)]
	public class RenderFunctionalitiesScriptObject : IScriptObject
	{
		private readonly RenderingContext _context;
		private readonly IRenderEnvironment _environment;
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly IRenderingInputOutputContexts _inputOutputContexts;

		#region Construction

		public RenderFunctionalitiesScriptObject(IRuntimeBusinessLogicHost host, IRenderEnvironment environment, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
		{
			_host = host;
			_environment = environment;
			_inputOutputContexts = inputOutputContexts;
			_context = context;
		}

		#endregion

		#region Script object implementation

		public string NameForScript { get { return "Render"; } }

		public string AlternativeNameForScript { get { return NameForScript; } }

		#endregion

		/// <summary>
		/// Null, empty or whitespace-only text comes back unchanged without rendering. Otherwise
		/// each call builds its own controller and passes false, so inline-editing placeholders
		/// stay in the output.
		/// </summary>
		public string RenderText(string text)
		{
			return !string.IsNullOrWhiteSpace(text) ? new RenderScriptObjectController(_host, _environment, _context, _inputOutputContexts).RenderText(text, false) : text;
		}

		/// <summary>
		/// Renders an area (similar to Grid put also for pagelayouts) Param 1 is areaname, Param 2 is grid-template name (Javascript allows 
		/// different ways to pass parameter to method via objecttype/method-chaining/key-value, but clearly a method call with 
		/// Parameter is the best option.
		/// </summary>
		public string Area(object[] args)
		{
			// The first two arguments must both be present and non-null. A missing third argument
			// is allowed.
			if (args.GetValueOrDefault(0, null) == null) throw new ArgumentNullException("args", "Area name is missing.");
			if (args.GetValueOrDefault(1, null) == null) throw new ArgumentNullException("args", "Grid template name is missing.");

			// The grid is always one row with cols 0, and the three values are inserted as given
			// through string.Format. For example, Area(["main", "tpl"]) yields area-name "main",
			// grid-template "tpl" and valid-articlestyle "*", because the third argument defaults
			// to "*".
			var gridMarkup =
				string.Format("<zp:grid type=\"area\">" +
				              "\r\n\t\t\t\t\t\t<zp:param name=\"area-name\" value=\"{0}\" />" +
				              "\r\n\t\t\t\t\t\t<zp:param name=\"rows\" value=\"1\" />" +
				              "\r\n\t\t\t\t\t\t<zp:param name=\"cols\" value=\"0\" />" +
				              "\r\n\t\t\t\t\t\t<zp:param name=\"grid-template\" value=\"{1}\" />" +
				              "\r\n\t\t\t\t\t\t<zp:param name=\"valid-articlestyle\" value=\"{2}\" />" +
				              "\r\n\t\t\t\t\t</zp:grid>", args.GetValueOrDefault(0, null),
				              args.GetValueOrDefault(1, null), args.GetValueOrDefault(2, "*"));

			return RenderText(gridMarkup);
			
		}
	}
}
