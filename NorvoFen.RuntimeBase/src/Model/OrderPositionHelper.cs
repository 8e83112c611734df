/*
 * Keeps items ordered by a numeric position. It computes a new fractional position for a
 * drag-style move, queues storing of a position on the thread pool, and renumbers sequences whose
 * positions are not strictly increasing. Items are matched by reference, and changed positions are
 * written back through each item's StoreOrderPosition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZetaAsync;
using NorvoFen.RuntimeBase.ThreadPooling;

namespace NorvoFen.RuntimeBase.Model;

public static class OrderPositionHelper
{
	public delegate void StoreFunctionDelegate();

	public static bool TryCalculateMovedOrderPosition(IReadOnlyList<IOrderPositionFloat> orderedItems, IOrderPositionFloat sourceItem, IOrderPositionFloat targetItem, bool insertBeforeTarget, out double orderPosition)
	{
		orderPosition = 0.0;
		int sourceIndex = findIndex(orderedItems, sourceItem);
		if (sourceIndex < 0)
		{
			return false;
		}
		List<IOrderPositionFloat> list = orderedItems.Where((IOrderPositionFloat item) => !object.ReferenceEquals(item, sourceItem)).ToList();
		int insertIndex = 0;
		if (targetItem != null)
		{
			// A target equal to the source is no longer in the reduced list, so it gives false.
			int targetIndex = findIndex(list, targetItem);
			if (targetIndex < 0)
			{
				return false;
			}
			insertIndex = (insertBeforeTarget ? targetIndex : (targetIndex + 1));
		}
		insertIndex = Math.Max(0, Math.Min(insertIndex, list.Count));
		// A move that lands where the item already is reports false: moving B before C in A, B, C
		// gives insert index 1, which equals B's index.
		if (sourceIndex == insertIndex)
		{
			return false;
		}
		IOrderPositionFloat previousItem = ((insertIndex > 0) ? list[insertIndex - 1] : null);
		IOrderPositionFloat nextItem = ((insertIndex < list.Count) ? list[insertIndex] : null);
		if (previousItem == null && nextItem == null)
		{
			return false;
		}
		// The new position lies between its neighbours, or one step past the only neighbour. With
		// A, B, C, D at 1, 2, 3, 4, moving A after C leaves B, C, D, inserts at index 2 and gives
		// (3 + 4) / 2 = 3.5.
		orderPosition = ((previousItem == null) ? (nextItem.OrderPosition - 1.0) : ((nextItem == null) ? (previousItem.OrderPosition + 1.0) : ((previousItem.OrderPosition + nextItem.OrderPosition) / 2.0)));
		return true;
	}

	private static int findIndex(IReadOnlyList<IOrderPositionFloat> items, IOrderPositionFloat item)
	{
		for (int i = 0; i < items.Count; i++)
		{
			if (object.ReferenceEquals(items[i], item))
			{
				return i;
			}
		}
		return -1;
	}

	public static void SafeStoreOrderPosition(OrderPositionStoreInformation information, StoreFunctionDelegate storeFunctionDelegate)
	{
		if (storeFunctionDelegate != null)
		{
			// A null delegate queues nothing; information.AsynchronousMode is passed to the pool
			// as it is.
			ThreadPoolManager.Instance.QueueWorkItem("Storing order position.", information.AsynchronousMode, delegate
			{
				storeFunctionDelegate();
			}, ThreadPoolManager.MakePostExecuteCallback(information.PostExecuteCallback), ThreadQueueWorkItemPriority.Normal);
		}
	}

	public static bool EnsureOrderPositionsSet(IEnumerable<IOrderPositionFloat> items, OrderPositionStoreInformation information)
	{
		bool result = false;
		double previousPosition = -1.0;
		foreach (IOrderPositionFloat item in items)
		{
			double orderPosition = item.OrderPosition;
			// Any item not above its predecessor gets predecessor + 1 and is stored, so positions
			// 0, 0, 5, 3 become 0, 1, 5, 6. Starting at -1 turns a first position at or below -1
			// into 0.
			if (orderPosition <= previousPosition)
			{
				double nextPosition = previousPosition + 1.0;
				if (Math.Abs(item.OrderPosition - nextPosition) > 0.0001f)
				{
					item.OrderPosition = nextPosition;
					item.StoreOrderPosition(information);
					result = true;
				}
				previousPosition = nextPosition;
			}
			else
			{
				previousPosition = orderPosition;
			}
		}
		return result;
	}

	public static bool EnsureOrderPositionsSet(IEnumerable<IOrderPosition> items, OrderPositionStoreInformation orderPositionStoreInformation)
	{
		bool result = false;
		int previousPosition = -1;
		foreach (IOrderPosition item in items)
		{
			int orderPosition = item.OrderPosition;
			// Same renumbering with whole numbers and an exact comparison.
			if (orderPosition <= previousPosition)
			{
				int nextPosition = previousPosition + 1;
				if (item.OrderPosition != nextPosition)
				{
					item.OrderPosition = nextPosition;
					item.StoreOrderPosition(orderPositionStoreInformation);
					result = true;
				}
				previousPosition = nextPosition;
			}
			else
			{
				previousPosition = orderPosition;
			}
		}
		return result;
	}
}
