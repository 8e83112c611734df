/*
 * Base type for script functions: each subclass implements Calculate over an argument array, and
 * Name is used for display. MakeArguments builds that array and cuts it at the first
 * Missing.Value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
	abstract class FunctionBase
	{
		#region Properties

		public string Name
		{
		  get;
		  set;
		}

		#endregion

		#region Methods

		public override string ToString()
		{
			// Name must be set before this is called, because it is lower-cased without a null
			// check.
			return string.Format(NorvoFen.RuntimeBusinessLogic.Properties.Resources.FunctionBase_ToString_Function___0__, Name.ToLowerInvariant());
		}


		public abstract object Calculate(params object[] arguments);


		public static object[] MakeArguments(params object[] os)
		{
		  var result = new List<object>();
			foreach (var o in os)
			{
				// Everything from the first Missing.Value on is dropped, so (a, Missing.Value, b)
				// gives [a].
				if (o == Missing.Value)
				{
					break;
				}
				result.Add(o);
			}

			return result.ToArray();
		}
		#endregion
	}
}
