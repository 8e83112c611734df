/*
 * Renumbers containers so their order positions run 0, 1, 2 in sequence order and persists only
 * those whose position changed. For one new container, that container is stored in full exactly
 * once, and the others store just their position synchronously. For several new ones, containers
 * not yet present are appended by ID before renumbering, and positions are stored on a waitable
 * async thread. A sibling lookup returns the containers after a given one in its page area.
 */
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using ZetaAsync;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers;

/// <summary>
/// A helper class for more convenient handling of the <see cref="WebContainer"/> class.
/// </summary>
public static class WebArticleContainerHelper
{
	#region ArticleContainer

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
					x.StoreOrderPosition(new OrderPositionStoreInformation() { AsynchronousMode = AsynchronousMode.No });
				}
			}

			position++;
		});

		if (!selfStored)
		{
			newContainer.Store();
		}
	}

	public static void EnsureContainersOrderPositionForNewContainers(IEnumerable<WebContainer> containers, IEnumerable<WebContainer> newContainers)
	{
		var containerList = new List<WebContainer>(containers);

		// Append new ones.
		if (!ReferenceEquals(containers, newContainers))
		{
			newContainers?.ForEach(c =>
			{
				// Matching by ID keeps a new container that is already listed in its place instead
				// of adding it twice.
				if (containerList.All(d => d.ID != c.ID))
				{
					containerList.Add(c);
				}
			});
		}

		int position = 0;
		containerList.ForEach(x =>
		{
			if (x.OrderPosition != position)
			{
				x.OrderPosition = position;
				x.StoreOrderPosition(new OrderPositionStoreInformation() { AsynchronousMode = AsynchronousMode.WaitableAsyncThread });
			}

			position++;
		});
	}

	public static WebContainerCollection GetFollowingSiblingsExcludingMe(this WebContainer container)
	{
		// If the container is not found in its area, SkipWhile consumes every item and the result
		// is empty.
		return new WebContainerCollection(
			container
				.Page
				.GetContainers(container.AreaName)
				.SkipWhile(p => p.ID != container.ID).Skip(1)
		);
	}
	#endregion
}
