namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// If you want to list the child folders of a remote folder, you can use this object.
    /// </summary>
    public class BrowseFolderChildFoldersInformation : BaseInformation
    {
        public string RemoteFolderPath { get; set; }
    }
}
