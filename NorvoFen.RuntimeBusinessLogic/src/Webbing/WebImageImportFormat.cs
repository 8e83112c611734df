/*
 * Holds the settings for converting imported images: the target file format plus optional maximum
 * width and height. CalculateDestinationFileName gives a source file the name it will have after
 * conversion by replacing its extension with the target format's. CalculateDestinationFilePath
 * puts that name back into the source's directory. LoadValues and StoreValues read and write these
 * settings as XML attributes, with the format stored as its integer value.
 */
using System;
using System.Xml;
using ZetaLongPaths;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Imaging;

namespace NorvoFen.RuntimeBusinessLogic.Webbing
{
	public class WebImageImportFormat
	{
		public string CalculateDestinationFileName(string sourceFileName)
		{
			return WebImageImportFormat.CalculateDestinationFileName(sourceFileName, this._dstType);
		}

		/// <summary>
		/// Example: with Png, "photo.bmp" becomes "photo.png". LeaveIt returns the input exactly as
		/// given.
		/// </summary>
		private static string CalculateDestinationFileName(string sourceFileName, ImageImportDestinationFormat dstType)
		{
			string extension = ZlpPathHelper.GetExtension(sourceFileName);
			string fileNameWithoutExtension = ZlpPathHelper.GetFileNameWithoutExtension(sourceFileName);
			switch (dstType)
			{
				case ImageImportDestinationFormat.LeaveIt:
					return sourceFileName;
				case ImageImportDestinationFormat.BestConversion:
					// The extension returned by the helper is appended as is, and no dot is added
					// here.
					return fileNameWithoutExtension + ProducerImageHelper.GetBestWebTypeForFileType(extension);
				case ImageImportDestinationFormat.Gif:
					return fileNameWithoutExtension + ".gif";
				case ImageImportDestinationFormat.Jpeg:
					return fileNameWithoutExtension + ".jpg";
				case ImageImportDestinationFormat.Png:
					return fileNameWithoutExtension + ".png";
				// A value outside the enum, such as one cast from an integer in LoadValues, ends
				// in this exception.
				default:
					throw new Exception(string.Format("Unknown destination type '{0}'.", dstType));
			}
		}

		/// <summary>
		/// Returns null when the source has no directory. Otherwise it combines that directory with
		/// the converted name, so C:\img\a.bmp with Jpeg gives C:\img\a.jpg.
		/// </summary>
		public static ZlpFileInfo CalculateDestinationFilePath(ZlpFileInfo sourceFilePath, ImageImportDestinationFormat dstType)
		{
			if (sourceFilePath.Directory == null)
			{
				return null;
			}
			string fullName = sourceFilePath.Directory.FullName;
			string name = sourceFilePath.Name;
			return new ZlpFileInfo(PathHelper.Combine(fullName, WebImageImportFormat.CalculateDestinationFileName(name, dstType)));
		}

		public void LoadValues(XmlNode root)
		{
			// Without an Attributes collection, every setting keeps its current value.
			if (root.Attributes != null)
			{
				int num;
				XmlHelper.ReadAttribute(out num, root.Attributes["dstType"]);
				// The stored integer is cast to the enum without a check.
				this._dstType = (ImageImportDestinationFormat)num;
				XmlHelper.ReadAttribute(out this._setMaxWidth, root.Attributes["setMaxWidth"]);
				XmlHelper.ReadAttribute(out this._setMaxHeight, root.Attributes["setMaxHeight"]);
				XmlHelper.ReadAttribute(out this._maxWidth, root.Attributes["maxWidth"]);
				XmlHelper.ReadAttribute(out this._maxHeight, root.Attributes["maxHeight"]);
			}
		}

		/// <summary>
		/// Flags are written through Convert.ToString, for example setMaxWidth="True"
		/// maxWidth="800".
		/// </summary>
		public void StoreValues(XmlElement root)
		{
			root.SetAttribute("dstType", Convert.ToString((int)this._dstType));
			root.SetAttribute("setMaxWidth", Convert.ToString(this._setMaxWidth));
			root.SetAttribute("setMaxHeight", Convert.ToString(this._setMaxHeight));
			root.SetAttribute("maxWidth", Convert.ToString(this._maxWidth));
			root.SetAttribute("maxHeight", Convert.ToString(this._maxHeight));
		}

		public ImageImportDestinationFormat DstType
		{
			get
			{
				return this._dstType;
			}
			set
			{
				this._dstType = value;
			}
		}

		public bool SetMaxWidth
		{
			get
			{
				return this._setMaxWidth;
			}
			set
			{
				this._setMaxWidth = value;
			}
		}

		public bool SetMaxHeight
		{
			get
			{
				return this._setMaxHeight;
			}
			set
			{
				this._setMaxHeight = value;
			}
		}

		/// <summary>
		/// MaxWidth keeps its value even while SetMaxWidth is false, because the flag and the value
		/// are stored separately.
		/// </summary>
		public int MaxWidth
		{
			get
			{
				return this._maxWidth;
			}
			set
			{
				this._maxWidth = value;
			}
		}

		public int MaxHeight
		{
			get
			{
				return this._maxHeight;
			}
			set
			{
				this._maxHeight = value;
			}
		}

		private bool _setMaxWidth;

		private bool _setMaxHeight;

		private int _maxWidth;

		private int _maxHeight;

		/// <summary>
		/// With LeaveIt as the default, file names stay unchanged until a format is set or loaded.
		/// </summary>
		private ImageImportDestinationFormat _dstType = ImageImportDestinationFormat.LeaveIt;
	}
}
