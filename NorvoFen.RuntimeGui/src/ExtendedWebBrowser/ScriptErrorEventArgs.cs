/*
 * Carries a script error's description, line and URL, fixed at construction, and a Cancelled flag
 * that starts false and that handlers may set.
 */
using System;

namespace NorvoFen.RuntimeGui.ExtendedWebBrowser
{
	public class ScriptErrorEventArgs : EventArgs
	{
		public string Description { get; }
		public int LineNumber { get; }
		public string Url { get; }
		public bool Cancelled { get; set; }

		public ScriptErrorEventArgs(string description, int lineNumber, string url)
		{
			Description = description;
			LineNumber = lineNumber;
			Url = url;
		}
	}
}
