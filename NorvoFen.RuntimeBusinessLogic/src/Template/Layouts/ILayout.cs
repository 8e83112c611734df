namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts
{
    /// <summary>
    /// FeaturePriority is compared between layouts; a higher value resolves first. A protected
    /// layout uses no ILayoutScript.
    /// </summary>
    public interface ILayout
    {
        /// <summary>
        /// If TRUE the layout does not allow modification, which means that no <see cref="ILayoutScript"/> is in use. Sample: a design-only layout.
        /// </summary>
        bool IsProtected { get; }
        /// <summary>
        /// Priority for features of the layout script engine. The higher value means the layout is resolve earlier.
        /// </summary>
        int FeaturePriority { get; }
        /// <summary>
        /// The layout name for GUI purpose.
        /// </summary>
        string LayoutName { get; }
        /// <summary>
        /// The layout folder name on the filesystem.
        /// </summary>
        string LayoutFolderName { get; }
        /// <summary>
        /// The layout ID value
        /// </summary>
        string ID { get; }
    }
}
