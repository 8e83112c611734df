/*
 * Keeps MemoryStreamImageHolder instances in a list so their images stay alive and are disposed
 * together by Clear, explicit disposal or the finalizer. Add can reuse an image already held under
 * the same key.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBase.Images
{
	/// <summary>
	/// Hält Bild-Ressourcen im Speicher
	/// </summary>
	public class MemoryStreamImageHolderCollection : IDisposable 
	{
		private readonly List<MemoryStreamImageHolder> _list = new List<MemoryStreamImageHolder>(); 

		void IDisposable.Dispose()
		{
			GC.SuppressFinalize(this); 
			
			doDispose(); 
		}

		/// <summary>
		/// With a non-empty key, an existing holder of that Name wins and its image is returned;
		/// the passed holder is then neither stored nor disposed here. Without a key the holder is
		/// always added and its Name set to that null or empty value.
		/// </summary>
		public Image Add(MemoryStreamImageHolder holder, string checkKey = null)
		{
			var existingHolder = string.IsNullOrEmpty(checkKey)
				? null
				: _list.FirstOrDefault(h => h.Name == checkKey);
			if (existingHolder != null)
			{
				return existingHolder.Image;
			}
			holder.Name = checkKey; 
			_list.Add(holder);
			return holder.Image; 
		}

		~MemoryStreamImageHolderCollection()
		{
			doDispose(); 
		}
		
		private void doDispose()
		{
			Clear(); 
		}

		public void Clear()
		{
			// Each holder is removed before it is disposed, so the list no longer holds it once
			// its disposal starts.
			while (_list.Count > 0)
			{
				var holder = _list[0];
				_list.RemoveAt(0);

				((IDisposable)holder).Dispose(); 
			}
		}
	}
}
