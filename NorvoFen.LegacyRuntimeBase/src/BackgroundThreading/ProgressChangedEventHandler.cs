using System.ComponentModel;

namespace NorvoFen.LegacyRuntimeBase.BackgroundThreading
{
	/// <summary>
	/// A delegate type used to delegate back into an event handler with the <see cref="BackgroundWorker.ProgressChanged"/>.
	/// </summary>
	public delegate void ProgressChangedDelegate(BackgroundWorker bw, ProgressChangedEventArgs e);
}
