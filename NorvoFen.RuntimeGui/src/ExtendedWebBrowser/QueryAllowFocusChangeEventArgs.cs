/*
 * Carries a yes-or-no flag that handlers can read but never change.
 */
using System;

namespace NorvoFen.RuntimeGui.ExtendedWebBrowser
{
	public class QueryAllowFocusChangeEventArgs : EventArgs
	{
		public bool Allow { get; }

		public QueryAllowFocusChangeEventArgs(bool allow) => Allow = allow;
	}
}
