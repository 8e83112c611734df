/*
 * Names two compression libraries and declares a JavaScript compressor taking source, encoding and
 * log target.
 */
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.FileContentProcessing.CoreCompression;

enum CompressionLibrary
{
	Yahoo,
	Nuglify
}

interface IJavaScriptCompressor
{
	string CompressJavaScript(string javaScript, System.Text.Encoding encoding, ILogTarget logTarget);
}
