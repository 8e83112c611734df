/*
 * Carries a PropertySpec and its value to event handlers; Value is writable, so a handler can
 * replace it.
 */
using System;

namespace NorvoFen.RuntimeBase.Sys.Properties
{
    public class PropertySpecEventArgs : EventArgs
    {

        public PropertySpecEventArgs(PropertySpec property, Object val)
        {
            Property = property;
            Value = val;
        }

        public PropertySpec Property { get; }

        public Object Value { get; set; }
    }
}
