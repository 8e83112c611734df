using System;

namespace NorvoFen.LicensingV12
{
	/// <summary>
	/// One step of an online activation or deactivation, shown to the user by the caller.
	/// </summary>
	public class LicenseActivationProgressEventArgs : EventArgs
	{
		public string Status { get; set; }
	}
}
