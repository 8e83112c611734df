// The project's own argument checks of the layout script functions: a function called with the wrong arguments throws.
using System;
using System.Linq;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools
{
    internal static class Guard
    {
        public static void ExpectNumArguments(int expected, int actual, FunctionBase function)
        {
            if (actual != expected) fail(Resources.Guard_ExpectNumArguments_Expected, function, expected, actual);
        }

        public static void ExpectMinArguments(int expected, int actual, FunctionBase function)
        {
            if (actual < expected) fail(Resources.Guard_ExpectMinArguments_Expected, function, expected, actual);
        }

        public static void ExpectMaxArguments(int expected, int actual, FunctionBase function)
        {
            if (actual > expected) fail(Resources.Guard_ExpectMaxArguments_Expected, function, expected, actual);
        }

        public static void ExpectColor(object argument, FunctionBase function)
        {
            if (!ColorTools.IsColor(argument)) fail(Resources.Guard_ExpectColor_Expected, function, argument);
        }

        /// <summary>
        /// Without units any number passes; with units the number's unit must be one of them.
        /// </summary>
        public static void ExpectNumber(object argument, FunctionBase function, params UnitType[] units)
        {
            Number number;
            if (!NumberTools.TryParseNumber(out number, argument)) fail(Resources.Guard_ExpectNumber_Expected1, function, argument);
            if (units.Length > 0 && !units.Contains(number.Type)) fail(Resources.Guard_ExpectNumber_Expected2, function, argument, string.Join(", ", units));
        }

        private static void fail(string format, FunctionBase function, params object[] values)
        {
            throw new ArgumentException(function + ": " + string.Format(format ?? string.Empty, values));
        }
    }
}
