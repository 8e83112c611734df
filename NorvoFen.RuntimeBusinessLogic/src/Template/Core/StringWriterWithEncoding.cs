/*
 * Buffers text in memory like StringWriter, but reports the encoding given to its constructor
 * through Encoding instead of the default.
 */
using System.IO;
using System.Text;

namespace NorvoFen.RuntimeBusinessLogic.Template.Core
{
	public class StringWriterWithEncoding : StringWriter
	{
		private readonly Encoding _encoding;

		public StringWriterWithEncoding(Encoding encoding)
		{
			this._encoding = encoding;
		}

		public override Encoding Encoding
		{
			get
			{
				return this._encoding;
			}
		}
	}
}
