using System;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance.Helper
{
    /// <summary>
    /// Defines the before page info.
    /// </summary>
    [Serializable]
    internal sealed class BeforePageInfo
    {
        /// <summary>
        /// Gets or sets page ID.
        /// </summary>
        /// <value>
        /// The page ID.
        /// </value>
        public int PageID
        {
            // Snapshot of a page's placement and state, serializable so it can be kept and
            // compared with later state.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the parent page ID.
        /// </summary>
        /// <value>
        /// The parent page ID.
        /// </value>
        public int ParentPageID
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the project folder ID.
        /// </summary>
        /// <value>
        /// The project folder ID.
        /// </value>
        public int ProjectFolderID
        {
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
        /// Gets or sets the cloned from page ID.
        /// </summary>
        /// <value>
        /// The cloned from page ID.
        /// </value>
        public int ClonedFromPageID
        {
            get;
            set;
        }
    }
}
