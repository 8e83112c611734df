/*
 * Manages a file path in the system temp folder and deletes that file when the object is disposed
 * or finalized, unless Detach was called. Only the constructor that takes content creates the
 * file; the other two just choose a GUID-based name.
 */
using System;
using System.IO;
using System.Text;
using ZetaLongPaths;
using ZetaLongPaths.Native;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Testing
{
	public class ZetaTemporaryFileCreator: IDisposable
	{
		private bool _deleteOnExit = true;

		public ZetaTemporaryFileCreator(string fileName, string content)
		{
			FilePath = ZlpPathHelper.Combine(ZlpPathHelper.GetTempDirectoryPath(), fileName);
			// CreateAlways overwrites any existing file of that name, and WriteLine adds a line
			// break after the UTF-8 text.
			using (var s = new FileStream(
				ZlpIOHelper.CreateFileHandle(FilePath, CreationDisposition.CreateAlways, ZetaLongPaths.Native.FileAccess.GenericWrite, ZetaLongPaths.Native.FileShare.Read),
				System.IO.FileAccess.Write))
			{
				using (var sw = new StreamWriter(s, Encoding.UTF8))
				{
					sw.WriteLine(content);
				}
			}
		}

		public ZetaTemporaryFileCreator()
		{
			FilePath = ZlpPathHelper.Combine(ZlpPathHelper.GetTempDirectoryPath(), Guid.NewGuid().ToString());
		}

		public ZetaTemporaryFileCreator(string ext)
		{
			FilePath = ZlpPathHelper.Combine(ZlpPathHelper.GetTempDirectoryPath(), Guid.NewGuid() + "." + ext.Trim('.'));
		}

		public string FilePath { get; private set; }

		public void Dispose()
		{
			// After an explicit Dispose the finalizer no longer runs, so deletion is attempted
			// only once.
			GC.SuppressFinalize(this);
			doDispose();
		}

		private void doDispose()
		{
			if (_deleteOnExit)
			{
				ZlpSafeFileOperations.SafeDeleteFile(FilePath);
			}
		}

		~ZetaTemporaryFileCreator()
		{
			doDispose();
		}

		public void Detach()
		{
			_deleteOnExit = false;
		}
	}
}
