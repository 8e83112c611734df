/*
 * Compresses JavaScript, CSS and HTML text for output. CompressJavaScript runs the YUI
 * JavaScriptCompressor with a private error reporter that logs every warning or error and flags
 * it; any flag, or a thrown EcmaScriptRuntimeException, makes the method return the input
 * unchanged. Other exceptions from the JavaScript compressor are rethrown with the script
 * attached. CompressCss and CompressHtml pass null or empty input straight through; otherwise they
 * return whatever the CSS compressor or HtmlCompressor returns, with no fallback to the input.
 */
using System;
using System.Globalization;
using System.Text;
using EcmaScript.NET;
using Yahoo.Yui.Compressor;
using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations
{
	internal static class CompressionHelper
	{
		#region JavaScript
		#region My JavaScript error reporter
		/// <summary>
		/// Each report callback logs the full script with the message and position and sets
		/// HasError. RuntimeError also builds the exception it returns and attaches the script
		/// under the "javascript" Data key.
		/// </summary>
		private class MyJavaScriptErrorReporter : ErrorReporter
		{
			private readonly string _javaScript;

			public MyJavaScriptErrorReporter(string javaScript)
			{
				_javaScript = javaScript;
			}

			/// <summary>
			/// Set by warnings as well as errors, so one warning is enough to discard the
			/// compressed result.
			/// </summary>
			public bool HasError { get; private set; }


			#region IErrorReporter Members

			void ErrorReporter.Warning(string message, string sourceName, int line, string lineSource, int lineOffset)
			{
				LogCentral.Current.LogWarn(string.Format("WARNING compressing JavaScript '{0}': '{1}' in file '{2}', line {3}:{4} ('{5}').",
					_javaScript, message, sourceName, line, lineOffset, lineSource));
				HasError = true;
			}

			void ErrorReporter.Error(string message, string sourceName, int line, string lineSource, int lineOffset)
			{
				LogCentral.Current.LogWarn(string.Format("ERROR compressing JavaScript '{0}': '{1}' in file '{2}', line {3}:{4} ('{5}').",
					_javaScript, message, sourceName, line, lineOffset, lineSource));
				HasError = true;
			}


			EcmaScriptRuntimeException ErrorReporter.RuntimeError(string message, string sourceName, int line, string lineSource, int lineOffset)
			{
				LogCentral.Current.LogWarn(string.Format("RUNTIME ERROR compressing JavaScript '{0}': '{1}' in file '{2}', line {3}:{4} ('{5}').",
					_javaScript, message, sourceName, line, lineOffset, lineSource));
				HasError = true;

				var exception = new EcmaScriptRuntimeException(message, sourceName, line, lineSource, lineOffset);
				exception.Data["javascript"] = _javaScript;
				return exception;
			}

			#endregion
		}
		#endregion My JavaScript error reporter

		/// <summary>
		/// Compresses the given java script.
		/// </summary>
		/// <returns>
		/// If successfull, the compressed java script; 
		/// otherwise the uncompressed java script.
		/// </returns>
		/// <seealso cref="Yahoo.Yui.Compressor.JavaScriptCompressor.Compress" />
		public static string CompressJavaScript(string javaScript, Encoding encoding)
		{
			if(string.IsNullOrEmpty(javaScript))
				return javaScript;

			try
			{
				var errorReporter = new MyJavaScriptErrorReporter(javaScript);
				// Invariant culture keeps the compressor's output independent of the thread's
				// culture; a line break position of -1 keeps the output on a single line.
				var compStrategy = new JavaScriptCompressor {
					ThreadCulture = CultureInfo.InvariantCulture,
					Encoding = encoding,
					LineBreakPosition = -1,
					CompressionType = CompressionType.Standard,
					ErrorReporter = errorReporter };

				string jsm = compStrategy.Compress(javaScript);
				// The compressed text is returned only if the reporter saw no warning or error
				// during this call.
				if (errorReporter.HasError)
					return javaScript;
				return jsm;
			}
			catch (EcmaScriptRuntimeException ex)
			{
				// A runtime error from the compressor is logged and the original script is
				// returned, so the page still gets working JavaScript.
				LogCentral.Current.LogWarn(string.Format("RUNTIME ERROR compressing JavaScript '{0}': '{1}' in file '{2}', line {3}:{4} ('{5}').",
					javaScript, ex.Message, ex.SourceName, ex.LineNumber, ex.ColumnNumber, ex.LineSource));
				return javaScript;
			}
			catch (Exception ex)
			{
				// The new exception wraps the original as its inner exception and carries the
				// script under "javascript", which helps callers find the failing input.
				var newException = new Exception(ex.Message, ex);
				newException.Data["javascript"] = javaScript;
				throw newException;
			}
		}
		#endregion JavaScript

		#region Cascading Style Sheets
		/// <summary>
		/// Compresses the given cascading style sheets.
		/// </summary>
		/// <returns>
		/// If successfull, the compressed cascading style sheets; 
		/// otherwise the uncompressed cascading style sheets.
		/// </returns>
		/// <seealso cref="Yahoo.Yui.Compressor.CssCompressor" />
		public static string CompressCss(string css)
		{
			if(string.IsNullOrEmpty(css))
				return css;

			// Unlike the JavaScript path there is no try block or error check, so a failure in the
			// CSS compressor reaches the caller.
			var compStrategy = new CssCompressor {
				RemoveComments = true,
				LineBreakPosition = -1,
				CompressionType = CompressionType.Standard 
			};
			return compStrategy.Compress(css);
		}
		#endregion Cascading Style Sheets

		#region HTML
		/// <summary>
		/// Compresses the given html.
		/// </summary>
		/// <returns>
		/// If successful, the compressed html; 
		/// otherwise the uncompressed html.
		/// </returns>
		/// <seealso cref="HtmlCompressor.Compress(string, bool, Encoding)" />
		public static string CompressHtml(string html, bool compressInlineJavaScript, Encoding encoding)
		{
			return string.IsNullOrEmpty(html) ? html : HtmlCompressor.Compress(html, compressInlineJavaScript, encoding);
		}
		#endregion HTML
	}
}
