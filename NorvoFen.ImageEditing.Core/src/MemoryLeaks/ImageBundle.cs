using System.Drawing;

namespace NorvoFen.ImageEditing.Core.MemoryLeaks
{
	/// <summary />
	public class ImageBundle
	{
		/// <summary />
		public ImageBundle(Image image, bool hasOwnership)
		{
			Image = image;
			HasOwnership = hasOwnership;
		}

		/// <summary />
		public Image Image { get; private set; }

		/// <summary />
		public bool HasOwnership { get; private set; }

		/// <summary />
		public void CheckDispose()
		{
			// Only an owning bundle disposes. The reference is cleared before disposing, so a
			// second call does nothing.
			if (Image == null || !HasOwnership)
			{
				return;
			}
			var tmp = Image;
			Image = null;
			HasOwnership = false;
			tmp.Dispose();
		}

		/// <summary />
		public ImageBundle Clone()
		{
			// The clone always owns its new copy, whatever the ownership of this bundle.
			return Image == null ? null : new ImageBundle((Image)Image.Clone(), true);
		}

		/// <summary>
		/// Releases ownership. It returns true if it removed an ownership otherwise false.
		/// </summary>
		public bool CheckReleaseOwnership()
		{
			// After a release the image reference stays set, but CheckDispose no longer disposes
			// it.
			if (!HasOwnership)
			{
				return false;
			}
			HasOwnership = false;
			return true;
		}
	}
}
