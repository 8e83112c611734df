/*
 * Walks the InnerException chain, starting with the given exception, and returns the first of type
 * T, or null.
 */
using System;

namespace NorvoFen.RuntimeBase.Sys;

public static class ExceptionExtensions
{
	public static T TryGetException<T> (this Exception x) where T : Exception
	{
		while (x != null)
		{
			if (x is T t)
			{
				return t;
			}

			x = x.InnerException;
		}

		return default;
	}
}
