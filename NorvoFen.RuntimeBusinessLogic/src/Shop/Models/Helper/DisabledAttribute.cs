/*
 * Marks enum members as disabled; IsDisabled finds the member's field by reflection and reports
 * whether it carries this attribute, treating null as not disabled.
 */
using System;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Helper;

[AttributeUsage(AttributeTargets.All, Inherited = false)]
public sealed class DisabledAttribute : Attribute
{
    public static bool IsDisabled(Enum value)
    {
        if (value is null)
        {
            return false;
        }

        return value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DisabledAttribute), false).Any();
    }
}
