/*
 * Finds a container's predecessor within its page area. It also renumbers a collection to
 * positions 0, 1, 2, storing the new container in full and the other containers' positions on a
 * waitable async thread.
 */
using System.Linq;
using MoreLinq;
using ZetaAsync;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers;

/// <summary>
/// A helper class for more convenient handling of the <see cref="WebContainer"/> class.
/// </summary>
public static class WebContainerHelper
{
	#region Container

	public static WebContainer PreviousContainer(this WebContainer container)
	{
		var inds = container.WebProject.ContainerManager.GetContainersForPageAndArea(container.PageID, container.AreaName).Index().ToList();
		foreach(var ind in inds)
		{
			if(ind.Value.ID == container.ID)
			{
				// The first container in the area (index 0) has no predecessor; a container not
				// found at all also ends in null.
				if(ind.Key <= 0)
				{
					return null;
				}
				var prevCont = inds[ind.Key - 1];
				return prevCont.Value;
			}
		}

		return null;
	}

	public static void EnsureContainersOrderPositionForNewContainer(WebContainerCollection containers, WebContainer newContainer)
	{
		bool selfStored = false;
		int position = 0;
		containers.ForEach(x =>
		{
			if (x.OrderPosition != position)
			{
				x.OrderPosition = position;
				if (x.ID == newContainer.ID)
				{
					selfStored = true;
					newContainer.Store();
				}
				else
				{
					x.StoreOrderPosition(new OrderPositionStoreInformation() { AsynchronousMode = AsynchronousMode.WaitableAsyncThread });
				}
			}

			position++;
		});

		// The new container is stored even when its position was already right or it is absent
		// from the collection.
		if (!selfStored)
		{
			newContainer.Store();
		}
	}
	#endregion
}
