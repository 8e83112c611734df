/*
 * Minifies JavaScript, CSS and HTML strings, and each method returns null or empty input
 * unchanged. For JavaScript, a private error reporter logs every warning, error or runtime error
 * as a warning and sets a flag. If the flag is set, CompressJavaScript returns the uncompressed
 * source instead of the minified output. A runtime error that escapes the compressor is logged and
 * also yields the original source. Any other exception is rethrown wrapped, with the script
 * attached under the "javascript" data key.
 */
using System;
using EcmaScript.NET;
using Yahoo.Yui.Compressor;
using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations
{
	//the compression in this class is done via the Yahoo YUI library
	internal static class CompressionHelper
	{
		#region Nested Types

		/// <summary>
		/// One reporter is made per compression call; it holds the source text only to quote it in
		/// log messages.
		/// </summary>
		private class MyJavaScriptErrorReporter : ErrorReporter
		{
			private readonly string _javaScript;


			#region Constructors

			public MyJavaScriptErrorReporter(string javaScript)
			{
				_javaScript = javaScript;
			}

			#endregion Constructors


			#region Properties

			public bool HasError { get; private set; }

			#endregion Properties


			#region ErrorReporter Members

			public void Warning(string message, string sourceName, int line, string lineSource, int lineOffset)
			{
				LogCentral.Current.LogWarn(
					String.Format(
						"WARNING compressing JavaScript '{0}': '{1}' in file '{2}', line {3}:{4} ('{5}').",
						_javaScript, message, sourceName, line, lineOffset, lineSource
					)
				);

				// A warning counts as a failure too, so the caller falls back to the original
				// script.
				HasError = true;
			}

			public void Error(string message, string sourceName, int line, string lineSource, int lineOffset)
			{
				LogCentral.Current.LogWarn(
					String.Format(
						"ERROR compressing JavaScript '{0}': '{1}' in file '{2}', line {3}:{4} ('{5}').",
						_javaScript, message, sourceName, line, lineOffset, lineSource
					)
				);

				HasError = true;
			}

			public EcmaScriptRuntimeException RuntimeError(string message, string sourceName, int line, string lineSource, int lineOffset)
			{
				LogCentral.Current.LogWarn(
					String.Format(
						"RUNTIME ERROR compressing JavaScript '{0}': '{1}' in file '{2}', line {3}:{4} ('{5}').",
						_javaScript, message, sourceName, line, lineOffset, lineSource
					)
				);

				HasError = true;

				// The exception carries the script text under "javascript" in its Data, the same
				// key the outer catch uses for other exceptions.
				var ex = new EcmaScriptRuntimeException(message, sourceName, line, lineSource, lineOffset);
				ex.Data["javascript"] = _javaScript;

				return ex;
			}

			#endregion
		}

		#endregion Nested Types


		#region Other Methods

		public static string CompressJavaScript(string javaScript, System.Text.Encoding encoding)
		{
			if (string.IsNullOrEmpty(javaScript))
				return javaScript;

            MyJavaScriptErrorReporter reporter;
            JavaScriptCompressor compressor;
            string result;
			try
			{
				reporter = new MyJavaScriptErrorReporter(javaScript);

				
                // Invariant culture keeps the output independent of the server's culture. A line
                // break position of -1 means no line breaks are added.
                compressor = new JavaScriptCompressor
				{
                    ThreadCulture = System.Globalization.CultureInfo.InvariantCulture,
                    Encoding = encoding,
                    LineBreakPosition = -1,
                    CompressionType = CompressionType.Standard,
                    ErrorReporter = reporter
				};

				result = compressor.Compress(javaScript);
				// Even a successful compression is thrown away when the reporter saw any warning
				// or error.
				if (reporter.HasError)
					result = javaScript;

				return result;
			}
			catch (EcmaScriptRuntimeException ex)
			{
				LogCentral.Current.LogWarn(
					String.Format(
						"RUNTIME ERROR compressing JavaScript '{0}': '{1}' in file '{2}', line {3}:{4} ('{5}').",
						javaScript, ex.Message, ex.SourceName, ex.LineNumber, ex.ColumnNumber, ex.LineSource
					)
				);

				return javaScript;
			}
			catch (Exception ex)
			{
				// The new exception keeps the original as its InnerException and adds the script
				// text, so logs can show which script failed.
				var lex = new Exception(ex.Message, ex);
				lex.Data["javascript"] = javaScript;
				throw lex;
			}
		}

		public static string CompressCss(string css)
		{
			if (string.IsNullOrEmpty(css))
				return css;

			var compressor = new CssCompressor
			                 	{
			                 		RemoveComments = true,
									LineBreakPosition = -1,
									CompressionType = CompressionType.Standard
			                 	}; 
			
			return compressor.Compress(css);
		}

		public static string CompressHtml(string html, bool compressInlineJavaScript, System.Text.Encoding encoding)
		{
			if (string.IsNullOrEmpty(html))
				return html;
            return HtmlCompressor.Compress(html, compressInlineJavaScript, encoding);
		}
		#endregion Other Methods
	}
}
