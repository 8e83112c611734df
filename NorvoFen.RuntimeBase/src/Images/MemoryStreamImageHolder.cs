/*
 * Holds one image that is decoded from a byte array only on first access to Image, or wraps an
 * image passed in directly. The MemoryStream used for decoding is kept as a field and disposed
 * together with the image. Disposal runs from the explicit IDisposable implementation or the
 * finalizer, and skips both fields when the no-dispose flag is set.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBase.Images
{
	/// <summary>
	/// Hält ein Bild, das bei Bedarf aus einem Byte-Array über einen
	/// MemoryStream geladen wird.
	/// </summary>
	public class MemoryStreamImageHolder : IDisposable
	{
		private readonly byte[] _bytes;
		private bool _noDispose;
		private Image _image;
		private MemoryStream _stream;

		/// <summary>
		/// The bytes are stored as given; decoding is deferred to the Image getter.
		/// </summary>
		public MemoryStreamImageHolder(byte[] bytes)
		{
			_bytes = bytes; 
		}

		/// <summary>
		/// An image passed in is not disposed by this holder unless ChangeDisposeFlag(true) is
		/// called later.
		/// </summary>
		public MemoryStreamImageHolder(Image image)
		{
			_image = image;
			_noDispose = true;
		}

		public object Tag { get; set; }

		public string Name { get; set; }

		public void ChangeDisposeFlag( bool wantDispose )
		{
			_noDispose = !wantDispose; 
		}

		public Image Image
		{
			get
			{
				// A null or empty byte array leaves the image null, so the getter then returns
				// null.
				if (_image == null && _bytes != null && _bytes.Length > 0)
				{
					ImageMemoryProtector.Protect(() =>
					{
						// The stream is kept in a field rather than a using block, because an
						// Image created from a stream needs that stream for its whole lifetime.
						_stream = new MemoryStream(_bytes);
						_image = Image.FromStream(_stream);
					}, true);
				}

				return _image; 
			}
		}

		/// <summary>
		/// Reachable only through a cast to IDisposable, as MemoryStreamImageHolderCollection does.
		/// </summary>
		void IDisposable.Dispose()
		{
			GC.SuppressFinalize(this);

			doDispose();
		}

		~MemoryStreamImageHolder()
		{
			doDispose();
		}

		private void doDispose()
		{
			if (_noDispose == false)
			{  
				if (_image != null)
				{
					// Fields are cleared before disposing, so a second call finds null and does
					// nothing. As _bytes is kept, a later Image access decodes a new image.
					var image = _image;
					_image = null;
					image.Dispose();
				}
				if (_stream != null)
				{
					var stream = _stream;
					_stream = null;
					stream.Dispose();
				}
			}
		}
	}
}
