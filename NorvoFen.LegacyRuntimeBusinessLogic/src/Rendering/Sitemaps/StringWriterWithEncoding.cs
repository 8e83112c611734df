// The project's own StringWriter that reports the given encoding (StringWriter always reports UTF-16), so an XML declaration written through it names that encoding.
using System.IO;
using System.Text;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Sitemaps
{
	public class StringWriterWithEncoding : StringWriter
	{
		private readonly Encoding _encoding;

		public StringWriterWithEncoding(Encoding encoding)
		{
			_encoding = encoding;
		}

		public override Encoding Encoding => _encoding;
	}
}
