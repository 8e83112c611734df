/*
 * Finds the enum field named by the value's ToString and returns its TAttribute, or null when the
 * field has none.
 */
using System;
using System.Linq;
using System.Reflection;

namespace NorvoFen.RuntimeBase.Sys;

public static class AttributeExtensions
{
	public static TAttribute GetAttribute<TAttribute> (this Enum enumValue) where TAttribute : Attribute
	{
		return enumValue.GetType ()
						.GetMember (enumValue.ToString ())
						.First ()
						.GetCustomAttribute<TAttribute> ();
	}
}
