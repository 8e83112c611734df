/*
 * Keeps SVG holders in a list, deduplicated by Name when a key is given, and releases their bytes
 * on Clear, Dispose or finalization. Add returns the bytes of whichever holder ends up standing
 * for the key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorvoFen.RuntimeBase.Images;

public class MemoryStreamSvgImageHolderCollection : IDisposable
{
	private readonly List<MemoryStreamSvgImageHolder> _list = new List<MemoryStreamSvgImageHolder>();

	void IDisposable.Dispose()
	{
		GC.SuppressFinalize(this);
		doDispose();
	}

	public byte[] Add(MemoryStreamSvgImageHolder holder, string checkKey = null)
	{
		if (holder == null)
		{
			return null;
		}
		// An empty key disables the lookup, so every unkeyed holder is appended and its Name is
		// set to that key.
		MemoryStreamSvgImageHolder memoryStreamSvgImageHolder = (string.IsNullOrEmpty(checkKey) ? null : _list.FirstOrDefault((MemoryStreamSvgImageHolder h) => h.Name == checkKey));
		if (memoryStreamSvgImageHolder != null)
		{
			return memoryStreamSvgImageHolder.Bytes;
		}
		holder.Name = checkKey;
		_list.Add(holder);
		return holder.Bytes;
	}

	~MemoryStreamSvgImageHolderCollection()
	{
		doDispose();
	}

	private void doDispose()
	{
		Clear();
	}

	public void Clear()
	{
		while (_list.Count > 0)
		{
			MemoryStreamSvgImageHolder memoryStreamSvgImageHolder = _list[0];
			_list.RemoveAt(0);
			((IDisposable)memoryStreamSvgImageHolder).Dispose();
		}
	}
}
