using System;
using System.Globalization;
using System.Linq;

using NorvoFen.BaseImaging;
using NorvoFen.ImageEditing.Core.Store;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using NorvoFen.ImageEditing.Core.Special.FrameBusinessLogic;
using NorvoFen.ImageEditing.Core.Helper;

namespace NorvoFen.ImageEditing.Core.ImageOperations
{
	/// <summary>
	/// Desc: Renders a current image with a given border
	/// </summary>
	public class FrameImageOperation : BaseImageOperation
	{
		/// <summary>
		/// Stored as the operation name and used as a key by ImageOperationFactory.Create; changing
		/// it stops recorded frame operations from being replayed.
		/// </summary>
		public const string StaticInternalName = "frame";

		#region Constructor
		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="storeController">store controller</param>
		public FrameImageOperation(StoreController storeController)
			: base(storeController)
		{
		}
		#endregion

		#region InternalName
		/// <summary>
		/// return <see cref="StaticInternalName"/>
		/// </summary>
		public override string InternalName
		{
			get { return StaticInternalName; }
		}
		#endregion

		#region IsDimensionChanging
		/// <summary>
		/// <inheritdoc />
		/// </summary>
		public override bool IsDimensionChanging
		{
			get { return false; }
		}
		#endregion

		#region AllAvailableFrames
		/// <summary>
		/// available frames
		/// </summary>
		public static FrameInformation[] AllAvailableFrames
		{
			get
			{
				// A new array with new FrameInformation objects is built on every read, so callers
				// may change entries without affecting later reads; each lookup pays for building
				// the whole list.
				return new FrameInformation[]
				{
					new FrameInformation()
					{
						// The empty placeholder has Operation left at its default, Overlay, so
						// applying it draws its image over the picture like any other overlay
						// frame.
						FrameImage = CoreImageEditingResources.frame_none,
						Name = CoreImageEditingResources.FrameNone,
						InternalName = EmptyFrameInternalName,
						IsEmpty = true,
					},
					new FrameInformation()
					{
						FrameImage = CoreImageEditingResources.frame_07,
						InternalName = "frame_07",
						Name =  "Grunge-Rahmen dünn schwarz",
						Operation = FrameOperation.Overlay,
					},
					new FrameInformation()
					{
						FrameImage = CoreImageEditingResources.frame_zeta_03,
						InternalName = "frame_zeta_03",
						Name =  "Rahmen schwarz",
						Operation = FrameOperation.Overlay,
					},
					new FrameInformation()
					{
						FrameImage = CoreImageEditingResources.frame_zeta_04,
						InternalName = "frame_zeta_04",
						Name =  "Rahmen grau",
						Operation = FrameOperation.Overlay,
					},
					new FrameInformation()
					{
						FrameImage = CoreImageEditingResources.frame_zeta_05,
						InternalName = "frame_zeta_05",
						Name =  "Rahmen doppelt",
						Operation = FrameOperation.Overlay,
					},
					new FrameInformation()
					{
						FrameImage = CoreImageEditingResources.frame_zeta_06,
						InternalName = "frame_zeta_06",
						Name =  "Rahmen rund",
						Operation = FrameOperation.Overlay,
					},
					
					new FrameInformation() { FrameImage = CoreImageEditingResources.frame_hm1, InternalName = "frame_hm1", Name = "Grunge-Rahmen 2 transparent", Operation = FrameOperation.ChangeAlphaInvers, },
					new FrameInformation() { FrameImage = CoreImageEditingResources.frame_hm2, InternalName = "frame_hm2", Name = "Grunge-Rahmen 3 transparent", Operation = FrameOperation.ChangeAlphaInvers, },
					new FrameInformation() { FrameImage = CoreImageEditingResources.frame_hm3, InternalName = "frame_hm3", Name = "Grunge-Rahmen 4 transparent", Operation = FrameOperation.ChangeAlphaInvers, },
					new FrameInformation() { FrameImage = CoreImageEditingResources.frame_hm4, InternalName = "frame_hm4", Name = "Grunge-Rahmen 5 transparent", Operation = FrameOperation.ChangeAlphaInvers, },
					new FrameInformation() { FrameImage = CoreImageEditingResources.frame_hm5, InternalName = "frame_hm5", Name = "Grunge-Rahmen 6 transparent", Operation = FrameOperation.ChangeAlphaInvers, },
					
					new FrameInformation() 
					{
						FrameImage = CoreImageEditingResources.frame_alphaborders, InternalName = "frame_alphaborders", Name = "Ausblendende Seiten",
						Operation = FrameOperation.ChangeAlpha,
						MarginLeft = 210,
						MarginRight = 210,
						MarginTop = 10,
						MarginBottom = 10,
					},
				};
			}
		}

		/// <summary>
		/// returns the internal used name for an empty frame image
		/// </summary>
		public static string EmptyFrameInternalName
		{
			get { return "empty"; }
		}
		#endregion

		#region Replay
		/// <inheritdoc />
		public override Image Replay(Image image, bool useEmbeddedColorManagement, ImageOperationStoreInformation information)
		{
			string frameInternalName = ReadFrameInternalName(information);
			// Returns null when the stored name matches no frame, for example a frame removed from
			// the list.
			var frameInformation = getFrameInformationByInternalName(frameInternalName);
			// An unknown frame name leaves the image untouched instead of failing the whole
			// replay.
			if (frameInformation != null)
			{
				bool isPngRequired;
				// The PNG hint is dropped here, so replay callers cannot tell whether the result
				// needs an alpha channel.
				var imageFramed = ApplyFrameToImage(out isPngRequired, image, frameInformation);
				return imageFramed;
			}
			return image;
		}
		#endregion

		#region SortSuggestion
		/// <inheritdoc />
		public override SortSuggestion SortSuggestion
		{
			get { return SortSuggestion.TypeOrder; }
		}
		#endregion

		#region SortCompareTo
		/// <inheritdoc />
		public override int SortCompareTo(BaseImageOperation other)
		{
			// Two frame operations compare equal; any other type makes this one sort after it, so
			// frames end up last under TypeOrder.
			if (other.GetType() == this.GetType()) return 0;
			return 1;
		} 
		#endregion

		/// <summary>
		/// reads the frame internal name-information
		/// </summary>
		/// <param name="information"></param>
		/// <returns></returns>
		public static string ReadFrameInternalName(ImageOperationStoreInformation information)
		{
			return information.GetInfo("frame-internalname");
		}

		/// <summary>
		/// get frame information by given frame internal name
		/// </summary>
		/// <param name="frameInternalName"></param>
		/// <returns></returns>
		private static FrameInformation getFrameInformationByInternalName(string frameInternalName)
		{
			// Ordinal, case-sensitive match; the first entry with the name wins if names repeat.
			var info = AllAvailableFrames.FirstOrDefault(frame => string.Equals(frameInternalName, frame.InternalName));
			return info;
		}

		/// <summary>
		/// Draws onto the passed image and returns that same object, so the caller's image is
		/// changed in place. wantPng is true only for the alpha operations.
		/// </summary>
		public static Image ApplyFrameToImage(out bool wantPng, Image backgroundImage, FrameInformation frameInformation)
		{
			Image resultImage;
			switch (frameInformation.Operation)
			{
				case FrameOperation.Overlay:
					resultImage = doOverlayFrameImage(out wantPng, backgroundImage, frameInformation.FrameImage);
					break;
				case FrameOperation.ChangeAlpha:
					resultImage = doChangeAlpha(out wantPng, backgroundImage, frameInformation, false);
					break;
				case FrameOperation.ChangeAlphaInvers:
					resultImage = doChangeAlpha(out wantPng, backgroundImage, frameInformation, true);
					break;
				default:
					// Reached only for FrameOperation values outside the three defined members.
					throw new ArgumentOutOfRangeException();
			}

			return resultImage;
		}

		/// <summary>
		/// Ändert den Alphakanal mit dem Frame-Bild
		/// </summary>
		/// <param name="wantPng"></param>
		/// <param name="backgroundImage"></param>
		/// <param name="frameInformation"></param>
		/// <param name="invers"></param>
		/// <returns></returns>
		private static Image doChangeAlpha(out bool wantPng, Image backgroundImage, FrameInformation frameInformation, bool invers)
		{
			// Works on backgroundImage directly; no copy is made.
			FrameHelper.ChangeAlpha(backgroundImage, frameInformation.FrameImage, frameInformation.MarginLeft, frameInformation.MarginTop, frameInformation.MarginRight, frameInformation.MarginBottom, invers);
			// The alpha channel was changed, so a format without alpha would lose the effect.
			wantPng = true;
			return backgroundImage;
		}

		/// <summary>
		/// Bild in Rahmen legen
		/// </summary>
		/// <param name="wantPng"/>
		/// <param name="backgroundImage"></param>
		/// <param name="frameImage"></param>
		/// <returns></returns>
		private static Image doOverlayFrameImage(out bool wantPng, Image backgroundImage, Image frameImage)
		{
			// Graphics.FromImage throws for indexed pixel formats, so the background has to be in
			// a drawable format first.
			using (var gr = Graphics.FromImage(backgroundImage))
			{
				// The frame is stretched to the full image size whatever its own aspect ratio.
				gr.DrawImage(frameImage, new Rectangle(0, 0, backgroundImage.Width, backgroundImage.Height), new Rectangle(0, 0, frameImage.Width, frameImage.Height), GraphicsUnit.Pixel);
			}
			// Drawing an opaque frame on top adds no need for transparency.
			wantPng = false;
			return backgroundImage;
		}

		#region Combine
		/// <summary>
		/// creates a joined image between given image and frame information
		/// </summary>
		/// <param name="wantPng">show result image is required to keep png</param>
		/// <param name="image"></param>
		/// <param name="frameInformation"></param>
		/// <param name="storeOperation"></param>
		/// <returns></returns>
		public Image Combine(out bool wantPng, Image image, FrameInformation frameInformation, ImageOperationApplyStoreBehaviour storeOperation)
		{
			// persist operation
			if (CheckStore(storeOperation))
			{
				// KEY "frame-name" => framename
				// KEY "frame-internalname" => frameinternalname
				LastStoredOperation = this.StoreController.StoreImageOperation(new ImageOperationStoreInformation() { Operation = this }
					.AddInfo("frame-name", frameInformation.Name.ToString(CultureInfo.InvariantCulture))
					.AddInfo("frame-internalname", frameInformation.InternalName.ToString(CultureInfo.InvariantCulture))
					.AddInfo("img-width", image.Width.ToString(CultureInfo.InvariantCulture))
					.AddInfo("img-height", image.Height.ToString(CultureInfo.InvariantCulture))
				);
			}

			// With StoreOnly the operation is recorded but the image comes back unchanged, with
			// wantPng false.
			if (WantApply(storeOperation))
			{
				return ApplyFrameToImage(out wantPng, image, frameInformation);
			}

			// operation not applied 
			wantPng = false;
			// Reached for StoreOnly or any undefined enum value.
			return image;
		}
		#endregion
	}

	/// <summary>
	/// frame image <see cref="FrameImageOperation"/>
	/// </summary>
	public class FrameInformation
	{
		/// <summary>
		/// Name
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Interner Name des Rahmens
		/// </summary>
		public string InternalName { get; set; }

		/// <summary>
		/// Das Rahmenbild
		/// </summary>
		public Image FrameImage { get; set; }

		/// <summary>
		/// Gibt an, ob der aktuelle Rahmen nur ein Platzhalter ist.
		/// </summary>
		public bool IsEmpty { get; set; }

		/// <summary>
		/// Gibt an, wie der Rahmen angewendet wird.
		/// </summary>
		public FrameOperation Operation { get; set; }

		/// <summary>
		/// Der linke Rand
		/// </summary>
		public int MarginLeft { get; set; }

		/// <summary>
		/// Der rechte REand
		/// </summary>
		public int MarginRight { get; set; }

		/// <summary>
		/// Der obere Rand
		/// </summary>
		public int MarginTop { get; set; }

		/// <summary>
		/// Der untere Rand
		/// </summary>
		public int MarginBottom { get; set; }

		/// <summary>
		/// erstellt eine kopie des aktuellen objekts
		/// </summary>
		/// <returns></returns>
		public FrameInformation Clone()
		{
			// FrameImage is cloned so the copy and the original can be disposed separately.
			return new FrameInformation()
			{
				Name = this.Name,
				InternalName = this.InternalName,
				FrameImage = (Image)this.FrameImage?.Clone(),
				IsEmpty = this.IsEmpty,
				Operation = this.Operation,
				MarginBottom = this.MarginBottom,
				MarginLeft = this.MarginLeft,
				MarginRight = this.MarginRight,
				MarginTop = this.MarginTop,
			};
		}
	}
	/// <summary>
	/// how a frame is applied to an image
	/// </summary>
	public enum FrameOperation
	{
		/// <summary>
		/// Einfaches Darüberlegen
		/// </summary>
		Overlay,

		/// <summary>
		/// Ändert den Alphakanal
		/// </summary>
		ChangeAlpha,

		/// <summary>
		/// Ändert den Alphakanal. Die Bildbereiche werden vom Alphakanal VOR der hier definierten Position eingesetzt.
		/// </summary>
		ChangeAlphaInvers,
	}
}
