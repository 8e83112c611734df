using System.ComponentModel;

namespace NorvoFen.LegacyRuntimeBase.BackgroundThreading
{
	/// <summary>
	/// A delegate type used to delegate back into an event handler with the <see cref="BackgroundWorker.DoWork"/>.
	/// </summary>
	public delegate void DoWorkDelegate(BackgroundWorker bw, DoWorkEventArgs e);
}
