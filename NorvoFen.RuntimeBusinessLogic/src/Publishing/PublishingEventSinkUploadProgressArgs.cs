using System;

namespace NorvoFen.RuntimeBusinessLogic.Publishing
{
	/// <summary>
	/// The phase of an upload that an engine reports with its progress.
	/// </summary>
	public enum PublishingUploadProgressPhase
	{
		Preparing,
		TransfersPending,
		FileTransferPending,
		ServerProcessingPending
	}

	/// <summary>
	/// Upload progress that an engine may hand to the event sink in place of empty event arguments.
	/// </summary>
	public sealed class PublishingEventSinkUploadProgressArgs : EventArgs
	{
		public PublishingUploadProgressPhase Phase { get; set; }

		public long RemainingBytes { get; set; }
	}
}
