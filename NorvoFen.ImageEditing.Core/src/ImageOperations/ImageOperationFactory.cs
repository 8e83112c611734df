/*
 * Maps operation names to new operation instances that share the given StoreController, and lists
 * every name it can create. The name list and the switch in Create must stay in step: a name only
 * in the list would be offered but throw when created, and a name only in the switch would work
 * but never be offered.
 */
using NorvoFen.ImageEditing.Core.Store;
using System;

namespace NorvoFen.ImageEditing.Core.ImageOperations
{
	/// <summary>
	/// Creates helper for image operations
	/// </summary>
	public static class ImageOperationFactory
	{
		/// <summary>
		/// get all available image operation names
		/// </summary>
		public static string[] AvailableOperationNames
		{
			get
			{
				// A new array is built on each get, so a caller that changes its copy does not
				// affect later calls.
				return new[]
				{
					"crop",
					"cropzoom",
					"contrast",
					"focuspoint",
					"filter",
					FrameImageOperation.StaticInternalName,
					"brightness",
					ResizeImageOperation.StaticInternalName,
					RotateImageOperation.StaticInternalName,
					ShadowImageOperation.StaticInternalName,
					SharpenImageOperation.StaticInternalName,
					TextImageOperation.StaticInternalName,
				};
			}
		}

		/// <summary>
		/// create new operation by name
		/// </summary>
		/// <param name="internalName"></param>
		/// <param name="controller"></param>
		/// <returns></returns>
		public static BaseImageOperation Create(string internalName, StoreController controller)
		{
			// Matching is exact and case-sensitive, so "Crop" is not found; each call returns a
			// fresh instance.
			switch (internalName)
			{
				case "crop" :
					return new CropImageOperation(controller);
				case "cropzoom":
					return new CropZoomImageOperation(controller);
				case "contrast" :
					return new ContrastImageOperation(controller);
				// These cases use the classes' own StaticInternalName constants, which their
				// InternalName properties return, so stored names and created types cannot drift
				// apart.
				case FrameImageOperation.StaticInternalName:
					return new FrameImageOperation(controller);
				case "focuspoint":
					return new FocusPointImageOperation(controller);
				case "filter" :
					return new FilterImageOperation(controller);
				case "brightness" :
					return new BrightnessImageOperation(controller);
				case ResizeImageOperation.StaticInternalName :
					return new ResizeImageOperation(controller);
				case RotateImageOperation.StaticInternalName :
					return new RotateImageOperation(controller);
				case ShadowImageOperation.StaticInternalName :
					return new ShadowImageOperation(controller);
				case SharpenImageOperation.StaticInternalName :
					return new SharpenImageOperation(controller);
				case TextImageOperation.StaticInternalName :
					return new TextImageOperation(controller);
				default :
					// Unknown names, including null, end here.
					throw new ArgumentOutOfRangeException("internalName");
			}
		}
	}
}
