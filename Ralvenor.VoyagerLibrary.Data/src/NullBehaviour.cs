namespace Ralvenor.VoyagerLibrary.Data
{
    /// <summary>
    /// Specifies how <i>null</i> values are handled when translating from SQL/DataSet/... to native .NET objects and vice versa
    /// </summary>
    public enum NullBehaviour
    {
        /// <summary>
        /// <see cref="System.DBNull"/> and <i>null</i> are regarded as the same during a conversion.
        /// </summary>
        ConvertNullToDBNull = 0,

        /// <summary>
        /// Both <see cref="System.DBNull"/> and <i>null</i> are handled without any conversion, essentially returning
        /// the type's default value when conversion fails.
        /// </summary>
        NoConversion = 1,

        /// <summary>
        /// Anything regarded as null is also converted to an empty string
        /// </summary>
        ConvertNullToEmptyString = 2,

        /// <summary>
        /// Empty <see cref="string"/>s are converted to <see cref="System.DBNull.Value"/>
        /// </summary>
        ConvertEmptyStringToDBNull = 3,

        /// <summary>
        /// Similiar to <see cref="ConvertNullToDBNull"/> except that empty <see cref="System.Guid"/>s 
        /// are also converted to <see cref="System.DBNull.Value"/>
        /// </summary>
        ConvertEmptyGuidToDBNull = 4,

        /// <summary>
        /// Similiar to <see cref="ConvertNullToDBNull"/> except that zero values of integer types
        /// are also converted to <see cref="System.DBNull.Value"/>
        /// </summary>
        ConvertZeroIntToDBNull = 5,

        // Further names that the callers use for the values above.
        ConvertToDBNull = ConvertNullToDBNull,
        LeaveNull = NoConversion,
        DBNullOnEmptyString = ConvertEmptyStringToDBNull,
        ConvertEmptyStringIntoDBNull = ConvertEmptyStringToDBNull,
        SaveEmptyStringAsDbNull = ConvertEmptyStringToDBNull,
        DBNull = ConvertZeroIntToDBNull,
        ConvertZeroIntoDBNull = ConvertZeroIntToDBNull,
        DBNullOnZero = ConvertZeroIntToDBNull,
        ZeroAsNull = ConvertZeroIntToDBNull,
        DBNullIfLessThanOrEqualToZero = ConvertZeroIntToDBNull,
        DBNullWhenZeroOrNegative = ConvertZeroIntToDBNull
    }
}
