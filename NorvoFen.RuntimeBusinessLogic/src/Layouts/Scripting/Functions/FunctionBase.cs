/*
 * Base for script functions. Subclasses implement Calculate over an object array, and
 * MakeArguments builds such an array from optional values.
 */
using System.Collections.Generic;
using System.Reflection;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Functions
{
    internal abstract class FunctionBase
    {
        public string Name { get; set; }

        /// <summary>
        /// Collects values up to the first null or Missing.Value and drops everything after it, so
        /// (a, null, b) gives [a]. If the first value is null or missing, the array is empty.
        /// </summary>
        public static object[] MakeArguments(params object[] os)
        {
            List<object> l = new List<object>();

            foreach (object o in os)
            {
                if (o == Missing.Value || o == null)
                {
                    break;
                }

                l.Add(o);
            }

            return l.ToArray();
        }

        public abstract object Calculate(params object[] arguments);

        public override string ToString()
        {
            // Name is lower-cased with invariant culture, and a null Name passes null into the
            // resource format.
            return string.Format(Resources.FunctionBase_ToString_Function___0__, Name?.ToLowerInvariant());
        }
    }
}
