/*
 * Keeps the order positions of a sequence strictly increasing and persists each position it
 * changes; SafeStoreOrderPosition just runs a supplied store delegate when one is given.
 */
using System.Collections.Generic;
using ZetaAsync;

namespace NorvoFen.LegacyRuntimeBase.Model
{
	public static class OrderPositionHelper
	{
		public delegate void StoreFunctionDelegate();

		public static void SafeStoreOrderPosition (object postExecuteCallback,
		                                           AsynchronousMode asynchronousMode,
		                                           object outputInformation,
		                                           StoreFunctionDelegate storeFunctionDelegate)
		{
			if (storeFunctionDelegate != null)
				storeFunctionDelegate ();
		}

		/// <summary>
		/// Walks items in enumeration order; an item whose position is not above the last kept one
		/// gets last+1 and is saved through StoreOrderPosition with the callback, mode and
		/// userValue. Starting from -1, a negative first position becomes 0. Example: 0, 0, 5, 3
		/// become 0, 1, 5, 6 and true is returned; an already increasing sequence returns false.
		/// </summary>
		public static bool EnsureOrderPositionsSet (IEnumerable<IOrderPosition> items,
		                                            object threadPoolManager = null,
		                                            object postExecuteCallback = null,
		                                            AsynchronousMode asynchronousMode = default(AsynchronousMode),
		                                            object userValue = null)
		{
			bool result = false;
			int lastOrder = -1;
			foreach (IOrderPosition innerOrder in items)
			{
				int currentP = innerOrder.OrderPosition;
				if (currentP <= lastOrder)
				{
					int newOp = lastOrder + 1;
					if (innerOrder.OrderPosition != newOp)
					{
						innerOrder.OrderPosition = newOp;
						innerOrder.StoreOrderPosition (postExecuteCallback, asynchronousMode, userValue);
						result = true;
					}
					lastOrder = newOp;
				}
				else
				{
					lastOrder = currentP;
				}
			}
			return result;
		}
	}
}     
