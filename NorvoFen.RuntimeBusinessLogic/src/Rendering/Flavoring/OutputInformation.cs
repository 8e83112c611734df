/*
 * Describes which output flavors (Output, Preview or a combination of these flags) something
 * targets, and lets callers split a combined value into one instance per single flavor. Instances
 * copy, compare and test equality only by their OutputFlavor value, so two separate objects with
 * the same flags count as equal.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring
{
	[DebuggerDisplay("Flavor = {OutputFlavor}")]
	public class OutputInformation : ICloneable, IComparable, IComparable<OutputInformation>, IEquatable<OutputInformation>
	{
		/// <summary>
		/// Umfasst alle Ausgabeversionen.
		/// </summary>
		public static readonly OutputInformation All = new OutputInformation()
		{
			OutputFlavor = OutputFlavor.All
		};
		/// <summary>
		/// Only the Output and Preview bits are tested, in that order. For example, Output|Preview
		/// gives [Output, Preview], and a value holding neither bit gives an empty sequence. Any
		/// other bits are dropped.
		/// </summary>
		public IEnumerable<OutputFlavor> OutputFlavorArray
		{
			get
			{
				List<OutputFlavor> result = new List<OutputFlavor>();

				if ((this.OutputFlavor & OutputFlavor.Output) != 0)
					result.Add(OutputFlavor.Output);
				if ((this.OutputFlavor & OutputFlavor.Preview) != 0)
					result.Add(OutputFlavor.Preview);

				return result.ToArray();
			}
		}

		/// <summary>
		/// Liefert aufgespaltene Ausgabeversionen; z.B. wird AllFlavors in die einzelnen
		/// Ausgabeversionen aufgespalten.
		/// </summary>
		public IEnumerable<OutputInformation> OutputFlavorOutputInformationArray
		{
			get
			{
				List<OutputInformation> result = new List<OutputInformation>();

				// Each entry starts as a copy of this instance and then gets one single flavor, so
				// a combined value becomes one instance per recognised bit.
				foreach (OutputFlavor item in OutputFlavorArray)
				{
					result.Add(new OutputInformation(this, item));
				}

				return result.ToArray();
			}
		}
		/// <summary>
		/// Defaults to Output. Clone uses this constructor and then overwrites the flavor through
		/// CopyFrom.
		/// </summary>
		private OutputInformation()
		{
			OutputFlavor = OutputFlavor.Output;
		}
		public OutputInformation(OutputInformation other)
		{
			CopyFrom(other);
		}
		private OutputInformation(OutputInformation other, OutputFlavor outputFlavor)
		{
			CopyFrom(other);
			OutputFlavor = outputFlavor;
		}
		public OutputInformation(OutputFlavor outputFlavor)
		{
			OutputFlavor = outputFlavor;
		}


		public OutputFlavor OutputFlavor { get; set; }

		object ICloneable.Clone()
		{
			return Clone();
		}
		public OutputInformation Clone()
		{
			OutputInformation result = new OutputInformation();
			result.CopyFrom(this);

			return result;
		}

		private void CopyFrom(OutputInformation other)
		{
			OutputFlavor = other.OutputFlavor;
		}

		#region IComparable Members

		public int CompareTo(object obj)
		{
			// Any argument that is not an OutputInformation makes this cast throw
			// InvalidCastException.
			OutputInformation other2 = (OutputInformation)obj;

			return CompareTo(other2);
		}

		public int CompareTo(OutputInformation other)
		{
			// Orders by the enum's underlying value. A null other throws NullReferenceException
			// here, and Equals passes null on to this call when the reference check fails.
			int result = OutputFlavor.CompareTo(other.OutputFlavor);
			if (result != 0)
				return result;

			return 0;
		}

		#endregion
		#region IEquatable<OutputFlavor> Members

		public bool Equals(OutputInformation other)
		{
			return other == this || CompareTo(other) == 0;
		}

		public OutputInformation Clone(OutputFlavor value)
		{
			OutputInformation result = Clone();
			result.OutputFlavor = value;
			return result;
		}

		#endregion
	}
}
