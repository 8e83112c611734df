/*
 * Wraps a DateTime for scripts. The format method takes .NET format strings, and the default text
 * uses the current culture's short date pattern; the implicit conversion lets a DateTime be
 * returned where the wrapper is expected.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    public sealed class DateTimeScriptObject
    {
        public DateTimeScriptObject(DateTime value)
        {
            Value = value;
        }

        public DateTime Value { get; private set; }

        public string format(string formatString)
        {
            return Value.ToString(formatString);
        }

        public override string ToString()
        {
            return Value.ToShortDateString();
        }

        public static implicit operator DateTimeScriptObject(DateTime value)
        {
            return new DateTimeScriptObject(value);
        }
    }
}
