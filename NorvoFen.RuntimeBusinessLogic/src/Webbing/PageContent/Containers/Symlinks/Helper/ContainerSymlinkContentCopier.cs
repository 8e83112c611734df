/*
 * Copies chosen parts of one container onto another, picked by SymlinkCopyMode flags, and persists
 * the destination. The Content flag copies settings, CSS and values and does a full store.
 * OrderPositionAndCo copies the order position.
 */
using System;
using ZetaAsync;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks.Helper
{
	/// <summary>
	/// Also assigns the 'DynamicSettings', but not the values.
	/// </summary>
	public static class ContainerSymlinkContentCopier
	{
		public static void CopyContent(StoreInformation storeInformation, WebContainer destinationContainer, WebContainer copyFromContainer, SymlinkCopyMode copyMode)
		{
			// Both containers are required and are checked before any flag is looked at, so a null
			// argument throws even when no flag is set.
			if (destinationContainer == null) { throw new ArgumentNullException(nameof(destinationContainer)); }
			if (copyFromContainer == null) { throw new ArgumentNullException(nameof(copyFromContainer)); }

			if (copyMode.HasFlag(SymlinkCopyMode.Content))
			{
				destinationContainer.AssignDynamicSettings(copyFromContainer.DynamicSettings);
			}
			if (copyMode.HasFlag(SymlinkCopyMode.OrderPositionAndCo))
				{
				destinationContainer.OrderPosition = copyFromContainer.OrderPosition;
			}
			// With Content set, the full Store is the only write. Without Content, only the order
			// position is stored, if OrderPositionAndCo is set. With neither flag, nothing is
			// copied or written.
			if (copyMode.HasFlag(SymlinkCopyMode.Content))
			{
				destinationContainer.InlineCss = copyFromContainer.InlineCss;
				destinationContainer.CssClass = copyFromContainer.CssClass;
				destinationContainer.AssignValues(copyFromContainer.Values);
				destinationContainer.Store(storeInformation);
			}
			else
			{
				if (copyMode.HasFlag(SymlinkCopyMode.OrderPositionAndCo))
				{
					// This is a position-only store in IndependentSynchronous mode, used when
					// content is not being copied.
					destinationContainer.StoreOrderPosition(new OrderPositionStoreInformation { AsynchronousMode = AsynchronousMode.IndependentSynchronous, StoreInformation = storeInformation });
				}
			}
		}
	}
}
