/*
 * Builds the fixed drop-down of text encodings a property grid offers for a setting, stored as web
 * names. GetStandardValues puts UTF-8, UTF-16, UTF-32 and the system default first, then appends
 * every encoding the runtime lists, skipping repeats.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using NorvoFen.RuntimeBusinessLogic.Code.Configuration;
using NorvoFen.RuntimeBusinessLogic.Code.Configuration.Entities;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.Settings
{
    public class AvailableEncodingsConverter : TypeConverter
	{
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// Exclusive means the grid accepts only listed names, not free text.
			return true;
		}
		
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            List<string> names = new List<string>();

            checkAddEncoding(names, Encoding.UTF8);
            checkAddEncoding(names, Encoding.Unicode);
            checkAddEncoding(names, Encoding.UTF32);
            checkAddEncoding(names, Encoding.Default);

            // Encodings already added above are skipped here, so the first four keep their leading
            // positions.
            foreach (EncodingInfo info in Encoding.GetEncodings())
            {
                checkAddEncoding(names, info.GetEncoding());
            }

            return new StandardValuesCollection(names.ToArray());
        }

        private static void checkAddEncoding(ICollection<string> encodings, Encoding encoding)
        {
            // Matching is by exact web name, so an encoding whose name is already present is not
            // added twice.
            if (!encodings.Contains(encoding.WebName))
            {
                encodings.Add(encoding.WebName);
            }
        }
    }
}
