/*
 * Carries SVG data as raw bytes with a name and tag, without decoding it. Disposal drops the byte
 * reference unless ChangeDisposeFlag(false) has been called.
 */
using System;

namespace NorvoFen.RuntimeBase.Images;

public sealed class MemoryStreamSvgImageHolder : IDisposable
{
	private bool _noDispose;

	public MemoryStreamSvgImageHolder(byte[] bytes)
	{
		Bytes = bytes;
	}

	public object Tag { get; set; }

	public string Name { get; set; }

	public byte[] Bytes { get; private set; }

	public void ChangeDisposeFlag(bool wantDispose)
	{
		_noDispose = !wantDispose;
	}

	void IDisposable.Dispose()
	{
		GC.SuppressFinalize(this);
		doDispose();
	}

	~MemoryStreamSvgImageHolder()
	{
		doDispose();
	}

	private void doDispose()
	{
		if (!_noDispose)
		{
			Bytes = null;
		}
	}
}
