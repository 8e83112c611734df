// Missing class of this part, written from its callers: the arguments of the check before a project opens.
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects
{
	public class WebProjectCheckOpenEventArgs : EventArgs
	{
		/// <summary>
		/// Handlers set this to report that the project may be opened.
		/// </summary>
		public bool Success { get; set; }
	}
}
