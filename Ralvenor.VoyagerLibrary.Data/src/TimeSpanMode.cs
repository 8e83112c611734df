namespace Ralvenor.VoyagerLibrary.Data
{
    /// <summary>
    /// The mode used to persist a <see cref="System.TimeSpan"/>
    /// </summary>
    public enum TimeSpanMode
    {
        /// <summary>
        /// Time spans are persisted in their full pseudo-number format
        /// </summary>
        Days,

        /// <summary>
        /// Time spans are persisted converted from their complete value, so even if the days part
        /// is > 0, this part will be included in the persisted value
        /// </summary>
        Hours,

        /// <summary>
        /// Time spans are persisted converted from their complete value, so even if the days part or the hour
        /// part is > 0, these parts will be included in the persisted value
        /// </summary>
        Minutes,

        /// <summary>
        /// Time spans are persisted converted from their complete value, so even if the days part or the hour
        /// part or the minute part is > 0, these parts will be included in the persisted value
        /// </summary>
        Seconds,

        /// <summary>
        /// Time spans are persisted converted from their complete value, so even if the days part or the hour
        /// part or the minute part or the millisecond part is > 0, these parts will be included in the persisted value
        /// </summary>
        Milliseconds,

        /// <summary>
        /// Time spans are persisted using their system tick value
        /// </summary>
        Ticks
    }
}
