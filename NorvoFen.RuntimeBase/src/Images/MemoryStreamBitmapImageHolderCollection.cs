/*
 * Owns a list of bitmap holders, optionally deduplicated by key, and disposes every one on Clear,
 * Dispose or finalization.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace NorvoFen.RuntimeBase.Images;

public class MemoryStreamBitmapImageHolderCollection : IDisposable
{
	private readonly List<MemoryStreamBitmapImageHolder> _list = new List<MemoryStreamBitmapImageHolder>();

	void IDisposable.Dispose()
	{
		GC.SuppressFinalize(this);
		doDispose();
	}

	public Image Add(MemoryStreamBitmapImageHolder holder, string checkKey = null)
	{
		if (holder == null)
		{
			return null;
		}
		// With a non-empty key, a stored holder of the same Name wins: its image is returned, and
		// the new holder is neither stored nor disposed here. Without a key no lookup happens.
		MemoryStreamBitmapImageHolder memoryStreamBitmapImageHolder = (string.IsNullOrEmpty(checkKey) ? null : _list.FirstOrDefault((MemoryStreamBitmapImageHolder h) => h.Name == checkKey));
		if (memoryStreamBitmapImageHolder != null)
		{
			return memoryStreamBitmapImageHolder.Image;
		}
		holder.Name = checkKey;
		_list.Add(holder);
		return holder.Image;
	}

	~MemoryStreamBitmapImageHolderCollection()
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
			MemoryStreamBitmapImageHolder memoryStreamBitmapImageHolder = _list[0];
			// Each holder leaves the list before it is disposed, so the loop ends with an empty
			// list.
			_list.RemoveAt(0);
			((IDisposable)memoryStreamBitmapImageHolder).Dispose();
		}
	}
}
