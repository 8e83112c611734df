namespace NorvoFen.RuntimeBusinessLogic.Webbing
{
    /// <summary>
    /// Indicates the type of the stored informaiton in the BackpackInfo struct.
    /// </summary>
    public enum BackpackInfoType
    {
        /// <summary>
        /// Type is not known yet.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Backpack contain page information.
        /// </summary>
        Page = 1,

        /// <summary>
        /// Backpack contain web page item information.
        /// </summary>
        PageItem = 2,

        /// <summary>
        /// Backpack contain asset information.
        /// </summary>
        Asset = 5
    }
}
