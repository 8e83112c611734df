/*
 * Unwraps exception chains and turns messages into text for display. getEffectiveException peels
 * wrapper layers such as TargetInvocationException or AggregateException, and also layers whose
 * inner exception is one of a listed set of types or type names. GetTextWithReplacedDataValues
 * takes the innermost exception and cleans its message with CleanupSoapExceptionMessage. It then
 * fills each #data(key) placeholder from the outer exception's Data dictionary, which SetData
 * populates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBase.App;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBase.Sys;

public static class ExceptionHelper
{
	/// <summary>
	/// Matches "#data(" with optional spaces and an optional quote, and captures everything up to a
	/// quote or ")". Example: "#data('file')" captures file.
	/// </summary>
	private const string SearchPattern = @"#data\(\s*\'?([^'\)]+)\'?\s*\)";
	private static readonly Regex Rx = new (SearchPattern);
	
	public static T SetData<T> (this T exception, string key, object data) where T : Exception
	{
		exception.Data[key] = data;
		return exception;
	}

    private static Exception getEffectiveException(Exception x)
    {
        // An AggregateException holding exactly one inner exception returns that inner exception
        // at once, with no further unwinding.
        if (x is AggregateException aggregateException && aggregateException.InnerExceptions != null && aggregateException.InnerExceptions.Count == 1)
        {
            return aggregateException.InnerExceptions[0];
        }

        Exception t = x;
        // Descends while the current exception has an inner one and either is a wrapper type or
        // has an inner exception from the list. Name checks compare only the type name, in any
        // namespace.
        while (t?.InnerException != null && 
               (t is TargetInvocationException
                || t is ZetaShortPaths.ZspSimpleFileAccessProtectorException
                || t is AggregateException
                || t is SilentException
                ||
                t.InnerException is SilentException
                || t.InnerException is ExitApplicationException
                || t.InnerException is OperationCanceledException
                || t.InnerException is System.Data.DBConcurrencyException
                || t.InnerException is Ralvenor.VoyagerLibrary.Tools.Storage.PersistentPairStorageException
                || ZetaShortPaths.ZspSimpleFileAccessProtectorException.IsSimpleFileAccessProtectorException(t)
                || t.GetType().Name.EqualsNoCase("BackgroundProcessingException")
                || t.InnerException.GetType().Name.EqualsNoCase("LicensingException")
                || t.InnerException.GetType().Name.EqualsNoCase("ProjectLoadForbiddenException")
                || t.InnerException.GetType().Name.EqualsNoCase("MustHaveInternetConnectionException")
                || t.InnerException.GetType().Name.EqualsNoCase("PermissionException")
                || t.InnerException.GetType().Name.EqualsNoCase("LockException")
                || t.InnerException.GetType().Name.EqualsNoCase("CloudException")
                || t.InnerException.GetType().Name.EqualsNoCase("ProjectLockException")
                || t.InnerException.GetType().Name.EqualsNoCase("ExitApplicationException")
                || t.InnerException.GetType().Name.EqualsNoCase("LayoutNotFoundException")
                || t.InnerException.GetType().Name.EqualsNoCase("MessageBoxException")
                || t.InnerException.GetType().Name.EqualsNoCase("PublishForbiddenException")))
        {
            t = t.InnerException;
        }

        return t ?? x;
    }

    public static Exception CheckUnwindAutomatially (this Exception x)
	{
		return getEffectiveException (x);
	}

	public static Exception GetInnermostException (this Exception x)
	{
		if (x.InnerException == null)
		{
			return x;
		}

		// Follows InnerException until reaching the last exception, which has none.
		Exception retExc = x;
		while (retExc?.InnerException != null)
		{
			if (retExc.InnerException == null)
			{
				return retExc;
			}

			retExc = retExc.InnerException;
		}

		return retExc ?? x;
	}

	public static Exception GetInnermostExceptionOfType (this Exception x, Type ofType)
	{
		var xx = x;
		List<Exception> l = new ();
		while (xx != null)
		{
			l.Add (xx);
			xx = xx.InnerException;
		}

		// After reversing, the innermost exception comes first. The type must match exactly, so
		// subclasses do not count, and x is returned when nothing matches.
		l.Reverse ();

		return l.FirstOrDefault (exception => (exception.GetType () == ofType)) ?? x;
	}


	public static string CleanupSoapExceptionMessage (this Exception exception)
	{
		var msg = exception.Message;
		if (string.IsNullOrEmpty (msg))
		{
			return msg;
		}

		// Keeps only the text after the first "--->".
		if (msg.Contains ("--->"))
		{
			msg = msg.Substring (msg.IndexOf ("--->", StringComparison.Ordinal) + "--->".Length);
		}

		// Keeps only the first line of the remaining text.
		if (msg.Contains ("\n"))
		{
			msg = msg.Substring (0, msg.IndexOf ('\n'));
		}

		msg = msg.Replace (typeof (Exception).FullName ?? string.Empty, string.Empty);
		msg = msg.Replace (typeof (ApplicationException).FullName ?? string.Empty, string.Empty);
		msg = msg.Replace (typeof (Exception).FullName ?? string.Empty, string.Empty);
		msg = msg.Replace (typeof (ArgumentException).FullName ?? string.Empty, string.Empty);
		msg = msg.Replace (typeof (NullReferenceException).FullName ?? string.Empty, string.Empty);
		// Trims spaces, then leading colons, then spaces again. The next lines remove leading dots
		// and every remaining colon.
		msg = msg.Trim ().Trim (':').Trim ();
		msg = msg.Trim ().TrimStart ('.').Trim ();
		msg = msg.Replace (":", string.Empty);
		// Each pass halves runs of spaces, so two passes shrink up to four spaces to one.
		msg = msg.Replace ("  ", " ");
		msg = msg.Replace ("  ", " ");
		return msg;
	}

	public static string GetTextWithReplacedDataValues (this Exception x)
	{
		var innerException = x.GetInnermostException ();
		var text = innerException.CleanupSoapExceptionMessage ();
		// Keys are read from x.Data on the exception passed in, not from the innermost one. A
		// missing or null value becomes an empty string.
		if (text.Contains ("#data"))
		{
			foreach (Match captMatch in Rx.Matches (text))
			{
				var replaceKey = ProducerStringHelper.GetEffectiveMatchGroups (captMatch) [1].Value;
				var replaceWithValue = (x.Data[replaceKey] == null) ? string.Empty : x.Data[replaceKey].ToString ();
				text = text.Replace (captMatch.Value, replaceWithValue);
			}
		}

		return text.Trim ();
	}
}
