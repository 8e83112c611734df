using System.ComponentModel;

namespace NorvoFen.LegacyRuntimeBase.BackgroundThreading
{
	/// <summary>
	/// A delegate type used to delegate back into an event handler with the <see cref="BackgroundWorker.RunWorkerCompleted"/>.
	/// </summary>
	public delegate void RunWorkerCompletedDelegate(BackgroundWorker bw, ExtendedRunWorkerCompletedEventArgs e);
}
