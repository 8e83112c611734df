using System;

namespace NorvoFen.LegacyRuntimeBase.Sys
{
	/// <summary>
	/// The name under which an enum value appears in templates and files (as 015's attribute of
	/// the same name).
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
	public sealed class SymbolicNameAttribute : Attribute
	{
		public SymbolicNameAttribute(string symbolicName)
		{
			SymbolicName = symbolicName;
		}

		public string SymbolicName { get; private set; }
	}
}
