/*
 * Event data for a finished FTP upload: which local file went to which remote folder and path, its
 * size, and how long the transfer took. Every property is a plain settable field with no checks,
 * so values stay null, zero or TimeSpan.Zero until the code raising the event fills them.
 */
using System;

namespace NorvoFen.RuntimeBase.Code.Ftp
{
	public class FtpEventSinkEndUploadArgs : EventArgs
	{
		#region Membervariablen
		private System.IO.FileInfo _localFilePath;
		private string _remoteFolder;
		private string _remoteFilePath;
		private int _fileSize;
		private TimeSpan _transferDuration;
		#endregion

		#region Konstruktoren
		public FtpEventSinkEndUploadArgs()
		{
		}
		#endregion

		#region Eigenschaften
		public System.IO.FileInfo LocalFilePath
		{
			get { return _localFilePath; }
			set { _localFilePath = value; }
		}

		public string RemoteFolder
		{
			get { return _remoteFolder; }
			set { _remoteFolder = value; }
		}

		public string RemoteFilePath
		{
			get { return _remoteFilePath; }
			set { _remoteFilePath = value; }
		}

		public int FileSize
		{
			get { return _fileSize; }
			set { _fileSize = value; }
		}

		public TimeSpan TransferDuration
		{
			get { return _transferDuration; }
			set { _transferDuration = value; }
		}
		#endregion
	}
}
