using System;
using System.Reflection;


namespace NorvoFen.RuntimeBase.Code.Sys
{
	/// <summary>
	/// Attribute used to define the symbolic name to store in the dbm file so we
	/// are no longer bound to the enum value.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
		public sealed class SymbolicNameAttribute : Attribute
	{
		private readonly string _symbolicName;	//holds the StringValue for a value in an enum.

		/// <summary>
		/// Creates a new <see cref="SymbolicNameAttribute"/> instance.
		/// </summary>
		/// <param name="symbolicName"></param>
		public SymbolicNameAttribute(string symbolicName)
		{
			_symbolicName = symbolicName;
		}

		public static string GetSymbolicName(Enum value)
		{
			// value must be a single defined member. A combined flag or an undefined number has no
			// field of that name, so fi is null and the next call throws.
			FieldInfo fi = value.GetType().GetField(value.ToString());

			SymbolicNameAttribute[] attributes =
				(SymbolicNameAttribute[])fi.GetCustomAttributes(
					typeof(SymbolicNameAttribute),
					false);

			if (attributes != null && attributes.Length > 0)
			{
				// AllowMultiple is true, but only the first attribute found is used.
				return attributes[0].SymbolicName;
			}
			// Members without the attribute fall back to their enum name, which ties stored data
			// to that name.
			return value.ToString();
		}

		/// <summary>
		/// Gets the symbolic name.
		/// </summary>
		/// <value>The symbolic name attached to the member.</value>
		public string SymbolicName
		{
			get { return _symbolicName; }
		}
	}
}
