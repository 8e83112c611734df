using System.Windows.Forms;
using System;

namespace NorvoFen.LegacyRuntimeBase.AppHost
{
	/// <summary>
	/// A strongly typed interface to inform the host about an exception.
	/// </summary>
	public interface IExceptionNotify
	{
		/// <summary>
		/// Notifies the host about a problem.
		/// If this method is called from non-gui thread,
		/// the host must use invoke to display the message
		/// to the user.
		/// </summary>
		/// <param name="x"></param>
		void NotifyAboutException(Exception x, IWin32Window hint);
	}
}
