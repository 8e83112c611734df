namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// This is the base class of all information objects passed to a publishing engine.
    /// </summary>
    public abstract class BaseInformation
    {
        /// <summary>
        /// The local folder that the local paths lie in; the external engine fills its
        /// $(WebOutputBaseFolder) placeholders from it.
        /// </summary>
        public string LocalRootFolderPath { get; set; }
    }
}
