/*
 * Evaluates layout formulas and can report which items a formula references. Both public entry
 * points go through doEvaluateFormula, which returns colour and number literals directly and
 * otherwise runs the interpreter under the invariant culture. Item references inside a formula
 * come back through GlobalLayoutScriptFunctions, which clones this controller and calls
 * DoEvaluateFormula one level deeper. checkThrowLevel stops the recursion after level 30.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Engine;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Configuration;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Import;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting
{
	public sealed class LayoutScriptController : IInterpreterUser
	{
		/// <summary>
		/// Levels 0 through 30 run, and level 31 throws.
		/// </summary>
		private const int MaxLevel = 30;
		private readonly LayoutScriptContext _context;
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly Layout _layout;
		private LayoutScriptInterpreter _interpreter;
		/// <summary>
		/// Built on the first evaluation, then shared by this controller and every clone made
		/// afterwards.
		/// </summary>
		private LayoutScriptInformationCollection _scriptInfos;

		public LayoutScriptController(IRuntimeBusinessLogicHost host, Layout layout, LayoutScriptContext context)
		{
			_host = host;
			_layout = layout;
			_context = context;
		}

		/// <summary>
		/// A top-level controller starts at level 0.
		/// </summary>
		public LayoutScriptController(IRuntimeBusinessLogicHost host, Layout layout) : this(host, layout, new LayoutScriptContext(0))
		{
		}

		#region Implementation of IInterpreterUser

		string IInterpreterUser.OnUnescape(string input)
		{
			// Escaped text is passed back unchanged.
			return input;
		}

		#endregion

		public string[] GetAffectedItemNames(string formula)
		{
			// Passing a list forces a new interpreter that records references. The result holds
			// IDs without '@', in first-seen order, and includes nested ones. A literal such as
			// "#ff0000" returns early, so its result is an empty array.
			var touchedItemNames = new List<string>();
			doEvaluateFormula(formula, touchedItemNames);
			return touchedItemNames.ToArray();
		}

		public string EvaluateFormula(string formula)
		{
			// A null list lets an existing interpreter be reused.
			return doEvaluateFormula(formula, null);
		}

		private string doEvaluateFormula(string formula, IList<string> touchedItemNames)
		{
			if (string.IsNullOrEmpty(formula)) return formula;

			RgbColor rgbColor;
			// A colour or number literal is normalised through its ToString without running any
			// script.
			if (ColorTools.TryParseColor(out rgbColor, formula))
				return rgbColor.ToString();

			Number number;
			if (NumberTools.TryParseNumber(out number, formula))
				return number.ToString();

			// The caller's culture is restored in the finally block, even when evaluation throws,
			// while the script itself runs with culture-invariant parsing and formatting.
			var currentCulture = Thread.CurrentThread.CurrentCulture;
			try
			{
				Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
				var result = DoEvaluateFormula(formula, _context, touchedItemNames);
				return result;
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = currentCulture;
			}
		}

		internal string DoEvaluateFormula(string formula, LayoutScriptContext context,  IList<string> touchedItemNames)
		{
			// A whitespace-only formula is returned as it is, not trimmed.
			if (string.IsNullOrEmpty(formula) || formula.Trim().Length <= 0)
				return formula;

			// The depth check comes first, so an over-deep call never builds the collection or the
			// interpreter.
			checkThrowLevel(context.Level);

			if (_scriptInfos == null)
				_scriptInfos = new LayoutScriptInformationCollection(_layout, LayoutElementVisibility.All);

			// The interpreter is created once and again whenever a touched list is passed. It
			// keeps the level of the call that created it, and later calls reuse it.
			if (_interpreter == null || touchedItemNames != null)
				_interpreter = new LayoutScriptInterpreter(_layout, _scriptInfos, this, _host, this, new LayoutScriptContext(context.Level), touchedItemNames);

			_interpreter.SetTextToRun(formula);
			var result = _interpreter.Run();
			return result;
		}

		private static void checkThrowLevel(int level)
		{
			if (level > MaxLevel)
				throw new Exception(string.Format(WebProjectImportResources.LayoutFormulaNestedTooDeep, level));
		}

		/// <summary>
		/// Copies the host, the layout, the level and the script info collection, but not the
		/// interpreter. The nested DoEvaluateFormula therefore builds its own interpreter rather
		/// than calling SetTextToRun on the one that is still running.
		/// </summary>
		public LayoutScriptController Clone()
		{
			return new LayoutScriptController(_host, _layout, _context)
				{
					_scriptInfos = _scriptInfos
				};
		}
	}
}
