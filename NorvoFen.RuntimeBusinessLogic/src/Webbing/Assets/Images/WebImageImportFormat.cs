/*
 * Import settings for images: a destination format plus optional maximum width and height, read
 * from and written to XML attributes. The destination format decides the name, or the full path in
 * the same folder, that an imported image gets. SVG, WebP and animated GIF sources always keep
 * their name; other images keep it under LeaveIt or take the extension of the chosen or
 * best-suited web format. The size limits are only held and persisted here.
 */
#region Using Directives

using System;
using System.IO;
using System.Xml;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Imaging;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBusinessLogic.Common;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images
{
    public class WebImageImportFormat
    {
        #region Methods

        /// <summary>
        /// For photo.bmp, Png gives photo.png and Jpeg gives photo.jpg, while BestConversion
        /// appends the extension the image helper picks for the source extension. A DstType that
        /// matches no case, such as an unknown number loaded from XML, throws.
        /// </summary>
        private static string CalculateDestinationFileName(string sourceFileName, ImageImportDestinationFormat dstType)
        {
            string extension = ZspPathHelper.GetExtension(sourceFileName);
            string nameWithoutExtension = ZspPathHelper.GetFileNameWithoutExtension(sourceFileName);
            if (SvgHelper.IsSvgImage(sourceFileName))
            {
                return sourceFileName;
            }
            if (ProducerImageHelper.IsWebPImageFilePath(sourceFileName))
            {
                return sourceFileName;
            }
            if (GifHelper.IsAnimatedGif(sourceFileName))
            {
                return sourceFileName;
            }
            string newName;
            switch (dstType)
            {
                case ImageImportDestinationFormat.LeaveIt:
                    newName = sourceFileName;
                    break;
                case ImageImportDestinationFormat.BestConversion:
                    newName = nameWithoutExtension + ProducerImageHelper.GetBestWebTypeForFileType(extension);
                    break;
                case ImageImportDestinationFormat.Gif:
                    newName = nameWithoutExtension + ".gif";
                    break;
                case ImageImportDestinationFormat.Jpeg:
                    newName = nameWithoutExtension + ".jpg";
                    break;
                case ImageImportDestinationFormat.Png:
                    newName = nameWithoutExtension + ".png";
                    break;
                default:
                    throw new ZpRuntimeBusinessLogicException($"Unknown destination type „{dstType}“.");
            }
            return newName;
        }

        public string CalculateDestinationFileName(string sourceFileName)
        {
            return CalculateDestinationFileName(sourceFileName, this.DstType);
        }

        /// <summary>
        /// Returns null when the file has no directory, and the very same FileInfo for SVG, WebP or
        /// animated GIF sources. Otherwise it returns a file in the source folder named by
        /// CalculateDestinationFileName.
        /// </summary>
        public static FileInfo CalculateDestinationFilePath(FileInfo sourceFilePath, ImageImportDestinationFormat dstType)
        {
            if (sourceFilePath.Directory == null) return null;

            DirectoryInfo dstDir;
            string dstNamePart;

            if (SvgHelper.IsSvgImage(sourceFilePath))
            {
                return sourceFilePath;
            }
            if (ProducerImageHelper.IsWebPImageFilePath(sourceFilePath.FullName))
            {
                return sourceFilePath;
            }
            if (GifHelper.IsAnimatedGif(sourceFilePath))
            {
                return sourceFilePath;
            }

            dstDir = sourceFilePath.Directory;
            string fileName = sourceFilePath.Name;
            dstNamePart = CalculateDestinationFileName(fileName, dstType);

            return dstDir.CombineFile(dstNamePart);
        }

        /// <summary>
        /// A node without an attribute collection leaves every value unchanged. dstType is cast
        /// from an integer without a range check, so an unknown number fails only later in
        /// CalculateDestinationFileName.
        /// </summary>
        public void LoadValues(XmlNode root)
        {
            if (root.Attributes != null)
            {
                int tempInt;
                XmlHelper.ReadAttribute(out tempInt, root.Attributes["dstType"]);
                this.DstType = (ImageImportDestinationFormat)tempInt;
                XmlHelper.ReadAttribute(out this._setMaxWidth, root.Attributes["setMaxWidth"]);
                XmlHelper.ReadAttribute(out this._setMaxHeight, root.Attributes["setMaxHeight"]);
                XmlHelper.ReadAttribute(out this._maxWidth, root.Attributes["maxWidth"]);
                XmlHelper.ReadAttribute(out this._maxHeight, root.Attributes["maxHeight"]);
            }
        }

        /// <summary>
        /// Writes the same attributes LoadValues reads, with the format as its integer value so the
        /// cast there restores it.
        /// </summary>
        public void StoreValues(XmlElement root)
        {
            root.SetAttribute("dstType", Convert.ToString((int)this.DstType));
            root.SetAttribute("setMaxWidth", Convert.ToString(this._setMaxWidth));
            root.SetAttribute("setMaxHeight", Convert.ToString(this._setMaxHeight));
            root.SetAttribute("maxWidth", Convert.ToString(this._maxWidth));
            root.SetAttribute("maxHeight", Convert.ToString(this._maxHeight));
        }

        #endregion

        #region Fields

        private bool _setMaxWidth;
        private bool _setMaxHeight;
        private int _maxWidth;
        private int _maxHeight;

        #endregion

        #region Properties

        /// <summary>
        /// LeaveIt by default, so a new instance keeps imported file names unchanged.
        /// </summary>
        public ImageImportDestinationFormat DstType { get; set; } = ImageImportDestinationFormat.LeaveIt;

        public bool SetMaxWidth
        {
            get { return this._setMaxWidth; }
            set { this._setMaxWidth = value; }
        }

        public bool SetMaxHeight
        {
            get { return this._setMaxHeight; }
            set { this._setMaxHeight = value; }
        }

        public int MaxWidth
        {
            get { return this._maxWidth; }
            set { this._maxWidth = value; }
        }

        public int MaxHeight
        {
            get { return this._maxHeight; }
            set { this._maxHeight = value; }
        }

        #endregion
    }
}
