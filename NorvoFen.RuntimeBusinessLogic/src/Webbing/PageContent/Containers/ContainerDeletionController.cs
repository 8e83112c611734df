/*
 * Deletes a container only when it is non-null and holds no paragraphs, and returns whether that
 * delete was issued.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers
{
	public static class ContainerDeletionController
	{
		public static bool CheckDeleteEmptyContainer(WebContainer container)
		{
			var deleted = false;
			if (container != null && container.Paragraphs.Count <= 0)
			{
				container.Delete();
				deleted = true;
			}

			return deleted;
		}
	}
}
