/*
 * Wraps an enum value so a combo box shows its description text while comparisons still work on
 * the underlying enum. ToString supplies the display text through StringHelper.GetEnumDescription,
 * while Equals, the operators and GetHashCode all rest on Value. A wrapper therefore equals
 * another wrapper holding the same value, or the bare enum value itself.
 */
using System;
using Ralvenor.VoyagerLibrary.Tools.Text;

namespace NorvoFen.RuntimeGui.MiscTools {
    public sealed class DescriptionEnabledEnumInComboBox {
        public DescriptionEnabledEnumInComboBox(Enum value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return StringHelper.GetEnumDescription(Value, true);
        }

        public override bool Equals(object obj)
        {
            DescriptionEnabledEnumInComboBox other = obj as DescriptionEnabledEnumInComboBox;

            if (!ReferenceEquals(other, null)) {
                return Value.Equals(other.Value);
            }

            // A non-wrapper argument goes straight to Value.Equals, so comparing against the plain
            // enum value also matches.
            return Value.Equals(obj);
        }

        public static bool operator ==(DescriptionEnabledEnumInComboBox a, DescriptionEnabledEnumInComboBox b)
        {
            return a.Equals(b);
        }

        public static bool operator ==(DescriptionEnabledEnumInComboBox a, Enum b)
        {
            return a.Equals(b);
        }

        public static bool operator ==(Enum a, DescriptionEnabledEnumInComboBox b)
        {
            // object.Equals(b, a) calls b.Equals(a) when neither side is null, so the wrapper's
            // Equals runs rather than Enum.Equals, which would not match a wrapper.
            return object.Equals(b, a);
        }

        public static bool operator !=(DescriptionEnabledEnumInComboBox a,
                                       DescriptionEnabledEnumInComboBox b)
        {
            return !a.Equals(b);
        }

        public static bool operator !=(DescriptionEnabledEnumInComboBox a, Enum b)
        {
            return !a.Equals(b);
        }

        public static bool operator !=(Enum a, DescriptionEnabledEnumInComboBox b)
        {
            return !object.Equals(b, a);
        }

        public override int GetHashCode()
        {
            // Hashing Value alone keeps equal wrappers, and a wrapper and its bare enum, in the
            // same hash bucket.
            return Value?. GetHashCode () ?? 0;
        }

        public Enum Value { get; private set; }
    }
}
