/*
 * Base for script functions. Calculate turns an argument array into a result, and Name feeds
 * ToString. MakeArguments builds an argument array and cuts it off at the first Missing.Value.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
	internal abstract class FunctionBase
	{		
		public abstract object Calculate(params object[] arguments);

		public string Name
		{
			get; set;
		}

		public override string ToString()
		{
			// Name must be set before this is called, or ToLowerInvariant throws.
			return String.Format(Resources.FunctionBase_ToString_Function___0__, Name.ToLowerInvariant());
		}

		/// <summary>
		/// Stops at the first Missing.Value and drops it along with everything after it, so (1,
		/// Missing.Value, 2) gives [1]. Callers can fill absent optional parameters with
		/// Missing.Value.
		/// </summary>
		public static object[] MakeArguments(params object[] os)
		{
			var list = new List<object>();

			foreach (Object o in os)
			{
				if (o == Missing.Value)
				{
					break;
				}
				list.Add(o);
			}

			return list.ToArray();
		}
	}
}
