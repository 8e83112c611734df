namespace Ralvenor.VoyagerLibrary.Data
{
    /// <summary>
    /// Specifies in which mode a certain enum-value is persisten
    /// </summary>
    public enum EnumMode
    {
        /// <summary>
        /// The enum value is persisted using their string value
        /// </summary>
        /// <remarks>Example: Read will be "Read", ReadSharing will be "ReadSharing" and so on</remarks>
        String = 0,

        /// <summary>
        /// The enum value is persisted using their integer value
        /// </summary>
        /// <remarks>Example: Read is 0, ReadSharing is 1 and so on</remarks>
        Integer = 1,

        /// <summary>
        /// The enum value is persisted using their value as it is present in an associated "EnumAttribute"
        /// </summary>
        AttributeString = 2,

        // Further names that the callers use for the values above.
        ReadByName = String,
        ValueFromName = String,
        IntegerValue = Integer,
        EnumByValue = Integer,
        ValueStrict = Integer
    }
}
