using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Paragraphs
{
	/// <summary>
	/// Interface for web paragraphs, aka content areas.
	/// </summary>
	public interface IWebParagraph
	{
		/// <summary>
		/// The database ID.
		/// </summary>
		int DatabaseID { get; }
		/// <summary>
		/// Where is this paragraph located on the page? Used for sorting.
		/// </summary>
		int OrderPosition { get; }
		/// <summary>
		/// The columns.
		/// </summary>
		IWebParagraphColumn[] GetColumns(ArticleActiveMode activeMode);
	}
}
