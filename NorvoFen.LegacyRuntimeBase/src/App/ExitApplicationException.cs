/*
 * Abstract exception base; only derived types can construct it.
 */
#region using

using System;

#endregion

namespace NorvoFen.LegacyRuntimeBase.App
{
	public abstract class ExitApplicationException : Exception
	{
		protected ExitApplicationException ()
		{
		}
	}
}
