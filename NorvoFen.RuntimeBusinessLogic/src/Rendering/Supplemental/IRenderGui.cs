/*
 * Rendering progress and log target: takes a page count, steps pages, exposes a cancelable and
 * records upload size and time.
 */
using System;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Logging;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental
{
	public interface IRenderGui : IProgressLogTarget, ILogTarget
	{
		int PageCount { set; }

		Cancelable Cancelable { get; }

		void IncPage();

		void NotifyUploaded(long fileSize, TimeSpan duration);
	}
}
