using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance.Helper
{
    /// <summary>
    /// Defines the before project folder info.
    /// </summary>
    public sealed class BeforeProjectFolderInfo
    {
        /// <summary>
        /// Gets or sets the project folder ID.
        /// </summary>
        /// <value>
        /// The project folder ID.
        /// </value>
        public int ProjectFolderID
        {
            // Snapshot of a project folder, including its inheritance root page ID, taken before a
            // change.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        public bool IsActive
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the article inheritance root page ID.
        /// </summary>
        /// <value>
        /// The article inheritance root page ID.
        /// </value>
        public int ArticleInheritanceRootPageID
        {
            get;
            set;
        }
    }
}
