/*
 * Snapshot of an article's inheritance fields. An entail root passes inheritance to children
 * without pointing at another item. An unghosted ghost keeps its root link but no longer inherits
 * from its parent.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.Helper
{
	internal sealed class BeforeArticleInfo
	{
		public int PageID { get; set; }
		public int ArticleID { get; set; }
		public bool UseInheritanceFromParent { get; set; }
		public bool UseInheritanceToChildren { get; set; }
		public int InheritedFromArticleID { get; set; }
		public int WasCopiedFromArticleID { get; set; }

		public bool HasAnyInheritanceValues { get { return UseInheritanceFromParent || UseInheritanceToChildren || InheritedFromArticleID > 0; } }
		public bool IsEntailRootArticle { get { return UseInheritanceToChildren && !(InheritedFromArticleID > 0); } }
		public bool IsUnghostedGhostArticle { get { return InheritedFromArticleID > 0 && !UseInheritanceFromParent; } }
	}
}
