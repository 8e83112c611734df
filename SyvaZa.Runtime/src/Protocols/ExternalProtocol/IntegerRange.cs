using System;

namespace SyvaZa.Runtime.Protocols.ExternalProtocol
{
    /// <summary>
    /// Integer range for start file success result codes
    /// </summary>
    public class IntegerRange : ICloneable
    {
        /// <summary>
        /// A new range starts at 0 to 0.
        /// </summary>
        public IntegerRange()
        {
        }

        /// <summary>
        /// No order is enforced between start and end. If start is greater than end, the range is
        /// taken as it is given.
        /// </summary>
        public IntegerRange(int start, int end)
        {
            Start = start;
            End = end;
        }

        /// <summary>
        /// Start value
        /// </summary>
        public int Start { get; set; }

        /// <summary>
        /// End value
        /// </summary>
        public int End { get; set; }

        #region Implementation of ICloneable
        /// <summary>
        /// Clone range
        /// </summary>
        /// <returns>New range instance</returns>
        public object Clone()
        {
            // A clone is a separate instance with the same Start and End values.
            return new IntegerRange().CopyFrom(this);
        }

        /// <summary>
        /// Copy from other instance
        /// </summary>
        /// <param name="source">Source</param>
        /// <returns>This instance</returns>
        public IntegerRange CopyFrom(IntegerRange source)
        {
            // Both values are copied by value, so later changes to the source do not affect this
            // range.
            Start = source.Start;
            End = source.End;
            return this;
        }
        #endregion
    }
}
