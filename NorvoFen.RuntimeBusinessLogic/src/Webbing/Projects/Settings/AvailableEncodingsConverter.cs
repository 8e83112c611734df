/*
 * Offers a fixed, exclusive list of encoding web names for a property editor, so only listed
 * values are accepted. The list starts with UTF-8, UTF-16, UTF-32 and the system default, then
 * adds every encoding the platform reports, each name appearing only once.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings
{
	public class AvailableEncodingsConverter : TypeConverter
	{
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			List<string> encodings = new List<string>();

			checkAddEncoding(encodings, Encoding.UTF8);
			checkAddEncoding(encodings, Encoding.Unicode);
			checkAddEncoding(encodings, Encoding.UTF32);

			checkAddEncoding(encodings, Encoding.Default);
			foreach (EncodingInfo ei in Encoding.GetEncodings())
			{
				checkAddEncoding(encodings, ei.GetEncoding());
			}

			return new StandardValuesCollection(encodings.ToArray());
		}

		/// <summary>
		/// Duplicates are detected by WebName. An encoding that was already listed, such as the
		/// system default also showing up in GetEncodings, is not added a second time.
		/// </summary>
		private static void checkAddEncoding(ICollection<string> encodings, Encoding encoding)
		{
			if (!encodings.Contains(encoding.WebName))
			{
				encodings.Add(encoding.WebName);
			}
		}
	}
}
