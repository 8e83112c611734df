namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// If you want to know whether a remote file exists, you can use this object.
    /// </summary>
    public class FileExistsInformation : BaseInformation
    {
        /// <summary>
        /// The remote file path.
        /// </summary>
        public string RemoteFilePath { get; set; }
    }
}
