/*
 * Exposes the layout script engine's global functions through a COM-visible object that the script
 * sees as "GlobalFunctions". Most script functions build a fresh function object named as the
 * script calls it, pass their arguments to Calculate and return its result unchanged. GetValue
 * resolves an item reference through doGetValue. doGetValue records the ID in the caller's touched
 * list, looks the item up in the shared info collection, and returns the user value or the
 * default. If the item's formula still holds script and no user text overrides it, doGetValue
 * evaluates that formula on a cloned controller one level deeper.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Engine;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting
{
	[ComVisible(true)]
	public class GlobalLayoutScriptFunctions : IScriptObject
	{
		private readonly Layout _layout;
		private readonly LayoutScriptController _scriptController;
		private readonly LayoutScriptInformationCollection _scriptInfos;
		/// <summary>
		/// List supplied by the controller, or null when it isn't collecting names. doGetValue
		/// appends each referenced ID to it, including IDs found during nested evaluations.
		/// </summary>
		private readonly IList<string> _touchedItemNames;

		/// <summary>
		/// Each of these 42 names matches a public method of the same name in this class.
		/// </summary>
		internal static readonly string[] GlobalFunctionNames = new[]
			{
				"lighten", "light", "grayscale",
				"darken", "desaturate", "saturate", "spin", "hue", "saturation", "lightness", "hsl", "contrast", "red", "green", "blue", "hsla",
				"alpha", "fade", "fadein", "fadeout", "rgba", "rgb", "mix", "complement",
				"abs", "add", "mul", "ceil", "floor", "formatstring", "hex", "increment", "percentage", "round", "e",
				"rnd", "lt", "eq", "neq", "gt", "gte", "lte"
			};

		public GlobalLayoutScriptFunctions(Layout layout, LayoutScriptInformationCollection scriptInfos, LayoutScriptController scriptController, IList<string> touchedItemNames)
		{
			_layout = layout;
			_scriptInfos = scriptInfos;
			_scriptController = scriptController;
			_touchedItemNames = touchedItemNames;
		}

		#region Implementation of IScriptObject

		public string NameForScript
		{
			get { return "GlobalFunctions"; }
		}

		public string AlternativeNameForScript
		{
			get { return "GlobalFunctions"; }
		}

		public object GetValue(int contextLevel, string itemUniqueID)
		{
			// The engine supplies the current nesting level, which is wrapped so a nested formula
			// evaluation can run at Level + 1.
			return doGetValue(new LayoutScriptContext(contextLevel), _touchedItemNames, itemUniqueID);
		}

		#endregion

		#region Functions

		public object lighten(object o1, object o2)
		{
			var function = new LightenFunction { Name = "lighten" };
			return function.Calculate(new[] { o1, o2 });
		}

		public object darken(object o1, object o2)
		{
			var function = new DarkenFunction { Name = "darken" };
			return function.Calculate(new[] { o1, o2 });
		}

		public object grayscale(object o1)
		{
			var function = new GrayscaleFunction { Name = "grayscale" };
			return function.Calculate(new[] { o1 });
		}

		public object hex(object o1)
		{
			var function = new HexFunction { Name = "hex" };
			return function.Calculate(new[] { o1 });
		}

		public object percentage(object o1)
		{
			var function = new PercentageFunction { Name = "percentage" };
			return function.Calculate(new[] { o1 });
		}

		public object round(object o1)
		{
			var function = new RoundFunction { Name = "round" };
			return function.Calculate(new[] { o1 });
		}

		public object increment(object o1)
		{
			var function = new IncrementFunction { Name = "increment" };
			return function.Calculate(new[] { o1 });
		}

		public object add(object o1, object o2)
		{
			var function = new AddFunction { Name = "add" };
			// From here on, arguments go through FunctionBase.MakeArguments; the earlier functions
			// pass a plain array instead.
			return function.Calculate(FunctionBase.MakeArguments(o1, o2));
		}

		public object mul(object o1, object o2)
		{
			var function = new MulFunction { Name = "mul" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2));
		}

		public object abs(object o1)
		{
			var function = new AbsFunction { Name = "abs" };
			return function.Calculate(FunctionBase.MakeArguments(o1));
		}

		public object ceil(object o1)
		{
			var function = new CeilFunction { Name = "ceil" };
			return function.Calculate(FunctionBase.MakeArguments(o1));
		}

		public object floor(object o1)
		{
			var function = new FloorFunction { Name = "floor" };
			return function.Calculate(FunctionBase.MakeArguments(o1));
		}

		/// <summary>
		/// Accepts one to ten arguments, and all ten slots are handed to MakeArguments in their
		/// given order.
		/// </summary>
		public object formatstring(object o1, [Optional] object o2, [Optional] object o3, [Optional] object o4, [Optional] object o5, [Optional] object o6, [Optional] object o7, [Optional] object o8, [Optional] object o9, [Optional] object o10)
		{
			var function = new FormatStringFunction { Name = "formatstring" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2, o3, o4, o5, o6, o7, o8, o9, o10));
		}

		public object e(object o1)
		{
			var function = new StringFunction { Name = "e" };
			return function.Calculate(new[] { o1 });
		}

		public object contrast(object o1, [Optional]object o2, [Optional]object o3, [Optional]object o4)
		{
			var function = new ContrastFunction { Name = "contrast" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2, o3, o4));
		}

		public object red(object o1, [Optional] object o2)
		{
			var function = new RedFunction { Name = "red" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2));
		}

		public object green(object o1, [Optional]object o2)
		{
			var function = new GreenFunction { Name = "green" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2));
		}

		public object rnd([Optional] object o1, [Optional] object o2)
		{
			var function = new RandomFunction { Name = "rnd" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2));
		}

		public object lt(object o1, object o2)
		{
			var function = new CompareLtFunction { Name = "lt" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2));
		}

		public object eq(object o1, object o2)
		{
			var function = new CompareEqFunction { Name = "eq" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2));
		}

		public object neq(object o1, object o2)
		{
			var function = new CompareNeqFunction { Name = "neq" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2));
		}

		public object gt(object o1, object o2)
		{
			var function = new CompareGtFunction { Name = "gt" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2));
		}

		public object gte(object o1, object o2)
		{
			var function = new CompareGteFunction { Name = "gte" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2));
		}

		public object lte(object o1, object o2)
		{
			var function = new CompareLteFunction { Name = "lte" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2));
		}

		public object blue(object o1, [Optional]object o2)
		{
			var function = new BlueFunction { Name = "blue" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2));
		}

		public object saturate(object o1, object o2)
		{
			var function = new SaturateFunction { Name = "saturate" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2));
		}

		public object desaturate(object o1, object o2)
		{
			var function = new DesaturateFunction { Name = "desaturate" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2));
		}

		public object spin(object o1, object o2)
		{
			// Has no function class of its own, so spin(c, n) gives exactly what hue(c, n) gives.
			return hue(o1, o2);
		}

		public object complement(object o1)
		{
			var function = new ComplementFunction { Name = "complement" };
			return function.Calculate(FunctionBase.MakeArguments(o1));
		}

		public object alpha(object o1, [Optional] object o2)
		{
			var function = new AlphaFunction { Name = "alpha" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2));
		}

		public object fade(object o1, [Optional]object o2)
		{
			var function = new FadeFunction { Name = "fade" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2));
		}

		public object fadein(object o1, [Optional]object o2)
		{
			var function = new FadeInFunction { Name = "fadein" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2));
		}

		public object fadeout(object o1, [Optional]object o2)
		{
			var function = new FadeOutFunction { Name = "fadeout" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2));
		}

		public object hue(object o1, [Optional] object o2)
		{
			var function = new HueFunction { Name = "hue" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2));
		}

		public object saturation(object o1, [Optional] object o2)
		{
			var function = new SaturationFunction { Name = "saturation" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2));
		}

		public object lightness(object o1, [Optional] object o2)
		{
			var function = new LightnessFunction { Name = "lightness" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2));
		}

		public object light(object o1, [Optional] object o2)
		{
			// Uses the same LightnessFunction as lightness, differing only in the Name it is
			// given.
			var function = new LightnessFunction { Name = "light" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2));
		}

		public object hsl(object o1, object o2, object o3)
		{
			var function = new HslFunction { Name = "hsl" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2, o3));
		}

		public object hsla(object o1, object o2, object o3, object o4)
		{
			var function = new HslaFunction { Name = "hsla" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2, o3, o4));
		}

		public object rgb(object o1, object o2, object o3)
		{
			var function = new RgbFunction { Name = "rgb" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2, o3));
		}

		public object rgba(object o1, object o2, [Optional] object o3, [Optional] object o4)
		{
			var function = new RgbaFunction { Name = "rgba" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2, o3, o4));
		}

		public object mix(object o1, object o2, [Optional] object o3)
		{
			var function = new MixFunction { Name = "mix" };
			return function.Calculate(FunctionBase.MakeArguments(o1, o2, o3));
		}

		#endregion

		#region doGetValue

		private object doGetValue(LayoutScriptContext context, IList<string> touchedItemNames, string itemUniqueID)
		{
			// Removes every leading '@', so "@@Header" and "Header" both become "Header".
			var id = itemUniqueID.TrimStart('@');
			// The ID is recorded before the lookup, so a reference to an unknown item still
			// appears in the affected-names list. Contains uses case-sensitive string equality,
			// while the lookup below ignores case.
			if (touchedItemNames != null && !touchedItemNames.Contains(id))
				touchedItemNames.Add(id);

			var item = _scriptInfos.GetItemByUniqueID(id);
			if (item == null)
				return string.Empty;

			var itemFormula = item.LayoutConfigItem.Formula;
			if (ContainsScript(itemFormula))
			{
				// The user value wins only if it is a non-empty string. A null, "" or non-string
				// value, such as a boxed 5 (where "as string" yields null), falls through to
				// evaluating the formula.
				if (item.LayoutUserItem == null || item.LayoutUserItem.Value == null || string.IsNullOrEmpty(item.LayoutUserItem.Value as string))
					return _scriptController.Clone().DoEvaluateFormula(itemFormula, new LayoutScriptContext(context.Level + 1), touchedItemNames);

				return item.LayoutUserItem.Value;
			}

			// Plain values that aren't script: the user value is returned even when it is null,
			// and the configured default is used only when there is no user item at all.
			if (item.LayoutUserItem != null)
				return item.LayoutUserItem.Value;

			return item.LayoutConfigItem.DefaultValue;
		}

		#endregion

		#region ContainsScript

		public static bool ContainsScript(object value)
		{
			if (value == null) return false;
			// A non-null value that isn't a string throws InvalidCastException here.
			var sValue = (string)value;
			if (string.IsNullOrEmpty(sValue) || sValue.Trim().Length <= 0)
				return false;

			if (sValue.IndexOf('@') >= 0)
				return true;

			var idxFunctionStart = sValue.IndexOf('(');
			// Both searches find the first occurrence, so the check only passes when the first ')'
			// comes after the first '('.
			var idxFunctionEnd = sValue.IndexOf(')');
			if (idxFunctionStart >= 0 && idxFunctionEnd > idxFunctionStart)
				return true;

			if (sValue.IndexOf('\'') >= 0)
				return true;

			return false;
		}

		#endregion
	}
}
