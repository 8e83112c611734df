/*
 * Holds an image either as encoded bytes, decoded into a GDI+ Image on the first read of Image, or
 * as a ready Image from the caller. Disposal releases the image and its backing stream unless the
 * dispose flag marks them as not owned.
 */
using System;
using System.Drawing;
using System.IO;

namespace NorvoFen.RuntimeBase.Images;

public sealed class MemoryStreamBitmapImageHolder : IDisposable
{
	private bool _noDispose;

	private Image _image;

	/// <summary>
	/// Kept next to _image because an Image made by Image.FromStream needs its stream for its whole
	/// lifetime.
	/// </summary>
	private MemoryStream _stream;

	public MemoryStreamBitmapImageHolder(byte[] bytes)
	{
		Bytes = bytes;
	}

	public MemoryStreamBitmapImageHolder(Image image)
	{
		_image = image;
		// A caller-supplied image is not owned, so disposal leaves it alone until
		// ChangeDisposeFlag(true) is called.
		_noDispose = true;
	}

	public object Tag { get; set; }

	public string Name { get; set; }

	public byte[] Bytes { get; private set; }

	public Image Image
	{
		get
		{
			if (_image == null)
			{
				byte[] bytes = Bytes;
				// Null or empty bytes skip decoding, so Image stays null for a holder built
				// without data.
				if (bytes != null && bytes.Length > 0)
				{
					ImageMemoryProtector.Protect(delegate
					{
						_stream = new MemoryStream(Bytes);
						_image = Image.FromStream(_stream);
					});
				}
			}
			return _image;
		}
	}

	public void ChangeDisposeFlag(bool wantDispose)
	{
		_noDispose = !wantDispose;
	}

	void IDisposable.Dispose()
	{
		GC.SuppressFinalize(this);
		doDispose();
	}

	~MemoryStreamBitmapImageHolder()
	{
		doDispose();
	}

	private void doDispose()
	{
		if (!_noDispose)
		{
			if (_image != null)
			{
				using Image image = _image;
				_image = null;
			}
			if (_stream != null)
			{
				using MemoryStream stream = _stream;
				_stream = null;
			}
		}
	}
}
