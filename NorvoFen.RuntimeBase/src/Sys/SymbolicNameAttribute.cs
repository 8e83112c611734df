/*
 * Maps enum members to alternative names. GetSymbolicName reads the attributes on the member's
 * field and returns the first SymbolicName, or the member's own name when it has none.
 */
using System;

namespace NorvoFen.RuntimeBase.Sys;

[AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
public sealed class SymbolicNameAttribute : Attribute
{
    public SymbolicNameAttribute(string symbolicName)
    {
        SymbolicName = symbolicName;
    }

    private string SymbolicName { get; }

    public static string GetSymbolicName(Enum value)
    {
        var attrs = (SymbolicNameAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(SymbolicNameAttribute), false);
        return attrs.Length == 0
                   ? value.ToString()
                   : attrs[0].SymbolicName;
    }
}
