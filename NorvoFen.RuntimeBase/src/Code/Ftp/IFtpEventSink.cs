using nsoftware.IPWorks;

namespace NorvoFen.RuntimeBase.Code.Ftp {
	/// <summary>
	/// Implements a sink for ftp events to be warned when files are uploaded by our
	/// <see cref="FtpEngine"/>.
	/// </summary>
	/// <seealso cref="FtpEngine"/>
	/// <seealso cref="FtpEventSinkUploadProgressArgs"/>
	/// <seealso cref="FtpEventSinkStartUploadArgs"/>
	/// <seealso cref="FtpEventSinkEndUploadArgs"/>
	/// <seealso cref="FtpEventSinkLogArgs"/>
	public interface IFtpEventSink {
		/// <summary>
		/// Gets the event when file upload progress occures
		/// </summary>
		/// <seealso cref="FtpEngine.OnUploadProgress"/>
		/// <seealso cref="FtpEngine.UploadProgress"/>
		void OnUploadProgress(FtpEngine sender, FtpEventSinkUploadProgressArgs args);
		/// <summary>
		/// Gets the event when file upload starts
		/// </summary>
		/// <seealso cref="FtpEngine.OnStartUpload"/>
		/// <seealso cref="FtpEngine.StartUpload"/>
		void OnStartUpload(FtpEngine sender, FtpEventSinkStartUploadArgs args);

		/// <summary>
		/// Gets the event when file upload ends
		/// </summary>
		/// <seealso cref="FtpEngine.OnEndUpload"/>
		/// <seealso cref="FtpEngine.EndUpload"/>
		void OnEndUpload(FtpEngine sender, FtpEventSinkEndUploadArgs args);

		/// <summary>
		/// Get the event when several information is logged during ftp operations
		/// </summary>
		/// <seealso cref="FtpEngine.OnLog"/>
		/// <seealso cref="FtpEngine.Log"/>
		void OnLog(FtpEngine sender, FtpEventSinkLogArgs args);
	}
}
