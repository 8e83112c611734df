/*
 * Keeps container order positions gapless and finds neighbouring containers in a page area. The
 * renumbering methods walk a container list in its given order, assign 0, 1, 2 and so on, and
 * write only the positions that changed. The single-container variants also make sure the new
 * container itself is stored once. The neighbour lookups load the area's containers ordered by
 * position and locate the given container by ID.
 */
using MoreLinq;
using ZetaAsync;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Common;

public static class WebArticleContainerHelper {

    /// <summary>
    /// Writes order positions synchronously. If the new container's position changes, it is fully
    /// stored inside the loop; otherwise, or when it is absent from the list, it is stored after
    /// the loop, so either way it is stored exactly once. Setting newContainer's position as well
    /// covers a list entry that is a separate object with the same ID.
    /// </summary>
    public static void EnsureContainersOrderPositionForNewContainer (StoreInformation storeInformation, WebContainerCollection containers, WebContainer newContainer) {
        bool selfStored = false;
        int position = 0;
        containers.ForEach(delegate (WebContainer x) {
            if (x.OrderPosition != position) {
                x.OrderPosition = position;
                if (x.ID == newContainer.ID) {
                    selfStored = true;
                    newContainer.OrderPosition = position;
                    newContainer.Store(storeInformation);
                } else {
                    x.StoreOrderPosition(new OrderPositionStoreInformation {
                        AsynchronousMode = AsynchronousMode.False,
                        StoreInformation = storeInformation
                    });
                }
            }
            position++;
        });

        if (!selfStored) {
            newContainer.Store(storeInformation);
        }
    }

    /// <summary>
    /// New containers missing from the list by ID are appended after the existing ones, then all
    /// are renumbered with asynchronous position writes only. Example: existing containers at 0 and
    /// 2 plus a new one at 5 become 0, 1, 2, and the second and third are written. Containers whose
    /// position already matches are not written here at all.
    /// </summary>
    public static void EnsureContainersOrderPositionForNewContainers (StoreInformation storeInformation, IEnumerable<WebContainer> containers, IEnumerable<WebContainer> newContainers) {
        if (containers == null) {
            return;
        }

        var containerList = new List<WebContainer>(containers);
        if (!ReferenceEquals(containers, newContainers) && newContainers != null) {
            newContainers.ForEach(delegate (WebContainer c) {
                if (containerList
                .All(delegate (WebContainer d) {
                    return d.ID != c.ID;
                })) {
                    containerList.Add(c);
                }
            });
        }

        int position = 0;
        containerList.ForEach(delegate(WebContainer x) {
            if (x.OrderPosition != position) {
                x.OrderPosition = position;
                x.StoreOrderPosition(new OrderPositionStoreInformation {
                    AsynchronousMode = AsynchronousMode.True,
                    StoreInformation = storeInformation
                });
            }
            position++;
        });
    }

    /// <summary>
    /// Returns the containers after this one in its page area. When the ID is not found, SkipWhile
    /// consumes everything and the sequence is empty. Example: for A, B, C and container B, the
    /// result is C.
    /// </summary>
    public static WebContainerCollection GetFollowingSiblingsExcludingMe (this WebContainer container) {
        var containers = container.Page?.GetContainers(container.AreaName);
        return new WebContainerCollection(containers?.SkipWhile(delegate (WebContainer p) {
            return p.ID != container.ID;
        }).Skip(1));
    }

}

public static class WebContainerHelper {

    /// <summary>
    /// Pairs each container of the page area with its zero-based index and returns the one just
    /// before the match. The result is null when the container is first or is not in the area.
    /// </summary>
    public static WebContainer PreviousContainer (this WebContainer container) {
        var allConts = MoreLinq.Extensions.IndexExtension.Index(container.WebProject.ContainerManager.GetContainersForPageAndArea(container.PageID, container.AreaName)).ToList();

        return allConts
        .Where(delegate (KeyValuePair<int, WebContainer> pair) {
            return pair.Value.ID == container.ID;
        })
        .Select(delegate (KeyValuePair<int, WebContainer> pair) {
            if (pair.Key <= 0) {
                return null;
            }

            return allConts[pair.Key - 1].Value;
        })
        .FirstOrDefault();
    }

    /// <summary>
    /// Same renumbering as the helper above, except that other containers' positions are written
    /// asynchronously.
    /// </summary>
    public static void EnsureContainersOrderPositionForNewContainer (StoreInformation storeInformation, WebContainerCollection containers, WebContainer newContainer) {
        bool selfStored = false;
        int position = 0;
        containers.ForEach(delegate (WebContainer x) {
            if (x.OrderPosition != position) {
                x.OrderPosition = position;
                if (x.ID == newContainer.ID) {
                    selfStored = true;
                    newContainer.OrderPosition = position;
                    newContainer.Store(storeInformation);
                } else {
                    x.StoreOrderPosition(new OrderPositionStoreInformation {
                        AsynchronousMode = AsynchronousMode.True,
                        StoreInformation = storeInformation
                    });
                }
            }
            position++;
        });

        if (!selfStored) {
            newContainer.Store(storeInformation);
        }
    }

}
