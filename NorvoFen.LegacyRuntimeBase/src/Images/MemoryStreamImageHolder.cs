using System;
using System.Drawing;
using System.IO;

namespace NorvoFen.LegacyRuntimeBase.Images
{
	/// <summary>
	/// Holds an image that is read from its bytes on first use (the stream stays open as long as
	/// the image lives, as GDI+ needs), or an image handed in, which it does not dispose.
	/// </summary>
	public class MemoryStreamImageHolder : IDisposable
	{
		private readonly byte[] _bytes;
		private readonly bool _noDispose;
		private Image _image;
		private MemoryStream _stream;

		public MemoryStreamImageHolder(byte[] bytes)
		{
			_bytes = bytes;
		}

		public MemoryStreamImageHolder(Image image)
		{
			_image = image;
			_noDispose = true;
		}

		public Image Image
		{
			get
			{
				if (_image == null && _bytes != null && _bytes.Length > 0)
				{
					_stream = new MemoryStream(_bytes);
					_image = Image.FromStream(_stream);
				}

				return _image;
			}
		}

		public void Dispose()
		{
			if (!_noDispose)
			{
				_image?.Dispose();
				_image = null;
				_stream?.Dispose();
				_stream = null;
			}
		}
	}
}
