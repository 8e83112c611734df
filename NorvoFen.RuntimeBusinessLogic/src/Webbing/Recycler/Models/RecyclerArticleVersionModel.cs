/*
 * Declares an empty model class with no members.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Models;

public sealed class RecyclerArticleVersionModel
{
	
}
