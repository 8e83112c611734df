/*
 * Abstract base for image operations that can both change an image and record themselves in a
 * shared StoreController so they can be replayed later. Each call passes an
 * ImageOperationApplyStoreBehaviour. Subclasses call CheckStore first, which may clear the store
 * and says whether to record, and then WantApply, which says whether to change the image. Replay
 * rebuilds the effect from a stored information record alone.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using NorvoFen.ImageEditing.Core.Store;

namespace NorvoFen.ImageEditing.Core.ImageOperations
{
	/// <summary />
	[DebuggerDisplay("Name = {InternalName}, is dimension changing = {IsDimensionChanging}")]
	public abstract class BaseImageOperation
	{
		/// <summary />
		protected BaseImageOperation(StoreController storeController)
		{
			StoreController = storeController;
		}

		/// <summary />
		protected StoreController StoreController { get; }

		/// <summary />
		public ImageOperationStoreInformation LastStoredOperation { get; protected set; }

		/// <summary />
		public abstract string InternalName { get; }

		/// <summary />
		public abstract bool IsDimensionChanging { get; }

		/// <summary />
		public abstract Image Replay(Image image, bool useEmbeddedColorManagement, ImageOperationStoreInformation information);

		/// <summary />
		public abstract SortSuggestion SortSuggestion { get; }

		/// <summary>
		/// True when the behaviour records the operation; the two reset behaviours clear the store
		/// first.
		/// </summary>
		protected bool CheckStore(ImageOperationApplyStoreBehaviour storeOperation)
		{
			if (storeOperation is ImageOperationApplyStoreBehaviour.RemoveAndStoreAll or ImageOperationApplyStoreBehaviour.ApplyStoreReset)
			{
				StoreController.Clear();
			}
			return storeOperation is ImageOperationApplyStoreBehaviour.StoreOnly or ImageOperationApplyStoreBehaviour.ApplyAndStore or ImageOperationApplyStoreBehaviour.RemoveAndStoreAll or ImageOperationApplyStoreBehaviour.ApplyStoreReset;
		}

		/// <summary>
		/// True when the behaviour changes the image.
		/// </summary>
		protected static bool WantApply(ImageOperationApplyStoreBehaviour storeOperation)
		{
			return storeOperation is ImageOperationApplyStoreBehaviour.ApplyOnly or ImageOperationApplyStoreBehaviour.ApplyAndStore or ImageOperationApplyStoreBehaviour.ApplyStoreReset;
		}

		/// <summary />
		public bool IsSameType(BaseImageOperation op)
		{
			// Compares exact runtime types, so a subclass instance does not match its base type;
			// op must be non-null or GetType throws.
			return GetType() == op.GetType();
		}

		/// <summary />
		public bool IsSameType(Type op)
		{
			return GetType() == op;
		}

		/// <summary />
		public virtual int SortCompareTo(BaseImageOperation other)
		{
			// The default ordering treats every pair as equal; subclasses override it to impose an
			// order.
			return 0;
		}
	}
}
