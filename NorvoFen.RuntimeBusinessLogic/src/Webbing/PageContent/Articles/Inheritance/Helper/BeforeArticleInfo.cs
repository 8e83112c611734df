using System.Xml.Serialization;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance.Helper
{
    /// <summary>
    /// Defines the before article info.
    /// </summary>
    internal sealed class BeforeArticleInfo
    {
        /// <summary>
        /// Gets or sets the page ID.
        /// </summary>
        /// <value>
        /// The page ID.
        /// </value>
        public int PageID
        {
            // Snapshot of an article's inheritance fields taken before a change.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the article ID.
        /// </summary>
        /// <value>
        /// The article ID.
        /// </value>
        public int ArticleID
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use inheritance from parent].
        /// </summary>
        /// <value>
        /// <c>true</c> if [use inheritance from parent]; otherwise, <c>false</c>.
        /// </value>
        public bool UseInheritanceFromParent
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use inheritance to children].
        /// </summary>
        /// <value>
        /// <c>true</c> if [use inheritance to children]; otherwise, <c>false</c>.
        /// </value>
        public bool UseInheritanceToChildren
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the inherited from article ID.
        /// </summary>
        /// <value>
        /// The inherited from article ID.
        /// </value>
        public int InheritedFromArticleID
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the was copied from article ID.
        /// </summary>
        /// <value>
        /// The was copied from article ID.
        /// </value>
        public int WasCopiedFromArticleID
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a value indicating whether this instance has any inheritance values.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has any inheritance values; otherwise, <c>false</c>.
        /// </value>
        public bool HasAnyInheritanceValues
        {
            get
            {
                // Any of the three inheritance markers is enough; an InheritedFromArticleID of
                // zero or below means none.
                return this.UseInheritanceFromParent || 
                       this.UseInheritanceToChildren || 
                       this.InheritedFromArticleID > 0;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is entail root article.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is entail root article; otherwise, <c>false</c>.
        /// </value>
        public bool IsEntailRootArticle
        {
            get
            {
                // A root article passes inheritance on without itself inheriting from anything.
                return this.UseInheritanceToChildren && !(this.InheritedFromArticleID > 0);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is unghosted ghost article.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is unghosted ghost article; otherwise, <c>false</c>.
        /// </value>
        public bool IsUnghostedGhostArticle
        {
            get
            {
                // Still records its source but no longer follows the parent, so it behaves as its
                // own article.
                return this.InheritedFromArticleID > 0 && !this.UseInheritanceFromParent;
            }
        }
    }
}
