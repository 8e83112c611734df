namespace NorvoFen.RuntimeBusinessLogic.Webbing
{
    /// <summary>
    /// Describes an object type.
    /// </summary>
    public enum ObjectType
    {
        /// <summary>
        /// Unknown object type.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// WebPage
        /// </summary>
        Page = 1,
        /// <summary>
        /// Article
        /// </summary>
        Article = 2,
        /// <summary>
        /// Form
        /// </summary>
        Form = 3,
        /// <summary>
        /// Image
        /// </summary>
        Image = 4,
        /// <summary>
        /// File
        /// </summary>
        File = 5,
        /// <summary>
        /// Folder
        /// </summary>
        Folder = 6,
        /// <summary>
        /// Webproject folder.
        /// </summary>
        ProjectFolder = 7
    }
}
