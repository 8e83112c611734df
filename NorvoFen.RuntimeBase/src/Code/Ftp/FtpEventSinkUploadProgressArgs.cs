/*
 * Event data reported while an FTP upload runs: which file goes where, how many bytes have been
 * sent so far, and a Cancel flag that a handler can set. No property validates its value, so
 * nothing keeps BytesCopied within TotalBytes.
 */
using System;

namespace NorvoFen.RuntimeBase.Code.Ftp
{
	public class FtpEventSinkUploadProgressArgs : EventArgs
	{
		#region Membervariablen
		private System.IO.FileInfo _localFilePath;
		private string _remoteFolder;
		private string _remoteFilePath;
		private int _totalBytes;
		private int _bytesCopied;
		private bool _cancel;
		#endregion

		#region Konstruktoren
		public FtpEventSinkUploadProgressArgs()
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

		/// <summary>
		/// Both byte counts are int, so they can only reach int.MaxValue, about 2 GB.
		/// </summary>
		public int TotalBytes
		{
			get { return _totalBytes; }
			set { _totalBytes = value; }
		}

		public int BytesCopied
		{
			get { return _bytesCopied; }
			set { _bytesCopied = value; }
		}
		
		public bool Cancel
		{
			get { return _cancel; }
			set { _cancel = value; }
		}
		#endregion
	}
}
