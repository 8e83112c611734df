/*
 * Decides once, in the constructor, whether and how to compress the destination file's text, based
 * on its extension and path. CheckCompress then applies at most one compression. CSS wins over
 * JavaScript, which wins over HTML. Files whose full path contains "jquery" are excluded from CSS
 * and JavaScript compression but not from HTML compression.
 */
using Ralvenor.VoyagerLibrary.Logging;
using System.Text;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations
{
	internal sealed class CompressionProcessor
	{
		#region Fields

		private readonly bool _compressCssFiles;
		private readonly bool _compressHtml;
		private readonly bool _compressJavaScriptFiles;
		private readonly ZlpFileInfo _destinationFilePath;
		private readonly Encoding _htmlEncoding;
		
		private readonly bool _shouldCompress;
		private readonly bool _wantCompressJavaScriptFiles;

		#endregion Fields


		#region Constructors (1)

		public CompressionProcessor(
			ZlpFileInfo destinationFilePath,
			bool compressCssFiles,
			bool compressJavaScriptFiles,
			bool compressHtml,
			Encoding htmlEncoding)
		{
			_destinationFilePath = destinationFilePath;

			// These checks are case-sensitive: "style.css" qualifies, but "STYLE.CSS" and
			// "/js/jquery-ui.css" do not.
			_compressCssFiles = compressCssFiles
			                    && destinationFilePath.Extension.EndsWith(".css")
			                    && !destinationFilePath.FullName.Contains("jquery");

			_compressJavaScriptFiles = compressJavaScriptFiles
			                           && destinationFilePath.Extension.EndsWith(".js")
			                           && !destinationFilePath.FullName.Contains("jquery");

			_compressHtml = compressHtml
			                && (destinationFilePath.Extension.EndsWith(".html")
			                    || destinationFilePath.Extension.EndsWith(".htm"));

			// Keeps the unfiltered JavaScript setting. It is passed to HTML compression to decide
			// about inline scripts, whatever this file's extension is.
			_wantCompressJavaScriptFiles = compressJavaScriptFiles;

			_htmlEncoding = htmlEncoding;

			_shouldCompress = _compressCssFiles || _compressJavaScriptFiles || _compressHtml;
		}

		#endregion Constructors

		#region Properties (1)

		public bool HasAnythingToCompress
		{
			get { return _shouldCompress; }
		}


		#endregion Properties


		#region Other Methods

		public string CheckCompress(string text)
		{
			// Null or empty text is returned as it is, and nothing is logged.
			if (string.IsNullOrEmpty(text))
				return text;
			else if (_shouldCompress)
			{
				if (_compressCssFiles)

				{
					LogCentral.Current.LogInfo(
						string.Format(
							"Compressing CSS for file '{0}'.",
							_destinationFilePath.FullName
							)
						);

					return CompressionHelper.CompressCss(text);
				}
				else if (_compressJavaScriptFiles)
				{
					LogCentral.Current.LogInfo(
						string.Format(
							"Compressing JavaScript for file '{0}'.",
							_destinationFilePath.FullName
							)
						);

					return CompressionHelper.CompressJavaScript(text, _htmlEncoding);
				}
				else if (_compressHtml)
				{
					LogCentral.Current.LogInfo(
						string.Format(
							"Compressing HTML for file '{0}'.",
							_destinationFilePath.FullName
							)
						);

					return CompressionHelper.CompressHtml(text, _wantCompressJavaScriptFiles, _htmlEncoding);
				}
				else
				{
					// _shouldCompress is true only when one of the three flags is, so this branch
					// is reached only if that rule in the constructor changes.
					throw new System.Exception("Unexpected condition while checking for file compression.");
				}
			}

			return text;
		}
		#endregion Other Methods
	}
}
