/*
 * Reads a content file's XML into a display name, description and optional list image, and sorts
 * such files by name. Set the path first, then call Load; if the path is null or the file is
 * absent, Load leaves the earlier values.
 */
using System;
using System.Drawing;
using System.IO.IsolatedStorage;
using System.Windows.Forms;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Imaging;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ContentImportExport
{
	public class ContentFile : IComparable, IComparable<ContentFile>
	{
		public ContentFile()
		{
		}

		public ContentFile(string filePath)
		{
			FilePath = filePath;
			// Since loading runs here, a missing file gives an object whose properties stay null.
			Load();
		}

		public String FilePath { get; set; }

		public String Name { get; set; }

		public String Description { get; set; }

		public Image ListImage { get; set; }

		#region IComparable Members

		public int CompareTo(object obj)
		{
			// Any argument that is not a ContentFile makes this cast throw InvalidCastException.
			return CompareTo((ContentFile) obj);
		}

		#endregion

		public int CompareTo(ContentFile other)
		{
			// Ordinal order compares character codes, so "Zeta" sorts before "alpha", and a null
			// Name sorts before any non-null one.
			return String.CompareOrdinal(Name, other.Name);
		}

		public void Load()
		{
			if (FilePath != null && ZlpIOHelper.FileExists(FilePath))
			{
				var xmlDoc = new XmlDocument();
				// With no resolver, external DTDs and entities are not fetched.
				xmlDoc.XmlResolver = null;
				xmlDoc.Load(FilePath);

				var node = xmlDoc.SelectSingleNode("/branch/@name");
				Name = node == null ? String.Empty : node.Value;

				node = xmlDoc.SelectSingleNode("/branch/description");
				Description = node == null ? String.Empty : node.InnerText;

				node = xmlDoc.SelectSingleNode("/branch/branchImage");
				// An empty or whitespace-only element leaves no image, while text that is not
				// valid Base64 makes FromBase64String throw FormatException.
				ListImage = (node == null || String.IsNullOrWhiteSpace(node.InnerText))
				            	? null
				            	: ProducerImageHelper.LoadFromBytes(Convert.FromBase64String(node.InnerText));
			}
		}
	}
}
