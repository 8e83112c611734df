/*
 * Holds an output flavor flag value together with two settings, whether the item is an entry point
 * and whether dependencies must be checked. It can copy itself, clone with a different flavor, and
 * split a combined flavor into one instance per single flavor. Ordering and equality look only at
 * the flavor, so instances differing just in the two booleans count as equal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring
{
    [DebuggerDisplay("Flavor = {OutputFlavor}")]
    public class StoreInformation : ICloneable, IComparable, IComparable<StoreInformation>, IEquatable<StoreInformation>
    {
        /// <summary>
        /// Shared instance carrying the combined flavor value, with IsEntryPoint false and
        /// MustCheckDependencies true.
        /// </summary>
        public static readonly StoreInformation All = new StoreInformation(OutputFlavor.AllFlavors);

        private StoreInformation()
        {
            OutputFlavor = OutputFlavor.OutputFlavor;
            MustCheckDependencies = true;
        }

        public StoreInformation(StoreInformation other)
        {
            copyFrom(other);
        }

        private StoreInformation(StoreInformation other, OutputFlavor outputFlavor)
        {
            copyFrom(other);
            OutputFlavor = outputFlavor;
        }

        public StoreInformation(OutputFlavor outputFlavor)
        {
            OutputFlavor = outputFlavor;
            MustCheckDependencies = true;
        }

        public IEnumerable<OutputFlavor> OutputFlavorArray
        {
            get
            {
                List<OutputFlavor> list = new List<OutputFlavor>();
                // Only the output and preview bits are tested, output first; a value with neither
                // bit set yields an empty array.
                if ((OutputFlavor & OutputFlavor.OutputFlavor) != 0)
                {
                    list.Add(OutputFlavor.OutputFlavor);
                }
                if ((OutputFlavor & OutputFlavor.PreviewFlavor) != 0)
                {
                    list.Add(OutputFlavor.PreviewFlavor);
                }
                return list.ToArray();
            }
        }

        public IEnumerable<StoreInformation> OutputFlavorStoreInformationArray
        {
            get
            {
                // Built lazily, so each enumeration makes fresh copies that keep both booleans but
                // hold one flavor each; output plus preview gives two instances.
                return OutputFlavorArray.Select((OutputFlavor outputFlavor) => new StoreInformation(this, outputFlavor));
            }
        }

        public OutputFlavor OutputFlavor { get; set; }

        public bool IsEntryPoint { get; set; }

        [DefaultValue(true)]
        public bool MustCheckDependencies { get; set; }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public int CompareTo(object obj)
        {
            // A non-StoreInformation argument throws InvalidCastException from the cast.
            return CompareTo((StoreInformation)obj);
        }

        public int CompareTo(StoreInformation other)
        {
            // Order follows the enum's underlying values; a null argument throws here.
            int num = OutputFlavor.CompareTo(other.OutputFlavor);
            if (num == 0)
            {
                return 0;
            }
            return num;
        }

        public bool Equals(StoreInformation other)
        {
            // Same reference short-circuits; otherwise only the flavor is compared.
            return other == this || CompareTo(other) == 0;
        }

        public StoreInformation Clone()
        {
            // The private constructor's defaults are all overwritten by copyFrom.
            StoreInformation storeInformation = new StoreInformation();
            storeInformation.copyFrom(this);
            return storeInformation;
        }

        private void copyFrom(StoreInformation other)
        {
            OutputFlavor = other.OutputFlavor;
            IsEntryPoint = other.IsEntryPoint;
            MustCheckDependencies = other.MustCheckDependencies;
        }

        public StoreInformation Clone(OutputFlavor value)
        {
            // All settings are copied first, then only the flavor is replaced.
            StoreInformation obj = Clone();
            obj.OutputFlavor = value;
            return obj;
        }
    }
}
